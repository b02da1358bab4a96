// Plays the editor's part: builds the prefabs and the race scene that the editor would hold, with their
// fields wired, registers the road packs and the car for Resources.Load, and steps frames.
using System;
using UnityEngine;
using UnityEngine.UI;
using EVP;

public class Scene {
	/// <summary>
	/// TrafficCar builds its masks from these layers: pathMask is 1 &lt;&lt; 9 = 512, and
	/// trafficMask is 1 &lt;&lt; 14 | 1 &lt;&lt; 15 | 1 &lt;&lt; 10 = 50176.
	/// </summary>
	public const int RoadLayer = 8, PathLayer = 9, PlayerLayer = 10, FrontLayer = 14, RearLayer = 15;
	/// <summary>
	/// This equals Time.fixedDeltaTime, so at time scale 1 each Engine.Step runs exactly one
	/// FixedUpdate and one physics step.
	/// </summary>
	public const float FrameTime = 0.02f;
	/// <summary>
	/// All three names get packs made of the same three road pieces (see Build).
	/// </summary>
	public static readonly string[] Tracks = { "roads1", "roads2", "roads3" };
	public const string Car = "car1";
	public GameObject trafficPrefab;
	public Transform cam;
	public touchControl touch;
	public GameObject snow;

	/// <summary>The DATA object with track, car and mode set as the inspector would; one frame runs
	/// its Awake and Start.</summary>
	public static DATA StartData(string track, string car, int mode) {
		// Reset empties the object list, registrations, timers and clock, so a new race starts
		// without the previous world.
		Engine.Reset();
		DATA data = new GameObject("DATA").AddComponent<DATA>();
		data.lvltrack = track;
		data.lvlCar = car;
		// The fields are set before the Step, so DATA's Awake and Start already see them.
		data.lvlGameMode = mode;
		Engine.Step(FrameTime);
		return data;
	}

	/// <summary>What the main menu does before it loads a race, then the race scene's first frame.</summary>
	public static Scene Race(string track, string car, int mode, int flow, int density) {
		DATA data = StartData(track, car, mode);
		// Flow and density are set only after DATA has started, and setupFlowParams is then called
		// by hand with them in place.
		data.lvlFlow = flow;
		data.lvlTrafficDensity = density;
		data.setupFlowParams();
		Scene s = new Scene();
		// Build only creates objects; the Step that follows runs their Awake and Start, which
		// makes it the scene's first frame.
		s.Build();
		Engine.Step(FrameTime);
		return s;
	}

	/// <summary>
	/// Steps frames with no control held.
	/// </summary>
	public static void Run(float seconds) => Hold(seconds, null, null);

	/// <summary>Holds an on-screen button: its press every frame, its release at the end.</summary>
	public static void Hold(float seconds, Action press, Action release) {
		// The frame count is seconds / FrameTime rounded to a whole number: 1 s gives 50 frames
		// and 0.005 s gives 0. With 0 frames the release still runs.
		for (int i = 0; i < Math.Round(seconds / FrameTime); i++) {
			// Press is called before every frame, so the control reads as held for the whole span.
			press?.Invoke();
			Engine.Step(FrameTime);
		}
		release?.Invoke();
	}

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are relative to the parent; with no
	/// parent they are world coordinates.
	/// </summary>
	public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0, int layer = 0) {
		GameObject g = new GameObject(name) { layer = layer };
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static void Box(GameObject g, Vector3 center, Vector3 size, bool trigger) {
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.center = center;
		b.size = size;
		b.isTrigger = trigger;
	}

	void Build() {
		// The traffic prefab is built first because worldControl.traffic points at it below.
		trafficPrefab = TrafficCar();
		// The pieces are built once and shared by every pack.
		GameObject[] pieces = { RoadPiece(0), RoadPiece(1), RoadPiece(2) };
		foreach (string name in Tracks) {
			GameObject pack = Obj(name, null);
			pack.AddComponent<roadsPack>().roadGroup = pieces;
			// Prefab takes the pack out of the scene. It is reached only through Resources.Load by
			// its track name, and the car likewise by Car.
			Engine.Prefab(pack);
			Resources.registered[name] = pack;
		}
		Resources.registered[Car] = PlayerCar();

		worldControl world = Obj("worldControl", null).AddComponent<worldControl>();
		world.traffic = new[] { trafficPrefab };
		cam = Obj("Main Camera", null, 0, 5, -10).transform;
		// The MainCamera tag is what Renderer.isVisible looks up to measure from this camera.
		cam.gameObject.tag = "MainCamera";
		camFollow follow = cam.gameObject.AddComponent<camFollow>();
		// Status reports distance 8 as followHigh, so these starting values show as follow.
		follow.distance = 6;
		follow.height = 2;
		world.mainCamera = cam;
		GameObject sky = Obj("Skylight", null);
		sky.tag = "Skylight";
		sky.AddComponent<Light>().color = new Color(1f, 0.8f, 0.6f);
		snow = Obj("snow", null, 0, 20, 0);
		snow.AddComponent<snowFollow>();

		GameObject gp = Obj("gameplayControl", null);
		gp.AddComponent<AudioSource>();
		gameplayControl g = gp.AddComponent<gameplayControl>();
		g.txt_speed = Obj("txt_speed", gp).AddComponent<Text>();
		g.txt_speedAVG = Obj("txt_speedAVG", gp).AddComponent<Text>();
		g.txt_distance = Obj("txt_distance", gp).AddComponent<Text>();
		g.txt_earned = Obj("txt_earned", gp).AddComponent<Text>();
		g.startScreen = Obj("startScreen", gp);
		g.finishScreen = Obj("finishScreen", gp);
		g.pauseScreen = Obj("pauseScreen", gp);
		// Only the start screen stays showing; Status lists the screens by activeSelf.
		g.finishScreen.SetActive(false);
		g.pauseScreen.SetActive(false);
		g.myCamera = cam;

		GameObject tc = Obj("touchControl", null);
		touch = tc.AddComponent<touchControl>();
		touch.buttonLeft = Obj("buttonLeft", tc);
		touch.buttonRight = Obj("buttonRight", tc);
	}

	static T Shown<T>(GameObject g) where T : Component, new() {
		// Every object made this way gets a Renderer beside its component.
		g.AddComponent<Renderer>();
		return g.AddComponent<T>();
	}

	// 250 long, from z 0 to spawnNext at 250; lanes 1 to 4 lie 1.9, 5.6, 9.3, 13 from the right-hand wall
	static GameObject RoadPiece(int variant) {
		GameObject root = Obj("road" + variant, null);
		root.tag = "Road";
		road r = root.AddComponent<road>();
		// A trigger box at the piece's far end, spanning z 240 to 250, 15 wide and 3 high. It
		// fires only against an object that has a Rigidbody, as each car does.
		Box(root, new Vector3(0, 1.5f, 245), new Vector3(15, 3, 10), true);
		// x 1.85 is lane 2's x. The right-hand wall's inner face is at 7.55 - 0.1 = 7.45, and 7.45
		// - 1.85 = 5.6.
		r.plrStartPos = Obj("plrStartPos", root, 1.85f, 0, 20).transform;
		r.spawnNext = Obj("spawnNext", root, 0, 0, 250).transform;
		r.spawnPoints = Obj("spawnPoints", root);
		// A box 1 thick centred at y -0.5 puts the road's top at y 0 along the whole 250 length.
		// It is on RoadLayer, so the cars' road-surface masks find it.
		Box(Obj("surface", root, 0, -0.5f, 125, RoadLayer), Vector3.zero, new Vector3(30, 1, 250), false);
		foreach (int side in new[] { -1, 1 }) {
			// The wall at +x is marked F and the wall at -x is marked B. Both are on PathLayer,
			// which the traffic pathMask selects.
			GameObject wall = Obj("path", root, side * 7.55f, 1, 125, PathLayer);
			wall.AddComponent<path>().direction = side > 0 ? "F" : "B";
			Box(wall, Vector3.zero, new Vector3(0.2f, 2, 250), false);
		}
		trafficSpawner2 spawner = Obj("trafficSpawner", root, 0, 0, 125).AddComponent<trafficSpawner2>();
		spawner.spLane = new Transform[4];
		// Lane i+1 sits at x 5.55 - 3.7 i, giving 5.55, 1.85, -1.85 and -5.55 relative to the
		// spawner at the piece's middle.
		for (int i = 0; i < 4; i++) spawner.spLane[i] = Obj("lane" + (i + 1), spawner.gameObject, 5.55f - 3.7f * i).transform;
		// x 12 + variant places the trees of the three pieces 12, 13 and 14 to the side.
		GameObject tree = Obj("tree", root, 12 + variant, 0, 60);
		Shown<treeHandler>(tree);
		Shown<treesShadowHandler>(Obj("treeShadow", tree, 1));
		Shown<foilageHandler>(Obj("foliage", root, -12, 0, 150));
		Shown<bbColorchange>(Obj("billboard", root, -14, 4, 200));
		// Takes the piece and its children out of the scene, so only copies of it are played.
		Engine.Prefab(root);
		return root;
	}

	// a car's root: tagged, on its layer, a 1000 kg body that gravity leaves alone, and its box;
	// traffic moves by transform with a trigger box
	static GameObject CarBody(string name, string tag, int layer, bool traffic) {
		GameObject car = Obj(name, null, layer: layer);
		car.tag = tag;
		Rigidbody rb = car.AddComponent<Rigidbody>();
		rb.mass = 1000;
		// Traffic bodies are kinematic. Physics.Simulate and VehicleController both skip them, so
		// only their own scripts move them.
		rb.isKinematic = traffic;
		// Physics.Simulate would otherwise add 9.81 m/s² downward every step, and with no
		// collision response nothing would hold the car on the road.
		rb.useGravity = false;
		// Centre y 0.75 puts the box's bottom at the car's origin: 2 wide, 1.5 high and 4.4 long.
		// For traffic the box is a trigger.
		Box(car, new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 4.4f), traffic);
		return car;
	}

	static GameObject PlayerCar() {
		GameObject car = CarBody(Car, "Player", PlayerLayer, false);
		car.AddComponent<VehicleController>();
		// While enabled, this component writes Input.GetAxis values over throttle and steer every
		// Update, and 0 for any axis missing from Input.axes.
		car.AddComponent<VehicleStandardInput>().enabled = false;
		playerCar p = car.AddComponent<playerCar>();
		p.astForce = 100;
		p.camPosNose = Obj("camPosNose", car, 0, 1.2f, 1.6f).transform;
		Engine.Prefab(car);
		return car;
	}

	static GameObject TrafficCar() {
		GameObject car = CarBody("trafficCar", "Traffic", FrontLayer, true);
		trafficDriver d = car.AddComponent<trafficDriver>();
		// The sensor sits 2.5 ahead of the centre, just past the box's front face at 2.2.
		d.driverSensor = Obj("sensor", car, 0, 1, 2.5f).transform;
		d.rotatePivot = Obj("pivot", car, 0, 0, -1.3f).transform;
		d.pathMask = 1 << PathLayer;
		d.roadSurfaceMask = 1 << RoadLayer;
		// Shift binds tighter than |, so this mask is the union of both traffic layers and the
		// player's layer.
		d.trafficMask = 1 << FrontLayer | 1 << RearLayer | 1 << PlayerLayer;
		// The shadow handler below is given this same body Renderer.
		d.rndBody = Obj("body", car).AddComponent<Renderer>();
		trafficLights lights = car.AddComponent<trafficLights>();
		d.lightsScript = lights;
		lights.BLL = Obj("BLL", car, -0.8f, 0.8f, -2.2f).transform;
		lights.BLR = Obj("BLR", car, 0.8f, 0.8f, -2.2f).transform;
		lights.RBL = Obj("RBL", car, -0.9f, 0.8f, -2.2f).transform;
		lights.RBR = Obj("RBR", car, 0.9f, 0.8f, -2.2f).transform;
		lights.FBL = Obj("FBL", car, -0.9f, 0.8f, 2.2f).transform;
		lights.FBR = Obj("FBR", car, 0.9f, 0.8f, 2.2f).transform;
		trafficAudio audio = car.AddComponent<trafficAudio>();
		audio.Engine = car.AddComponent<AudioSource>();
		audio.driverScript = d;
		// Four mounts sit at x ±0.85 and z ±1.4; only the front pair, with z > 0, steers.
		foreach (float z in new[] { 1.4f, -1.4f })
			foreach (float x in new[] { -0.85f, 0.85f }) {
				// set a little high: tfcWheelParent brings it down to one radius above the road
				GameObject mount = Obj("wheelParent", car, x, 0.5f, z);
				tfcWheelParent wp = mount.AddComponent<tfcWheelParent>();
				wp.wheelRadius = 0.35f;
				wp.roadSurfaceMask = 1 << RoadLayer;
				wp.steerable = z > 0;
				wp.driverScript = d;
				// Each wheel gets the same 0.35 radius and the same driver as its mount.
				tfcWheelRoatate spin = Shown<tfcWheelRoatate>(Obj("wheel", mount));
				spin.wheelRadius = 0.35f;
				spin.driverScript = d;
			}
		trafficShadwoHandler shadow = car.AddComponent<trafficShadwoHandler>();
		shadow.shadow = Obj("shadow", car);
		shadow.body = d.rndBody;
		Engine.Prefab(car);
		return car;
	}

	/// <summary>One line of what the screen shows.</summary>
	public string Status() {
		// Reads the game's static gameplayControl and worldControl instances rather than fields of
		// this Scene.
		gameplayControl g = gameplayControl.gpc;
		worldControl w = worldControl.wc;
		camFollow follow = cam.GetComponent<camFollow>();
		// A disabled follow script means the nose view. Distance 8 reads as followHigh, and any
		// other distance, such as the starting 6, reads as follow.
		string view = !follow.enabled ? "nose" : follow.distance == 8 ? "followHigh" : "follow";
		// Each active screen adds its word, so both start and pause active give " start pause".
		string screens = (g.startScreen.activeSelf ? " start" : "") + (g.pauseScreen.activeSelf ? " pause" : "") + (g.finishScreen.activeSelf ? " finish" : "");
		// Positions print with one decimal per axis. The earned text is added on a second line
		// only while the finish screen is up.
		return g.txt_speed.text + " | " + g.txt_speedAVG.text + " | " + g.txt_distance.text + " | screens:" + screens
			+ " | car " + w.playerTransform.position + " | road ends z " + w.road1.spawnNext.position.z.ToString("F0") + " | cam " + view + " | traffic F " + w.trafficCountF + " B " + w.trafficCountB
			+ " | credits " + DATA.gameData.money + (g.finishScreen.activeSelf ? "\n" + g.txt_earned.text : "");
	}
}
