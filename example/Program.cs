// The host's part: builds scene 0 as Unity would load it, runs frames and turns typed commands into touches
// and button presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Scene0 {
	static readonly List<GameObject> roots = new List<GameObject>();

	static GameObject Make(string name, GameObject parent = null, string tag = "") {
		GameObject go = new GameObject(name) { tag = tag };
		if (parent) go.transform.parent = parent.transform;
		else roots.Add(go);
		return go;
	}

	static T Add<T>(string name, GameObject parent = null, string tag = "") where T : Component, new() {
		return Make(name, parent, tag).AddComponent<T>();
	}

	static UILabel Label(string name, GameObject parent, string text = "", string tag = "") {
		UILabel label = Add<UILabel>(name, parent, tag);
		label.text = text;
		return label;
	}

	static UISprite Sprite(string name, GameObject parent, string sprite) {
		UISprite s = Add<UISprite>(name, parent);
		s.spriteName = sprite;
		return s;
	}

	static T Tween<T>(Component on, float duration, GameObject receiver = null, string message = null) where T : UITweener, new() {
		T tween = on.gameObject.AddComponent<T>();
		tween.duration = duration;
		tween.eventReceiver = receiver;
		tween.callWhenFinished = message;
		return tween;
	}

	static void Fade(UIRect rect, float duration, GameObject receiver = null, string message = null) {
		Tween<TweenAlpha>(rect, duration, receiver, message).to = 0;
	}

	static UIPanel Panel(string name, params string[] scoreAndDistance) {
		UIPanel panel = Add<UIPanel>(name);
		foreach (string tag in scoreAndDistance) Label(tag, panel.gameObject, "", tag);
		return panel;
	}

	// Each node: level, slot, pushed through (1), then pairs of manoeuvre code and next node.
	static readonly int[][] pushTower = {
		new[] { 0, 0, 0, 0, 1, 3, 2 }, new[] { 1, 0, 0, 1, 0, 4, 3 }, new[] { 0, 1, 0, 2, 0 },
		new[] { 1, 2, 1, 5, 1, 0, 4 }, new[] { 2, 2, 1, 5, 5 }, new[] { 2, 0, 0 } };
	static readonly int[][] plainTower = {
		new[] { 0, 0, 0, 3, 1 }, new[] { 0, 1, 0, 0, 2, 2, 0 }, new[] { 1, 1, 0, 2, 3, 1, 1 }, new[] { 1, 0, 0 } };

	static GameObject Graph(string name, GameObject holder, int height, int[][] nodes, bool pushThrough) {
		GraphData g = Add<GraphData>(name, holder);
		g.levelHeight = 1.5f;
		g.maxSlotCount = 4;
		g.height = height;
		g.hasPushThrough = pushThrough;
		g.nodes = nodes.Select(n => new GraphData.GraphNode {
			level = n[0], slot = n[1], isPushedThrough = n[2] == 1, maxSlotCount = 4,
			edges = Enumerable.Range(0, (n.Length - 3) / 2).Select(i => new GraphData.GraphEdge { manuever = n[3 + 2 * i], nextNodeIndex = n[4 + 2 * i] }).ToList()
		}).ToList();
		return g.gameObject;
	}

	public static void Build(int level) {
		roots.Clear();
		GameObject prefabs = Make("prefabs");
		prefabs.SetActive(false);
		GameObject push = Graph("PushTower", prefabs, 3, pushTower, true);
		GameObject plain = Graph("PlainTower", prefabs, 2, plainTower, false);
		GameObject link = Graph("LinkPiece", prefabs, 1, new int[0][], false);

		GameObject frame = Make("GameController");
		Quaternion upright = new Quaternion();
		upright.eulerAngles = new Vector3(-90, 0, 0);
		frame.transform.localRotation = upright;
		GameController gc = frame.AddComponent<GameController>();
		StickControl stick = Add<StickControl>("Stick", frame);
		Make("StickLocalTranslate", stick.gameObject);
		stick.tower = new[] { plain, push };
		stick.tutorialTower = new[] { push, plain };
		stick.linkTower = stick.tutorialLinkTower = new[] { link, link };
		stick.gameController = frame;
		Make("tornyok", frame);
		CameraControl cam = Add<CameraControl>("Camera", frame);
		cam.stick = stick.gameObject;
		gc.camera = cam.gameObject;
		MoveWater water = Add<MoveWater>("Water", frame);
		water.water = water.gameObject;
		water.stick = stick.gameObject;
		water.gameController = frame;
		water.moveVelocity = 1;
		water.startDistance = 3;

		GameObject music = Make("bgmusic");
		foreach (string clip in new[] { "waterdrops1", "waterdrops2", "badmove" })
			music.AddComponent<AudioSource>().clip = new AudioClip { name = clip };
		Add<ButtonController>("ButtonController").gameController = frame;

		gc.mainMenuPanel = Panel("MainMenuPanel");
		gc.highScore = Label("HighScore", gc.mainMenuPanel.gameObject);
		gc.inGamePanel = Panel("InGamePanel", "Score", "Distance");
		GameObject buttons = Make("InGameLowerRight", gc.inGamePanel.gameObject);
		Sprite("InButton", buttons, "button_in");
		Sprite("OutButton", buttons, "button_out");
		Tween<TweenPosition>(Sprite("StickIcon", gc.inGamePanel.gameObject, "stick_icon"), 0.2f).to = new Vector3(0, -40, 0);
		Add<MenuHandler>("PushSwipeArea", gc.inGamePanel.gameObject);
		gc.pausePanel = Panel("PausePanel", "Score", "Distance");
		gc.gameOverPanel = Panel("GameOverPanel", "Score", "Distance");
		gc.winPanel = Panel("WinPanel");
		Fade(gc.winPanel, 2, frame, "OnBlendFinished");
		gc.eggPicture = Sprite("EggPicture", gc.winPanel.gameObject, "");
		gc.finalWinPanel = Panel("FinalWinPanel");
		Fade(gc.finalWinPanel, 1.5f, frame, "OnFinalWinFinished");
		gc.tutorialPanel = Panel("TutorialPanel");
		gc.tutorialPanel.gameObject.SetActive(false);
		Fade(Label("ControlsTutorial", gc.tutorialPanel.gameObject, "Swipe to climb"), 2, frame, "OnTutorialBlendFinished");
		UILabel pushThrough = Label("PushThrough", gc.tutorialPanel.gameObject, "Push through with In and Out");
		UILabel doubleTap = Label("DoubleTap", gc.tutorialPanel.gameObject, "Double tap to lock");
		pushThrough.alpha = doubleTap.alpha = 0;
		Fade(pushThrough, 2, frame, "OnBlendFinished");
		Fade(doubleTap, 2);
		gc.detectionPanel = Panel("DetectionPanel");

		GameObject start = Panel("StartPanel").gameObject;
		Label("Instructions1", start, "Hold both thumbs down");
		Label("Instructions2", start, "Let go of both to start");
		Sprite("IndicatorLight1", start, "light_red");
		GameObject running = Panel("TimerRunningPanel").gameObject;
		Label("CurrentTime", running);
		Label("CurrentTime2", running);
		GameObject ended = Panel("TimerEndedPanel").gameObject;
		Label("CurrentTime3", ended);
		Label("CurrentTime4", ended);
		GameObject toplist = Panel("ToplistPanel").gameObject;
		for (int i = 1; i <= 10; i++) {
			Label("Time" + i, toplist);
			Label("SmallTime" + i, toplist);
		}
	}

	static IEnumerable<GameObject> Active(GameObject go) {
		if (!go.activeInHierarchy || go.transform.localScale.x == 0) yield break;
		yield return go;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel && panel.alpha == 0) yield break;
		for (int i = 0; i < go.transform.childCount; i++)
			foreach (GameObject child in Active(go.transform.GetChild(i).gameObject)) yield return child;
	}

	static void Show() {
		Console.WriteLine("GameState " + GameObject.Find("GameController").GetComponent<GameController>().GameState);
		foreach (GameObject go in roots.ToArray().SelectMany(Active)) {
			UIRect rect = go.GetComponent<UIRect>();
			if (!rect) continue;
			string alpha = rect.alpha == 1 ? "" : string.Format(" (alpha {0:0.00})", rect.alpha);
			UILabel label = rect as UILabel;
			UISprite sprite = rect as UISprite;
			if (rect is UIPanel) Console.WriteLine("panel " + go.name + alpha);
			else if (label && label.text != "") Console.WriteLine("  " + go.name + ": " + label.text + alpha);
			else if (sprite) Console.WriteLine("  " + go.name + ": sprite " + sprite.spriteName + alpha);
		}
		StickControl stick = GameObject.Find("Stick").GetComponent<StickControl>();
		Console.WriteLine("stick: angle {0:0} level {1:0.0} push {2:0} flip {3:0}, world {4}{5}", stick.targetState.angle, stick.targetState.level,
			stick.targetState.pushThrough, stick.targetState.angleFlipRatio, stick.transform.position, stick.isFlipped ? ", locked" : "");
		Console.WriteLine("water: world " + GameObject.Find("Water").transform.position);
		Console.WriteLine("camera roll: {0:0}", GameObject.Find("Camera").transform.localRotation.eulerAngles.z);
	}

	/// <summary>Runs one typed command, then one frame; false on quit.</summary>
	public static bool Command(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string verb = w.Length > 0 ? w[0] : "";
		if (verb == "quit") return false;
		if (verb == "click" && w.Length == 2) GameObject.Find("ButtonController").SendMessage(w[1]);
		else if (verb == "swipe" && w.Length >= 3) Touch(w.Length > 3 ? w[3] : null, new Vector2(Number(w[1]), Number(w[2])));
		else if (verb == "tap") Touch(w.Length > 1 ? w[1] : null, null);
		else if (verb == "wait" && w.Length == 2) Engine.Run(Number(w[1]));
		else if (verb == "show") Show();
		else if (verb != "") Console.WriteLine("commands: click FUNCTION | swipe DX DY [OBJECT] | tap [OBJECT] | wait SECONDS | show | quit");
		Engine.Frame();
		return true;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Touch(string name, Vector2? drag) {
		GameObject go = name == null ? UICamera.fallThrough : GameObject.Find(name);
		if (!go) {
			Console.WriteLine("no active object " + name);
			return;
		}
		go.SendMessage("OnPress", true);
		if (drag.HasValue) go.SendMessage("OnDrag", drag.Value);
		go.SendMessage("OnPress", false);
	}

	static void Main() {
		Engine.levelBuilder = Build;
		Engine.LoadLevel(0);
		string line;
		while ((line = Console.ReadLine()) != null && Command(line)) {}
	}
}
