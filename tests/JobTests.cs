/*
 * Plays the example game through scripted command lines and frames, then checks what it logs and
 * the state of its scene objects. The constructor sends the console into a per-test StringWriter
 * and resets preferences, the in-memory score list, the ad switch and static game flags before
 * starting the example, so each test begins from the same state; Dispose puts the console back. Do
 * runs commands and returns only the text they add, Until steps frames up to a cap, and StartGame
 * and Crash build the usual starting points from them. Parallel runs are switched off because all
 * this state is static and the console is process-wide.
 */
using System;
using System.IO;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp.game;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene as a player would, from a clean state: the stand-ins and the
// game keep static state across scene loads, as in Unity.
public class JobTests : IDisposable
{
	/// <summary>
	/// Read when the class is first used, before any constructor redirects the console, so this is
	/// the real output that Dispose restores.
	/// </summary>
	static readonly TextWriter console = Console.Out;
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets an empty log.
	/// </summary>
	readonly StringWriter log = new StringWriter();

	public JobTests()
	{
		// Redirected before Example.Start so messages logged while the scene loads are captured;
		// the leaderboard tests read them from the whole log.
		Console.SetOut(log);
		PlayerPrefs.DeleteAll();
		FB.LogOut();
		FB.IsInitialized = false;
		FB.account = null;
		FB.accounts.Clear();
		// Static list that tests also fill by hand, so scores from an earlier test would otherwise
		// change rankings.
		ScoreBoardService.saved.Clear();
		// A test can switch ads off, and the flag is static, so it is set back on here.
		Advertisement.ready = true;
		GUIHelper.isTutorial = false;
		LBTray.myLbData = null;
		Example.Start();
	}

	public void Dispose() => Console.SetOut(console);

	string Do(params string[] lines)
	{
		// Offset of the text already logged: if the log holds 120 characters and the commands add
		// 30, only those 30 are returned.
		int start = log.GetStringBuilder().Length;
		foreach (var line in lines) Example.Run(line);
		return log.ToString().Substring(start);
	}

	/// <summary>
	/// First throws when no object has such a component, which fails the test at once.
	/// </summary>
	static T Find<T>() => Player.objects.SelectMany(o => o.GetComponents<T>()).First();
	static GameObject Object(string name) => Player.objects.First(o => o.name == name);

	static void Until(Func<bool> done)
	{
		// Stops at the first frame where done holds, or after 1800 frames without failing, so a
		// timeout shows up only in the asserts that follow.
		for (int i = 0; i < 1800 && !done(); i++) Player.Frame();
	}

	// A game past the tutorial, with its first car on the road.
	Transform StartGame()
	{
		// Without this key the start button leads to the tutorial, as the tutorial test shows.
		PlayerPrefs.SetInt("tutorial", 1);
		Do("press GUIHelper._StartGame");
		// Waits for exactly one active car that is still short of z = -90, so the caller acts
		// before it reaches the gates.
		Until(() => Cars().Length == 1 && !Find<CarMovement>().isInactive && Cars()[0].position.z > -90);
		return Cars()[0];
	}

	Transform Crash()
	{
		var car = StartGame();
		// Taps the next gate, wrapping lane 3 to gate 0, so the car's own gate stays closed.
		Do("tap gate" + (Lane(car) + 1) % 4);
		Until(() => Find<CarMovement>().GameStopped);
		return car;
	}

	[Fact]
	public void StartGameEmptiesTheRoadThenClosesTheGatesAndTrafficResumes()
	{
		PlayerPrefs.SetInt("tutorial", 1);
		Assert.Contains("trigger gui: startGame", Do("press GUIHelper._StartGame"));
		Assert.False(Object("menu").activeSelf);
		// Speed 40 while the road empties, then 10 once all four gates have closed two seconds
		// later.
		Assert.Equal(40, Find<CarMovement>().speed);
		Do("wait 2");
		Assert.Equal(new[] { false, false, false, false }, Find<GateMovement>().isOpen);
		Assert.Equal(10, Find<CarMovement>().speed);
		Do("wait 4");
		Assert.NotEmpty(Cars());
	}

	[Fact]
	public void TutorialAdvancesOnGate0ThenGate1AndResumeGameStartsTheTraffic()
	{
		// No tutorial key here, so starting shows the tutorial and no cars come during seven
		// seconds.
		Assert.Contains("trigger gui: startTutorial", Do("press GUIHelper._StartGame", "wait 7"));
		Assert.Empty(Cars());
		Assert.Contains("trigger tutorial: tutorial2", Do("tap gate0"));
		Assert.Contains("trigger tutorial: tutorial3", Do("tap gate1"));
		Do("press CarMovement.ResumeGame", "wait 6");
		Assert.NotEmpty(Cars());
	}

	[Fact]
	public void TapOpensThatGateOnlyWithSoundHitAndBoost()
	{
		StartGame();
		string shown = Do("tap gate2");
		Assert.Contains("sound gate2", shown);
		Assert.Contains("trigger character: hit", shown);
		Assert.Equal(new[] { false, false, true, false }, Find<GateMovement>().isOpen);
		// Speed was 10 once the gates closed, so more than 14 shows the boost from the tap.
		Assert.True(Find<CarMovement>().speed > 14);
	}

	[Fact]
	public void TapsOnTheMenuWhileTheRoadEmptiesAfterACrashOrOnNoGateAreIgnored()
	{
		// On the menu every gate starts open and a tap leaves them so.
		Do("tap gate1");
		Assert.True(Find<GateMovement>().isOpen.All(open => open));
		PlayerPrefs.SetInt("tutorial", 1);
		Do("press GUIHelper._StartGame", "tap gate1");
		Assert.True(Find<GateMovement>().isOpen.All(open => open));
		// The bird tap hits no gate, so the gates, closed by now, stay shut.
		Do("wait 2", "tap bird");
		Assert.True(Find<GateMovement>().isOpen.All(open => !open));
		Until(() => Find<CarMovement>().GameStopped);
		Assert.DoesNotContain("sound", Do("tap gate2"));
	}

	[Fact]
	public void EachCarThroughAnOpenGateScoresOnceAndCarsLeaveTheRoad()
	{
		StartGame();
		for (int n = 0; n < 3; n++)
		{
			// Each round waits for a car short of z = -100, opens the gate of its lane and waits
			// until it has passed z = -114.
			Until(() => Cars().Any(c => c.position.z > -100));
			var car = Cars().Last();
			Do("tap gate" + Lane(car));
			Until(() => car.position.z < -114);
		}
		// wait 0 advances no time; it only returns the score line.
		Assert.Contains("score 3  high score 3", Do("wait 0"));
		Assert.Equal(3, PlayerPrefs.GetInt("highscore", 0));
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void CarAtAClosedGateThrowsTheTailStopsTheGameAndPostsTheHighScore()
	{
		// Logging in first lets the high score be posted under user 1001.
		Do("fb 1001 Ann", "press LBTray.LoginFB");
		var car = Crash();
		Assert.Contains("trigger gui: endGame", log.ToString());
		Assert.NotNull(Find<GateMovement>().gateTails[Lane(car)].GetComponent<Rigidbody>());
		float z = car.position.z;
		Do("wait 1");
		// After the crash the car no longer moves.
		Assert.Equal(z, car.position.z);
		Assert.Equal("1001", ScoreBoardService.saved.Single().user);
	}

	[Fact]
	public void GameOverStopsTheGameWhenTheFacebookProfileCouldNotBeRead()
	{
		// No name is registered for account 1003, so the profile read fails; the game must still
		// stop and nothing is posted.
		FB.account = "1003";
		Do("press LBTray.LoginFB");
		Crash();
		Assert.True(Find<CarMovement>().GameStopped);
		Assert.Empty(ScoreBoardService.saved);
	}

	[Fact]
	public void BirdScores50OnlyAfterTheFirstTapAndComesBack()
	{
		var car = StartGame();
		// Before the first gate tap the bird cannot be shot.
		Assert.DoesNotContain("shoot", Do("tap bird"));
		Do("tap gate" + Lane(car));
		string shown = Do("tap bird");
		Assert.Contains("sound bird", shown);
		Assert.Contains("trigger character: shoot", shown);
		Assert.Equal(50, Find<ScoreManagement>().Score);
		// The bird stays shot for about ten seconds: still shot at 9.9, flying again by 10.1.
		Assert.Contains(" shot", Do("wait 9.9"));
		Assert.Contains(" flying", Do("wait 0.2"));
	}

	[Fact]
	public void ShowAdContinuesWhenAnAdIsReadyElseShowsTheNoAdBubble()
	{
		var car = Crash();
		Assert.Contains("trigger gui: continueGame", Do("press GUIHelper.ShowAd"));
		Assert.True(Find<GateMovement>().isOpen.All(open => open));
		// Continuing takes the Rigidbody off the thrown tail and reopens the gates, and the car
		// moves on to lower z.
		Assert.Null(Find<GateMovement>().gateTails[Lane(car)].GetComponent<Rigidbody>());
		float z = car.position.z;
		Do("wait 0.5");
		Assert.True(car.position.z < z);
		// With ads off the no-ad bubble appears and the ad button stops taking presses.
		Do("ads off", "press GUIHelper.ShowAd");
		Assert.True(Object("noadBubble").activeSelf);
		Assert.False(Object("adButton").GetComponent<UnityEngine.UI.Button>().interactable);
	}

	[Fact]
	public void RestartKeepsTheHighScoreAndAfterTheTutorialCarsComeAgain()
	{
		// Plays the tutorial through, so after the restart the start button goes straight to the
		// game.
		Do("press GUIHelper._StartGame", "wait 2", "tap gate0", "tap gate1", "press CarMovement.ResumeGame");
		Until(() => Cars().Any());
		Do("tap gate" + Lane(Cars()[0]));
		Until(() => Find<ScoreManagement>().Score == 1);
		Until(() => Find<CarMovement>().GameStopped);
		int score = Find<ScoreManagement>().Score;
		// The high score shown after the restart equals the score of the game just lost.
		Assert.Contains("high score " + score, Do("press GUIHelper._RestartGame", "wait 0.1"));
		Assert.Contains("trigger gui: startGame", Do("press GUIHelper._StartGame", "wait 6"));
		Assert.NotEmpty(Cars());
	}

	[Fact]
	public void ToggleAudioSwitchesTheSoundAndKeepsItAcrossLoads()
	{
		// The audio setting survives a scene reload and sets the listener volume to 0 or 1.
		Assert.Contains("audio off", Do("press GUIHelper._ToggleAudio"));
		Assert.Equal(0, AudioListener.volume);
		Assert.Contains("audio off", Do("press GUIHelper._RestartGame", "wait 0.1"));
		Assert.Contains("audio on", Do("press GUIHelper._ToggleAudio"));
		Assert.Equal(1, AudioListener.volume);
	}

	[Fact]
	public void MenuButtonsFlipThePanelsOpenTheLinkAndShowTheWaitOverlay()
	{
		Assert.Contains("shown hud,", Do("press GUIHelper._Toggle"));
		Assert.Contains("shown menu,", Do("press GUIHelper._Toggle"));
		Assert.Contains("shown hud,", Do("press GUIHelper._Run"));
		Assert.Contains("OpenURL https://example.org", Do("press GUIHelper._OpenUrl https://example.org"));
		Assert.Contains("waitFader", Do("press GUIHelper.RemoveADsBUY"));
		// Hidden again so the second press has to show the overlay anew.
		Object("waitFader").SetActive(false);
		Assert.Contains("waitFader", Do("press GUIHelper.IapRestore"));
	}

	[Fact]
	public void PlatformLeaderboardAuthenticatesAtLoadAndOpens()
	{
		// Authentication happens while the scene loads in the constructor.
		Assert.Contains("Social: local user authenticated", log.ToString());
		Assert.Contains("Social: leaderboard UI shown", Do("press GUIHelper.ShowLeaderboards"));
	}

	[Fact]
	public void FacebookLeaderboardFillsTheTopThreeAndMyRank()
	{
		Assert.Contains("loggedin False", log.ToString());
		FB.account = "1003";
		// A failed profile read leaves the leaderboard buttons off and clears the in-progress
		// flag.
		Assert.Contains("buttons leaderboard off", Do("press LBTray.LoginFB"));
		Assert.False(LBTray.inProgress);
		ScoreBoardService.saved.Add(new Game.Score { game = "Jammy Road", user = "1002", value = 30 });
		ScoreBoardService.saved.Add(new Game.Score { game = "Jammy Road", user = "999", value = 20 });
		FB.accounts["1002"] = "Bob";
		string shown = Do("fb 1001 Ann", "press LBTray.LoginFB");
		// Top three: Bob 30; user 999 has no name, so Hidden Player 20; the empty third slot shows
		// No Result 0; 1001 has no score yet, so the rank is N/A.
		Assert.Contains("leaderboard Bob 30, Hidden Player 20, No Result 0  my rank N/A  facebook Ann", shown);
		Assert.Contains("buttons leaderboard on", shown);
		Assert.False(Object("fblogin").activeSelf);
		ScoreBoardService.saved.Add(new Game.Score { game = "Jammy Road", user = "1001", value = 25 });
		shown = Do("press LBTray.ShowLB");
		// Ann's 25 ranks between 30 and 20, so her rank becomes #2.
		Assert.Contains("leaderboard Bob 30, Ann 25, Hidden Player 20  my rank #2", shown);
		Assert.True(Object("lb").activeSelf);
	}

	[Fact]
	public void LogoutShowsTheLoginButtonAndDisablesTheLeaderboard()
	{
		Do("fb 1001 Ann", "press LBTray.LoginFB");
		Assert.Contains("buttons leaderboard off", Do("press LBTray.LogoutFB"));
		Assert.True(Object("fblogin").activeSelf);
		Assert.False(FB.IsLoggedIn);
	}

	[Fact]
	public void InviteSendsTheMessageAndLogsTheAnswer()
	{
		Assert.Contains("Come and Join me playing Jammy Road!", Do("press LBTray.Invite"));
	}

	[Fact]
	public void BackFromTheBackgroundSetsTheFrameRateAndActivatesFacebook()
	{
		Application.targetFrameRate = 0;
		// Pausing alone does not activate the app; resuming does and sets 60 frames per second.
		Assert.DoesNotContain("FB: app activated", Do("pause"));
		Assert.Contains("FB: app activated", Do("resume"));
		Assert.Equal(60, Application.targetFrameRate);
	}

	[Fact]
	public void ShareHandsAPngWithTextToTheSharePlugin()
	{
		Do("press PelreVelSocial.GetScreenShare", "wait 0.1");
		Assert.Equal("presentActivitySheetWithImageAndString", AndroidJavaClass.lastMethod);
		// The first four bytes are the PNG signature; the other arguments are the text and the
		// title.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, ((byte[])AndroidJavaClass.lastArgs[0]).Take(4));
		Assert.Equal(new object[] { "Play Jammy Road!", "Share" }, AndroidJavaClass.lastArgs.Skip(1));
		PelreVelSocial.PresentActivitySheetWithImage(new Texture2D(2, 2));
		Assert.Equal("presentActivitySheetWithImage", AndroidJavaClass.lastMethod);
		PelreVelSocial.PresentActivitySheetWithText("Hi");
		Assert.Equal(new object[] { "Hi", "Test Title" }, AndroidJavaClass.lastArgs);
	}

	[Fact]
	public void PulsateScalesBetween066And076()
	{
		var pulse = Object("pulse").transform;
		float min = 1, max = 0;
		// Sixty frames are sampled, and the scale must reach about 0.66 and 0.76 within 0.01.
		for (int i = 0; i < 60; i++)
		{
			Player.Frame();
			min = Math.Min(min, pulse.localScale.x);
			max = Math.Max(max, pulse.localScale.x);
		}
		Assert.InRange(min, 0.65f, 0.67f);
		Assert.InRange(max, 0.75f, 0.77f);
	}
}
