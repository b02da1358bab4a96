/*
 * Turns on-screen button presses, or device tilt when steer mode 1 is set, into gas, brake and
 * steer values that FixedUpdate hands to the player's VehicleController outside the editor; in the
 * editor Start enables VehicleStandardInput and the copy is skipped. Button callbacks ramp the
 * values by Time.deltaTime per call and zero them on release. Start needs worldControl.wc to
 * already hold the player transform.
 */
using UnityEngine;
using EVP;

public class touchControl : MonoBehaviour
{
    public VehicleController myCar;
    public GameObject buttonLeft;
    public GameObject buttonRight;
    public float inputGas; //0--1
    public float inputBrake; //0--1
    public float inputSteer; //-1--1
    public int steerMode; //0-键盘,1-重力感应
    Rigidbody playerRB;
    float astForce;

    void Start()
    {
        myCar = worldControl.wc.playerTransform.gameObject.GetComponent<VehicleController>();

        playerRB = worldControl.wc.playerTransform.GetComponent<Rigidbody>();
        astForce = worldControl.wc.playerTransform.GetComponent<playerCar>().astForce;

        if (Application.isEditor)
        {
            myCar.gameObject.GetComponent<VehicleStandardInput>().enabled = true;
        }

        if (DATA.gameData.optSteerMode == 1) //accelerator steer
        {
            // Tilt steering needs no steer buttons, so both are hidden.
            buttonLeft.SetActive(false);
            buttonRight.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        if (!Application.isEditor)
        {
            // Tilt within 0.05 of level gives no steer; past that, steer rises exponentially with
            // tilt, capped at 1 each way.
            if (DATA.gameData.optSteerMode==1) //accelerator steer 
            {
                //使用简易指数曲线模拟单次转向按压时长,重力感应加速度大小
                if (Input.acceleration.x>0.05) inputSteer = Mathf.Clamp(0.00642159f * Mathf.Pow(3753.5432f, Input.acceleration.x), 0, 1);
                else if (Input.acceleration.x<-0.05) inputSteer = -Mathf.Clamp(0.00642159f * Mathf.Pow(3753.5432f, -Input.acceleration.x), 0, 1);
                else inputSteer = 0;
            }

            // When nearly stopped with no gas, brake is sent as negative throttle and real braking
            // is off.
            if (myCar.speed < 0.1f && inputGas == 0)
            {
                myCar.throttleInput = -inputBrake;
                myCar.brakeInput = 0;
                myCar.steerInput = Mathf.Clamp(inputSteer, -1, 1);
            }
            else
            {
                myCar.throttleInput = inputGas;
                myCar.brakeInput = inputBrake;
                myCar.steerInput = Mathf.Clamp(inputSteer, -1, 1);
            }
        }
        
        // Set every physics step, so any other value is overwritten.
        myCar.maxSteerAngle = 30; //so can complete turn 360
        // Sideways push grows with steer and speed, adding turn on top of the wheels; it is zero
        // when stopped or straight.
        playerRB.AddRelativeForce(Vector3.right * astForce * myCar.steerInput * myCar.speed); //double steering
    }

    //UI input
    public void pressGas()
    {
        // Each call adds Time.deltaTime; 60 calls at 1/60 s bring gas from 0 to 1.
        if (inputGas < 1) inputGas = Mathf.Clamp(inputGas + Time.deltaTime * 1, 0, 1); //汽车进入shiftup状态时油门值会跳到0.25 To avoid jump
    }

    public void releaseGas()
    {
        inputGas = 0;
    }

    public void pressBrake()
    {
        if (inputBrake < 1) inputBrake = Mathf.Clamp(inputBrake + Time.deltaTime * 1, 0, 1);
    }

    public void releaseBrake()
    {
        inputBrake = 0;
    }

    public void pressRight()
    {
        if (inputSteer < 1) inputSteer = Mathf.Clamp(inputSteer + Time.deltaTime * 1, -1, 1);
    }

    public void releaseRight()
    {
        // Release clears only a rightward steer, so a left press already in progress is kept.
        if (inputSteer > 0) inputSteer = 0;
    }

    public void pressLeft()
    {
        if (inputSteer > -1) inputSteer = Mathf.Clamp(inputSteer - Time.deltaTime * 1, -1, 1);
    }

    public void releaseLeft()
    {
        if (inputSteer < 0) inputSteer = 0;
    }
}
