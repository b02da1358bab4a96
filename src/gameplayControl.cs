/*
 * Runs one race. Awake mutes audio and hides the start screen after a second, and each frame
 * Update shows speed, distance and average speed from the player's vehicle. It then runs telemetry
 * and, until FINISH is set, the game-mode rules. finish converts the score into credits in
 * DATA.gameData, saves them and may show an ad. Pause, camera switching, player reset and retry
 * are public entry points, and reloadLevel clears the race counters before rebuilding the world
 * and resetting the car.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ChartboostSDK;

public class gameplayControl : MonoBehaviour {

	/// <summary>
	/// Set in Awake so other scripts can reach the running race.
	/// </summary>
	public static gameplayControl gpc;

	playerCar player;

	EVP.VehicleController myCar;

	public bool PAUSE,FINISH;

	public GameObject startScreen;
	public GameObject finishScreen;
	public GameObject pauseScreen;

	public Text txt_speed;
	public Text txt_speedAVG;
	public Text txt_distance;
	public Text txt_earned;

	bool started;
	float raceTime;
	float distance;

	float score;

	public Transform myCamera;

	string camState;

	void Awake(){
		gpc = this;
		AudioListener.pause = true;
		StartCoroutine(startLevel());

	}
	// Use this for initialization
	void Start () {
		if(DATA.gameData.optMusic > 0){
			GetComponent<AudioSource>().volume = DATA.gameData.optMusic;
			GetComponent<AudioSource>().Play();
		}
		player = worldControl.wc.playerTransform.GetComponent<playerCar>();
		myCar = worldControl.wc.playerTransform.GetComponent<EVP.VehicleController>();
		camState = "follow";
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown (KeyCode.Escape)){
			setPause();			
		}
		// 2.23694 converts metres per second to MPH, and 0.000621371 converts metres to miles.
		txt_speed.text = Mathf.Round(Mathf.Abs(myCar.speed) * 2.23694f).ToString() + " MPH";
		txt_distance.text = "DIST: " + (distance * 0.000621371f).ToString("F1") + " MI";
		// This guard keeps the average from dividing by zero before the car first moves.
		if(raceTime > 0){
			txt_speedAVG.text = "AVG: " + Mathf.Round(distance/raceTime * 2.23694f).ToString() + " MPH";
		}else{
			txt_speedAVG.text = "AVG: 0 MPH";
		}
		telemetry();
		if(!FINISH)
		raceControl();
	}

	void telemetry(){
		// Timing and distance start once the car exceeds 1 m/s and then keep counting, even while
		// it stands still.
		if(!started && myCar.speed > 1){
			started = true;
		}
		if(started){
			raceTime += Time.deltaTime;
			distance += Mathf.Abs(myCar.speed * Time.deltaTime);
		}
	}
	// control race flow
	void raceControl(){
		// game mode score
		if(DATA.gameData.lvlGameMode == 1){
			// At 30 m/s for one second the score grows by 30 × 1 × 10 = 300.
			if(myCar.speed > 20){
				// Points accrue only above 20 m/s.
				score += myCar.speed * Time.deltaTime * (myCar.speed - 20f);
			}
		}else if(DATA.gameData.lvlGameMode == 2){
			// game mode endless
			if(distance > 8046){
				// Endless mode ends at 8046 m, about five miles, and finish sets FINISH so
				// raceControl stops running.
				finish();
			}
		}else{
			// game mode time trial
		}
	}
	//prepare race summary
	public void finish(){
		// prepare credit summary text
		txt_earned.text = string.Empty;
		FINISH = true;
		if(DATA.gameData.lvlGameMode == 1){
			// game mode score
			finishScreen.SetActive(true);
		}else if(DATA.gameData.lvlGameMode == 2){
			// game mode endless
			finishScreen.SetActive(true);
			// This is the average speed in m/s times 5000. For example, 8046 m in 400 s gives
			// 100575, which density 3 turns into 502875 and then 503 credits.
			score = distance/raceTime * 5000;
		}else{
			// game mode time trial
		}
		// Density 3 multiplies by 5 and density 1 by 5/3.
		score = score * 5 * DATA.gameData.lvlTrafficDensity/3;
		txt_earned.text += "Traffic density bonus: X" + DATA.gameData.lvlTrafficDensity.ToString() + "\n";
		if(DATA.gameData.lvlFlow == 2){
			score = score * 1.2f;
			txt_earned.text += "Two way bonus: X1.2 \n";
		}else{
			txt_earned.text += "Two way bonus: X0 \n";
		}


		txt_earned.text += "Credits earned: " + Mathf.Round(score/1000f).ToString();
		DATA.gameData.money += (int)Mathf.Round(score/1000f);
		DATA.gameData.save();
		AudioListener.pause = true;
		// Show ad
		if (Random.Range(1, 101) < 25){
    		// This branch is reached for 24 of the 100 values Random.Range(1, 101) can return.
    		// AppLovin is tried first and Chartboost otherwise.
    		if (AppLovin.HasPreloadedInterstitial()){
        		AppLovin.ShowInterstitial();
        	}
        	// Otherwise, use Chartboost instead
    		else{
        		// If we show an interstitial at an exciting moment in the game, use the CBLocationGameOver Location
				Chartboost.showInterstitial( CBLocation.GameOver );
        	}
			// Raised by one each time an ad is attempted.
			DATA.gameData.menuAS ++;
		}
	}
	public void loadMainMenu(){
		Application.LoadLevel(1);
	}

	public void setPause(){
		if(!PAUSE){
			AudioListener.pause = true;
			PAUSE = true;
			pauseScreen.SetActive(true);
			Time.timeScale = 0.000001f;
		}else{
			PAUSE = false;
			pauseScreen.SetActive(false);
			Time.timeScale = 1;
			AudioListener.pause = false;
		}
	}

	public void resetPlayer(){
		StartCoroutine(player.resetCar());
	}

	public void switchCam(){
		// Each call moves one step around follow, followHigh and nose. Entering nose parents the
		// camera to the car's nose point and turns camFollow off, and leaving nose restores
		// camFollow.
		if(camState == "follow"){
			camState = "followHigh";
			camFollow followScript = myCamera.GetComponent<camFollow>();
			followScript.distance = 8;
			followScript.height = 4;
		}else if(camState == "followHigh"){
			camState = "nose";
			myCamera.position = player.camPosNose.position;
			myCamera.rotation = player.camPosNose.rotation;
			myCamera.parent = player.camPosNose;
			myCamera.GetComponent<camFollow>().enabled = false;
		}else if(camState == "nose"){
			camState = "follow";
			myCamera.parent = null;
			camFollow followScript = myCamera.GetComponent<camFollow>();
			followScript.enabled = true;
			followScript.distance = 6;
			followScript.height = 2;
		}

	}
		
	IEnumerator startLevel(){
		yield return new WaitForSeconds(1f);
		AudioListener.pause = false;
		startScreen.SetActive(false);
	}

	public IEnumerator reloadLevel(){
		FINISH = false;
		AudioListener.pause = true;
		startScreen.SetActive(true);
		finishScreen.SetActive(false);
		started = false;
		raceTime = 0;
		distance = 0;
		score = 0;
		// Going through switchCam from nose re-enables camFollow and unparents the camera before
		// the state is forced to follow.
		if(camState == "nose") switchCam();
		camState = "follow";
		// The world rebuild and the car reset run as separate coroutines, with the car reset a
		// second later, and the start screen stays up for one more second after that.
		StartCoroutine(worldControl.wc.reloadWorld());
		yield return new WaitForSeconds(1f);
		StartCoroutine(player.resetCar());
		AudioListener.pause = false;
		yield return new WaitForSeconds(1f);
		startScreen.SetActive(false);
	}

	public void retryLevel(){
		StartCoroutine(reloadLevel());
	}
}
