/*
 * Keeps credits, car and track ownership, upgrade levels, race settings and options in one object
 * that survives scene loads and is reached through the static gameData. Start reads options from
 * PlayerPrefs, builds default arrays, then replaces them from plrData.dat if that file exists.
 * save writes the same fields back and runs on quit. The flow and traffic density settings feed
 * setupFlowParams, which derives the lane and traffic counts.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
[System.Serializable]
public class DATA : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so scripts that read it in Start or later get this instance.
	/// </summary>
	public static DATA gameData;
	public int money;

	public int[] carOwnage;
	public int[] carColors;
	public int[] carUpgradePower;
	public int[] carUpgradeSpeed;
	public int[] carUpgradeBrakes;
	public int[] trackOwnage;

	public string lvlCar;
	public int lvlGameMode;
	public string lvltrack;
	public int lvlLanes;
	public int lvlFlow;
	public int lvlTrafficDensity;
	public int MTF;
	public int MTB;

	public float optMusic;
	public int optSteerMode;


	/// <summary>
	/// These are the expected array lengths; a loaded save with shorter arrays is padded up to
	/// them.
	/// </summary>
	private int carCount = 10;
	private int trackCount = 3;
	private int screenshot;
	public float menuAS;
	public float menuLC;

	sealed class PlayerSaveBinder : SerializationBinder {
		/// <summary>
		/// Load may create only the PlayerSave type and int arrays; any other type name throws a
		/// SerializationException.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName){
			if(typeName == typeof(PlayerSave).FullName){
				return typeof(PlayerSave);
			}
			if(typeName == typeof(int[]).FullName){
				return typeof(int[]);
			}
			throw new SerializationException("Unexpected type in save data: " + typeName);
		}
	}

	void Awake(){
		DontDestroyOnLoad(this);
		gameData = this;		
	}
	void Start(){		

		lvlFlow = 1;

		// GetInt returns 0 when the key is missing, so the first launch stores default options and
		// sets firstRun.
		if(PlayerPrefs.GetInt("firstRun") == 0){
			PlayerPrefs.SetInt("firstRun", 1);
			optSteerMode = 0;
			optMusic = 0.8f;
			PlayerPrefs.SetFloat("optMusic", 0.8f);
		}else{
			optSteerMode = PlayerPrefs.GetInt("optSteerMode");
			optMusic = PlayerPrefs.GetFloat("optMusic");
		}		

		setupFlowParams();
		// Defaults are built before load, so the arrays are still usable when no save file exists.
		setupData();
		load();
		lvlTrafficDensity = 3;
		menuAS = 1f;
		menuLC = 2f;
	}

	void Update(){
		if(Input.GetKeyDown("space")){
			screenShot();
		}
	}
	void OnApplicationQuit(){
		save();
	}

	void OnApplicationPause(){		
	}

	void screenShot(){
		Application.CaptureScreenshot("Screenshot" + screenshot.ToString() + ".png");
		screenshot ++;
	}
		
	void setupData(){
		carOwnage = new int[carCount];
		carColors = new int[carCount];
		carUpgradePower = new int[carCount];
		carUpgradeSpeed = new int[carCount];
		carUpgradeBrakes = new int[carCount];
		trackOwnage = new int[trackCount];

		for(int i = 0; i < carOwnage.Length; i++){
			carOwnage[i] = 0;
		}
		// The first car and the first track start owned.
		carOwnage[0] = 1;

		for(int i = 0; i < carUpgradePower.Length; i++){
			carUpgradePower[i] = 0;
		}
		for(int i = 0; i < carUpgradeSpeed.Length; i++){
			carUpgradeSpeed[i] = 0;
		}
		for(int i = 0; i < carUpgradeBrakes.Length; i++){
			carUpgradeBrakes[i] = 0;
		}
		for(int i = 0; i < trackOwnage.Length; i++){
			trackOwnage[i] = 0;
		}
		trackOwnage[0] = 1;
	}

	public void setupFlowParams(){
		// Flow 1 has four lanes with all traffic in MTF. Any other flow has two lanes split
		// between MTF and MTB, with totals of 15, 10 and 5 for densities 3, 2 and 1 (for example 8
		// + 7). A density outside 1 to 3 leaves MTF and MTB unchanged.
		if(lvlFlow == 1){
			lvlLanes = 4;
			if(lvlTrafficDensity == 3){
				MTF = 15;
				MTB = 0;
			}else if(lvlTrafficDensity == 2){
				MTF = 10;
				MTB = 0;
			}
			if(lvlTrafficDensity == 1){
				MTF = 5;
				MTB = 0;
			}

		}else{ 
			lvlLanes = 2;
			if(lvlTrafficDensity == 3){
				MTF = 8;
				MTB = 7;
			}else if(lvlTrafficDensity == 2){
				MTF = 6;
				MTB = 4;
			}else if(lvlTrafficDensity == 1){
				MTF = 3;
				MTB = 2;
			}
		}
	}

	public void save() {
		BinaryFormatter bf = new BinaryFormatter ();
		// File.Create replaces any earlier save; carColors and the race settings are not written.
		FileStream file = File.Create (Application.persistentDataPath + Path.DirectorySeparatorChar + "plrData.dat");
		PlayerSave data = new PlayerSave();
		data.credits = money;
		data.carOwnage = carOwnage;
		data.carUpgradePower = carUpgradePower;
		data.carUpgradeSpeed = carUpgradeSpeed;
		data.carUpgradeBrakes = carUpgradeBrakes;
		data.trackOwnage = trackOwnage;
		bf.Serialize (file, data);
		file.Close ();

	}

	void load () {
		if(File.Exists (Application.persistentDataPath + Path.DirectorySeparatorChar + "plrData.dat")) {
			PlayerSave data = null;
			FileStream file = File.Open (Application.persistentDataPath + Path.DirectorySeparatorChar + "plrData.dat", FileMode.Open);
			try {	
				BinaryFormatter bf = new BinaryFormatter ();
				bf.Binder = new PlayerSaveBinder();
				data = (PlayerSave)bf.Deserialize (file);
			} catch (System.Runtime.Serialization.SerializationException e) {
			    Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
			    throw;
			} finally {
			    file.Close();
			}
			if(data != null){
				money = data.credits;
				carOwnage = data.carOwnage;
				carUpgradePower = data.carUpgradePower;
				carUpgradeSpeed = data.carUpgradeSpeed;
				carUpgradeBrakes = data.carUpgradeBrakes;
				// All four car arrays are resized when carOwnage is short, and Array.Resize pads
				// with zeros, so a save with 8 cars gains 2 unowned cars with no upgrades.
				if(carOwnage.Length < carCount){
					Array.Resize<int>(ref carOwnage,carCount);
					Array.Resize<int>(ref carUpgradePower,carCount);
					Array.Resize<int>(ref carUpgradeSpeed,carCount);
					Array.Resize<int>(ref carUpgradeBrakes,carCount);
				}
				trackOwnage = data.trackOwnage;
				if(trackOwnage.Length < trackCount){
					Array.Resize<int>(ref trackOwnage,trackCount);
				}
			}
		}
	}

}
