using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of shared JOBS.md, then the rules they rest on, through scene 0 and typed commands.</summary>
public class JobTests {
	const string Up = "swipe 0 50", Left = "swipe -50 0", Right = "swipe 50 0", Blend = "wait 0.25";
	static readonly string[] WinPushTower = { Up, Blend, "click OnIn", Blend, Up, Blend, "click OnOut", Blend };
	static readonly string[] WinPlainTower = { Right, Blend, Up, Blend, Left, Blend };
	static readonly string[] HoldBothThumbs = { "click OnPressThumbButton", "click OnPressThumbButton", "wait 2.2" };
	readonly StringWriter log = new StringWriter();

	void Load(bool tutorialComplete, int highScore = 0) {
		PlayerPrefs.DeleteAll();
		if (tutorialComplete) PlayerPrefs.SetInt("TutorialComplete", 1);
		if (highScore > 0) PlayerPrefs.SetInt("highScore", highScore);
		Console.SetOut(log);
		Engine.levelBuilder = Scene0.Build;
		Engine.LoadLevel(0);
	}

	static void Do(params string[] commands) {
		foreach (string command in commands) Scene0.Command(command);
	}

	static bool Shown(string name) { return GameObject.Find(name) != null; }
	static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	static string Text(string name) { return Get<UILabel>(name).text; }
	static string Sprite(string name) { return Get<UISprite>(name).spriteName; }
	static float Alpha(string name) { return Get<UIRect>(name).alpha; }
	static float Height(string name) { return GameObject.Find(name).transform.position.y; }
	static GameController Game { get { return Get<GameController>("GameController"); } }
	static StickControl Stick { get { return Get<StickControl>("Stick"); } }

	static void TimeOneSecond() {
		Do(HoldBothThumbs);
		Do("click OnReleaseThumbButton", "click OnReleaseThumbButton", "wait 1", "click OnIndicatorLight");
	}

	[Fact]
	public void Job01_LoadShowsMenuFirstTowerAndHighScore() {
		Load(false, 7);
		Assert.True(Shown("MainMenuPanel"));
		Assert.False(Shown("InGamePanel"));
		Assert.Equal("7", Text("HighScore"));
		Assert.Equal("PushTower(Clone)", GameObject.Find("tornyok").transform.GetChild(0).gameObject.name);
		Assert.Equal(0, Game.GameState);
		Assert.Equal("light_red", Sprite("IndicatorLight1"));
	}

	[Fact]
	public void Job02_StartShowsGameAndTutorialBlends() {
		Load(false);
		Do("click OnStartFromMenu");
		Assert.Equal(1, Game.GameState);
		Assert.False(Shown("MainMenuPanel"));
		Assert.True(Shown("InGamePanel") && Shown("TutorialPanel") && Shown("InButton"));
		Do("wait 2.1");
		Assert.Equal(0, Alpha("ControlsTutorial"));
		Assert.InRange(Alpha("DoubleTap"), 0.5f, 0.99f);
	}

	[Fact]
	public void Job03_SwipeMovesAlongEdgesOrWobbles() {
		Load(false);
		Do("click OnStartFromMenu", Up, Blend);
		Assert.Equal(1.5f, Height("Stick"), 2);
		Assert.Equal("1", Text("Score"));
		Assert.Contains("sound: waterdrops", log.ToString());
		Do(Up, Blend);
		Assert.Contains("sound: badmove", log.ToString());
		Assert.Equal(1.5f, Height("Stick"), 2);
	}

	[Fact]
	public void Job04_PushInAndPullOutFlipWhenSlotChangesToo() {
		Load(false);
		Do("click OnStartFromMenu", Up, Blend);
		Assert.Equal(0, Stick.targetState.angleFlipRatio);
		Do("click OnIn", Blend);
		Assert.Equal(1, Stick.targetState.pushThrough);
		Assert.Equal(1, Stick.targetState.angleFlipRatio);
		Assert.Equal(-40, GameObject.Find("StickIcon").transform.localPosition.y);
		Do("swipe 0 -20 PushSwipeArea", Blend);
		Assert.Equal(0, Stick.targetState.pushThrough);
		Assert.Equal(0, Stick.targetState.angleFlipRatio);
		Assert.Equal(0, GameObject.Find("StickIcon").transform.localPosition.y);
	}

	[Fact]
	public void Job05_LockRollsCameraHalfATurn() {
		Load(false);
		Do("click OnStartFromMenu", "click OnLock", "wait 1");
		Assert.True(Stick.isFlipped);
		Assert.Equal(170, GameObject.Find("Camera").transform.localRotation.eulerAngles.z, 0);
	}

	[Fact]
	public void Job06_CameraFollowsStickUntilMenu() {
		Load(false);
		Do("click OnStartFromMenu", Up, Blend);
		Transform cam = GameObject.Find("Camera").transform;
		Assert.Equal(1.5f, cam.localPosition.z, 2);
		Assert.Equal(350, cam.localRotation.eulerAngles.z, 0);
		Game.ShowMenu();
		Stick.transform.localPosition = new Vector3(0, 0, 9);
		Do("wait 0.1");
		Assert.Equal(1.5f, cam.localPosition.z, 2);
	}

	[Fact]
	public void Job07_WaterRisesShowsDistanceAndEndsGame() {
		Load(true);
		Do("click OnStartFromMenu");
		Assert.False(Shown("TutorialPanel") || Shown("InButton"));
		Do("wait 1");
		float water = Height("Water");
		Assert.InRange(water, -2.1f, -1.9f);
		Assert.Equal((Height("Stick") - water).ToString("0.00"), Text("Distance"));
		Do("wait 2.2");
		Assert.Equal(3, Game.GameState);
		Assert.True(Shown("GameOverPanel"));
		Assert.Equal("0", Text("Score"));
	}

	[Fact]
	public void Job08_PauseHoldsWaterAndResumeGoesOnWithoutJump() {
		Load(true);
		Do("click OnStartFromMenu", "wait 0.5", "click OnPauseClick");
		float water = Height("Water");
		Do("wait 1");
		Assert.Equal(2, Game.GameState);
		Assert.True(Shown("PausePanel"));
		Assert.Equal(water, Height("Water"));
		Do("click OnResumeClick");
		Assert.True(Shown("InGamePanel"));
		Assert.InRange(Height("Water") - water, 0.01f, 0.02f);
	}

	[Fact]
	public void Job09_WinningATowerRaisesStickToTheNext() {
		Load(true);
		Do("click OnStartFromMenu");
		Do(WinPlainTower);
		Assert.Equal(4, Game.GameState);
		Assert.True(Shown("WinPanel"));
		Assert.Equal("egg1", Sprite("EggPicture"));
		float water = Height("Water");
		Do("wait 2");
		Assert.Equal(1, Game.GameState);
		Assert.InRange(Height("Water") - water, 0, 0.2f);
		Assert.False(Shown("WinPanel"));
		Assert.Equal(4.5f, Height("Stick"), 2);
		Assert.True(Shown("InButton"));
	}

	[Fact]
	public void Job10_LastTutorialThenLastMainTowerFinishToMenu() {
		Load(false);
		Do("click OnStartFromMenu");
		Do(WinPushTower);
		Assert.Equal(1, Alpha("PushThrough"), 1);
		Do("wait 2");
		Do(WinPlainTower);
		Assert.True(Shown("FinalWinPanel"));
		Assert.True(PlayerPrefs.HasKey("TutorialComplete"));
		Do("wait 1.5");
		Assert.True(Shown("MainMenuPanel"));
		Do("click OnStartFromMenu");
		Do(WinPlainTower);
		Do("wait 2");
		Do(WinPushTower);
		Assert.True(Shown("FinalWinPanel"));
		Do("wait 1.5");
		Assert.True(Shown("MainMenuPanel"));
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void Job11_RestartReloadsMenuTowerAndWater() {
		Load(true);
		Do("click OnStartFromMenu", Right, "wait 0.5", "click OnStartClick");
		Assert.True(Shown("MainMenuPanel"));
		Assert.Equal(0, Game.GameState);
		Assert.Equal(0, Stick.targetState.angle);
		Assert.Equal(-3, Height("Water"), 2);
		Assert.Equal("PlainTower(Clone)", GameObject.Find("tornyok").transform.GetChild(0).gameObject.name);
	}

	[Fact]
	public void Job12_HighScoreStoredAtOnceAndShownOnMenu() {
		Load(false);
		Do("click OnStartFromMenu", Up, Blend);
		Assert.Equal(1, PlayerPrefs.GetInt("highScore"));
		Do("click OnStartClick");
		Assert.Equal("1", Text("HighScore"));
	}

	[Fact]
	public void Job13_TwoThumbTimerArmsRunsAndStops() {
		Load(false);
		Do("click OnPressThumbButton", "wait 2.2");
		Assert.Equal("light_red", Sprite("IndicatorLight1"));
		Do("click OnPressThumbButton", "wait 2.2");
		Assert.Equal("light_green", Sprite("IndicatorLight1"));
		Assert.Equal(0, GameObject.Find("Instructions1").transform.localScale.x);
		Assert.Equal(0.4f, GameObject.Find("Instructions2").transform.localScale.x);
		Do("click OnReleaseThumbButton", "click OnReleaseThumbButton");
		Assert.Equal(1, Alpha("TimerRunningPanel"));
		Do("wait 1", "click OnIndicatorLight");
		Assert.Equal(1, Alpha("TimerEndedPanel"));
		Assert.Equal("01", Text("CurrentTime3"));
	}

	[Fact]
	public void Job14_SaveDontSaveAndShowTopTimes() {
		Load(false);
		PlayerPrefs.SetFloat("TopTime1", 0.5f);
		TimeOneSecond();
		Do("click OnSaveTime");
		Assert.Equal(1, Alpha("ToplistPanel"));
		Assert.Equal(".50", Text("SmallTime1"));
		Assert.Equal("01", Text("Time2"));
		Do("click OnDontSaveTime");
		Assert.Equal(0, Alpha("ToplistPanel"));
		Assert.Equal(1, Alpha("StartPanel"));
		Do("click OnTopList");
		Assert.Equal(1, Alpha("ToplistPanel"));
	}

	[Fact]
	public void Job15_NodesMatchOnPlaceOrOppositePushedThrough() {
		Load(false);
		var nodes = Stick.tutorialTower[0].GetComponent<GraphData>().nodes;
		GraphData.GraphNode pushed = nodes[3];
		Assert.True(pushed.Equals(nodes[3]));
		Assert.True(pushed.Equals(new GraphData.GraphNode { level = 1, slot = 0, isPushedThrough = true, maxSlotCount = 4 }));
		Assert.False(pushed.Equals(nodes[1]));
		Assert.False(pushed.Equals(nodes[4]));
		Assert.False(nodes[0].Equals(nodes[2]));
	}

	[Fact]
	public void MoveDuringBlendIsQueuedThenPlayed() {
		Load(false);
		Do("click OnStartFromMenu", Up, "click OnIn");
		Assert.Equal(0, Stick.targetState.pushThrough);
		Do("wait 0.5");
		Assert.Equal(1, Stick.targetState.pushThrough);
	}

	[Fact]
	public void DoubleTapLocksShortTapUnlocksAndMoveClears() {
		Load(false);
		Do("click OnStartFromMenu", "tap", "tap");
		Assert.True(Stick.isFlipped);
		Do("wait 0.3", "tap", "tap");
		Assert.False(Stick.isFlipped);
		Do("wait 0.3", "tap", "tap");
		Assert.True(Stick.isFlipped);
		Do(Up);
		Assert.False(Stick.isFlipped);
	}

	[Fact]
	public void ThumbLetGoEarlyCancelsHoldAndBothDownRearms() {
		Load(false);
		Do("click OnPressThumbButton", "click OnPressThumbButton", "wait 1", "click OnReleaseThumbButton", "wait 1.5");
		Assert.Equal("light_red", Sprite("IndicatorLight1"));
		Do("click OnPressThumbButton", "wait 2.2");
		Assert.Equal("light_green", Sprite("IndicatorLight1"));
	}

	static float[] Ten(params float[] times) { return times.Concat(new float[10 - times.Length]).ToArray(); }

	static float[] SaveInto(params float[] stored) {
		PlayerPrefs.DeleteAll();
		for (int i = 0; i < stored.Length; i++) PlayerPrefs.SetFloat("TopTime" + (i + 1), stored[i]);
		Game.OnSaveTopTime();
		return Enumerable.Range(1, 10).Select(i => PlayerPrefs.GetFloat("TopTime" + i)).ToArray();
	}

	[Fact]
	public void SavedTimeGoesIntoAscendingTopTen() {
		Load(false);
		TimeOneSecond();
		float t = SaveInto()[0];
		Assert.InRange(t, 1, 1.05f);
		Assert.Equal(Ten(t, 2, 3), SaveInto(2, 3));
		Assert.Equal(Ten(0.5f, t, 2), SaveInto(0.5f, 2));
		float[] full = Enumerable.Range(2, 10).Select(i => (float)i).ToArray();
		Assert.Equal(new[] { t }.Concat(full.Take(9)), SaveInto(full));
		float[] faster = full.Select(f => f / 20).ToArray();
		Assert.Equal(faster, SaveInto(faster));
	}

	[Fact]
	public void TimesShowMinutesOnlyFromSixtySeconds() {
		Load(false);
		PlayerPrefs.SetFloat("TopTime1", 75.25f);
		PlayerPrefs.SetFloat("TopTime2", 9.5f);
		Do("click OnTopList");
		Assert.Equal("01:15", Text("Time1"));
		Assert.Equal(".25", Text("SmallTime1"));
		Assert.Equal("09", Text("Time2"));
		Assert.Equal(".50", Text("SmallTime2"));
	}
}
