// The Unity player's part for Jammy Road: loads the game's one scene, wired as the inspector would,
// runs frames at 60 a second, turns typed lines into taps and button presses, and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Drives the stub Player from standard input: each command steps frames or sends input, then the
/// screen state is printed.
/// </summary>
public static class Example
{
	/// <summary>
	/// BuildScene sets these references each time the scene loads, including a reload through
	/// Player.Load, so Print always reads the current scene's objects.
	/// </summary>
	static CarMovement cm;
	static GateMovement gm;
	static ScoreManagement sm;
	static GUIHelper gui;
	static LBTray lb;
	static GameObject bird, pulse;

	public static void Main()
	{
		Start();
		// Runs until standard input ends, when ReadLine returns null.
		for (string line; (line = Console.ReadLine()) != null;) Run(line);
	}

	public static void Start()
	{
		// Clearing first keeps a second Start from registering BuildScene twice.
		Player.scenes.Clear();
		Player.scenes.Add(BuildScene);
		Player.Load(0);
		// One frame sends Start and a first Update to every active script before the first print.
		Player.Frame();
		Print();
	}

	public static void Run(string line)
	{
		Console.WriteLine("> " + line);
		// At most three parts, so the last keeps its spaces: "fb 42 Ann Lee" gives fb, 42 and "Ann
		// Lee".
		var word = line.Split(' ', 3);
		string arg = word.Length > 1 ? word[1] : "";
		switch (word[0])
		{
			case "press": Press(arg, word.Length > 2 ? word[2] : null); break;
			// GameObject.Find matches only active objects; an unknown name taps (0, -50, 0), well
			// below the gates and the bird as built.
			case "tap": Player.Tap(GameObject.Find(arg)?.transform.position ?? new Vector3(0, -50, 0)); break;
			// The bound is seconds times 60 frames, rounded up: "wait 0.5" runs 30 frames, "wait
			// 1.01" runs 61.
			case "wait": for (int i = 0; i < float.Parse(arg, CultureInfo.InvariantCulture) * 60; i++) Player.Frame(); break;
			case "pause": Player.Pause(true); break;
			case "resume": Player.Pause(false); break;
			// Sets the account the stub login signs in and the name the Graph stub returns for
			// that id.
			case "fb": FB.account = arg; FB.accounts[arg] = word[2]; break;
			case "ads": Advertisement.ready = arg == "on"; break;
			// An unknown command prints this help and returns before Print.
			default: Console.WriteLine("commands: press Component.Method [argument], tap NAME, wait SECONDS, pause, resume, fb ID NAME, ads on|off"); return;
		}
		Print();
	}

	// A UI button bound to a public method of a script in the scene.
	static void Press(string target, string argument)
	{
		// The target reads as Component.Method, e.g. "GUIHelper.ToggleAudio".
		var names = target.Split('.');
		// Only active objects count, and the first component whose type name matches and which has
		// a public method of that name receives the call.
		var script = Player.objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<Component>())
			.FirstOrDefault(c => c.GetType().Name == names[0] && c.GetType().GetMethod(names[1]) != null);
		if (script == null) Console.WriteLine("no button calls " + target);
		else if (argument == null) Player.Send(script, names[1]);
		else Player.Send(script, names[1], argument);
	}

	static void Print()
	{
		Console.WriteLine($"  score {sm.scoreTexts[0].text}  high score {sm.highScore[0].text}  audio {gui.audioBtn.sprite.name}");
		// A gate tail shows as thrown once a Rigidbody is on it; BuildScene adds none, so only
		// script code can have added one.
		Console.WriteLine("  gates " + string.Join(" ", Enumerable.Range(0, 4).Select(i => i + (gm.isOpen[i] ? " open" : " closed")
			+ (gm.gateTails[i].GetComponent<Rigidbody>() ? " (tail thrown)" : ""))));
		Console.WriteLine("  cars " + string.Join(", ", Cars().Select(car => "lane " + Lane(car) + " z " + car.position.z.ToString("0.0"))));
		// The bird counts as shot once its Animator is disabled.
		Console.WriteLine($"  bird x {bird.transform.position.x:0.0} {(bird.GetComponent<Animator>().enabled ? "flying" : "shot")}"
			+ $"  pulse {pulse.transform.localScale.x:0.00}");
		Console.WriteLine("  shown " + string.Join(", ", new[] { gui.remove[0], gui.show[0], gui.waitFader, gui.noadBubble, gui.continueText, lb.lb, lb.fblogin }
			.Where(o => o.activeSelf).Select(o => o.name)));
		Console.WriteLine("  leaderboard " + string.Join(", ", Enumerable.Range(0, 3).Select(i => lb.tops[i].text + " " + lb.topscore[i].text))
			+ $"  my rank {lb.MyRank.text}  facebook {lb.fbnameText.text}");
		Console.WriteLine($"  buttons leaderboard {(lb.lbButton.interactable ? "on" : "off")}, ad {(gui.GetComponent<Button>().interactable ? "on" : "off")}");
	}

	/// <summary>
	/// Instantiate names every copy with "(Clone)", so any instantiated object is listed here, not
	/// only cars.
	/// </summary>
	public static Transform[] Cars() => Player.objects.Where(o => o.name.EndsWith("(Clone)")).Select(o => o.transform).ToArray();
	/// <summary>
	/// Inverts x = 4 * lane - 6: x -6, -2, 2 and 6 give lanes 0 to 3; x -2.3 gives 0.925, which
	/// rounds to lane 1.
	/// </summary>
	public static int Lane(Transform car) => Mathf.RoundToInt((car.position.x + 6) / 4);

	static GameObject Make(string name, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		// The stub constructor adds the object to Player.objects; an inactive one is skipped by
		// Find, by message sending and by taps.
		var o = new GameObject(name);
		o.transform.position = new Vector3(x, y, z);
		o.SetActive(active);
		return o;
	}

	static T Make<T>(string name) where T : Component, new() => Make(name).AddComponent<T>();

	/// <summary>
	/// Names the texts name0 to name(count - 1), e.g. score0 and score1.
	/// </summary>
	static Text[] Texts(string name, int count) => Enumerable.Range(0, count).Select(i => Make<Text>(name + i)).ToArray();

	// The game's one scene: lanes at x -6, -2, 2 and 6, the gates at z -112, the screen looking at x and y.
	static void BuildScene()
	{
		// The three game scripts share one object and its AudioSource.
		var game = Make("game");
		cm = game.AddComponent<CarMovement>();
		gm = game.AddComponent<GateMovement>();
		sm = game.AddComponent<ScoreManagement>();
		game.AddComponent<AudioSource>();
		lb = Make<LBTray>("lbTray");
		cm.lb = lb;
		cm.animator = Make<Animator>("gui");
		gm.charanim = Make<Animator>("character");
		gm.tutAnimator = Make<Animator>("tutorial");
		sm.scoreDisplay = Make<Animator>("scoreDisplay");
		gm.isOpen = new[] { true, true, true, true };
		gm.gateTails = new Transform[4];
		cm.carStartPoses = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			// x = 4i - 6 puts the gates on the lanes; a 3 by 2 scale means a tap within 1.5 in x
			// and 1 in y of a gate's centre hits it.
			var gate = Make("gate" + i, 4 * i - 6, 0, -112);
			gate.tag = "gate";
			gate.transform.localScale = new Vector3(3, 2, 1);
			gate.AddComponent<BoxCollider>();
			gate.AddComponent<AudioSource>();
			gm.gateTails[i] = Make("tail" + i, 4 * i - 6, 2, -112).transform;
			// Cars start at z -80, 32 units before the gates.
			cm.carStartPoses[i] = Make("start" + i, 4 * i - 6, 0, -80).transform;
		}
		// The templates are inactive, so they run no scripts and cannot be found or tapped.
		cm.carObjects = new[] { Make("car", 0, 0.5f, 0, false), Make("truck", 0, 0.8f, 0, false) };
		foreach (var car in cm.carObjects) car.AddComponent<Animator>();
		Make<AudioSource>("bgmusic");
		// Camera.main finds this component; Frame needs it to turn a tap into a ray.
		Make<Camera>("camera");

		bird = Make("bird", 20, 6, -112);
		var birdMovement = bird.AddComponent<BirdMovement>();
		birdMovement.charAnim = gm.charanim;
		birdMovement.SM = sm;
		bird.AddComponent<Animator>();
		bird.AddComponent<AudioSource>();
		bird.AddComponent<BoxCollider>();

		gui = Make<GUIHelper>("adButton");
		gui.gameObject.AddComponent<Button>();
		gui.remove = new[] { Make("menu") };
		gui.show = new[] { Make("hud", active: false) };
		gui.waitFader = Make("waitFader", active: false);
		gui.noadBubble = Make("noadBubble", active: false);
		// The GUI helper and the gate script share one continueText object.
		gui.continueText = gm.continueText = Make("continueText", active: false);
		gui.audioBtn = Make<Image>("audioBtn");
		// The sprites carry names only so that Print can show the audio state.
		gui.audioOn = new Sprite { name = "on" };
		gui.audioOff = new Sprite { name = "off" };
		gui.guiAnimator = cm.animator;
		gui.CM = cm;
		gui.GM = gm;

		sm.scoreTexts = Texts("score", 2);
		sm.highScore = Texts("highScore", 2);
		lb.lbButton = Make<Button>("lbButton");
		lb.tops = Texts("top", 3);
		lb.topscore = Texts("topScore", 3);
		lb.MyRank = Make<Text>("myRank");
		lb.lb = Make("lb", active: false);
		lb.fblogin = Make("fblogin");
		lb.fbnameText = Make<Text>("fbname");

		// Adding the RectTransform first makes it the object's transform, because the transform
		// property returns the first Transform component; Make would add a plain Transform by
		// setting the position.
		pulse = new GameObject("pulse");
		pulse.AddComponent<RectTransform>();
		pulse.AddComponent<Pulsate>();
		Make<PelreVelSocial>("social");
	}
}
