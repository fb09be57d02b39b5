/*
 * Drives the scene through start commands and single frames to check the endless run and the
 * challenges: bounce timing and tap-cut jumps, hurdle and coin scoring, the end-of-round screen
 * and score report, retry and reload routes, challenge rewards, and pausing. The helpers step
 * frames until a condition holds, and each asserts a frame cap so a stalled run fails instead of
 * hanging. Every test starts from the fresh scene the base class loads.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : SceneTest
{
	/// <summary>
	/// Looked up again on each use, not cached.
	/// </summary>
	static BouncyPlayer Player => GameObject.Find("Player").GetComponent<BouncyPlayer>();

	/// <summary>Taps when a hurdle is 3.8 to 3.9 ahead, so the cut jump lands before it; until done.</summary>
	internal static void Steer(Func<bool> done)
	{
		Transform player = GameObject.Find("Player").transform;
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < 3000, "steered run not done");
			float x = player.position.x;
			// Each pass issues one command, a tap or one frame. Example: player at x 10 and a
			// hurdle at 13.85 gives 3.85, inside the range, so it taps; a hurdle at 13.8 gives
			// exactly 3.8, which is excluded.
			Run(UnityEngine.Object.FindObjectsOfType<Hurdle>().Any(h => h.transform.position.x - x is > 3.8f and <= 3.9f) ? "tap" : "frames 1");
		}
	}

	/// <summary>Challenge n (1-3) from the challenge select screen, run with no taps to its end screen.</summary>
	internal static void PlayChallenge(int n)
	{
		// Picks challenge n and the character, starts the game, then plays the menu transitions
		// into the game.
		Run("press UI Play UI_MainMenu_To_ChallengeSelect", "press _Game SetChallenge" + n, "press _Game StartPlayerCharacter", "press _Game StartGame", "press UI Play UI_ChallengeSelect_To_Game");
		// Either end screen stops the wait; the caller checks which one showed.
		RunUntil(() => ScreenShown("EORCComplete") || ScreenShown("EORCFail"), 1500);
	}

	/// <summary>
	/// Counts frames until vertical velocity rises from one frame to the next. The count includes
	/// that frame. Steady or falling velocity keeps it looping, so a player with unchanging
	/// velocity hits the 300-frame cap.
	/// </summary>
	static int FramesToLanding()
	{
		int n = 0;
		float vy;
		do
		{
			Assert.True(n < 300, "no landing");
			vy = Player.Velocity.y;
			Run("frames 1");
			n++;
		}
		while (Player.Velocity.y <= vy);
		return n;
	}

	static void Die()
	{
		RunUntil(() => ScreenShown("EOR"), 1500);
	}

	[Fact]
	public void EndlessRunBouncesCutsJumpsAndCountsHurdlesAndCoins()
	{
		// Four hundred menu frames with no hurdles show that hurdles only come with a run.
		Run("frames 400");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Hurdle>());
		StartEndless();
		// The first call only waits out the current fall, so the next call measures a full bounce
		// from landing to landing.
		FramesToLanding();
		int bounce = FramesToLanding();
		Run("tap");
		// The added 1 puts the tap's own step into the cut jump's count.
		int cut = 1 + FramesToLanding();
		Assert.InRange(bounce, 40, 80);
		// For example, a 60-frame bounce needs a cut jump under 30 frames.
		Assert.True(cut < bounce / 2, cut + " frames after a tap, " + bounce + " without");
		Assert.Equal("0", Label("ScoreLabel"));

		Steer(() => GameManager.Coins > 0 && Label("ScoreLabel") != "0");
		// The score must equal the number of hurdles already behind the player, counted by x
		// position.
		int passed = UnityEngine.Object.FindObjectsOfType<Hurdle>().Count(h => h.transform.position.x < Player.transform.position.x);
		Assert.True(passed > 0);
		Assert.Equal(passed.ToString(), Label("ScoreLabel"));
		Assert.True(GameManager.Coins > 0);
		Die();
		Run("press Player RestartPressed", "frames 1");
		// After the restart, the number of Hurdle components matches the number of scene roots
		// named Hurdle_.
		Assert.Equal(UnityEngine.Object.FindObjectsOfType<Hurdle>().Length, Host.SceneRoots.Count(r => r.name.StartsWith("Hurdle_")));
	}

	[Fact]
	public void DeathShowsTheEndOfRoundAndReportsTheScore()
	{
		StartEndless();
		Die();
		Run("frames 2");
		Assert.False(ScreenShown("Game"));
		Assert.True(GameManager.HiScore > 0);
		Assert.Equal(GameManager.HiScore.ToString(), Label("FinalScoreLabel"));
		Assert.Equal("BEST " + GameManager.HiScore, Label("TopScoreLabel"));
		// An endless run shows no progress toward the fifty.
		Assert.Equal("0/50", Label("ProgressValueLabel"));
		Assert.Contains("[play] score " + GameManager.HiScore + " to YOUR_LEADERBOARD_ID", Output.ToString());
	}

	[Fact]
	public void RetryRunsOnAndReloadOpensTheAskedScreen()
	{
		StartEndless();
		Die();
		Run("press Player RestartPressed", "press UI Play UI_EOR_To_Game", "frames 60");
		Assert.Equal("0", Label("ScoreLabel"));
		float x = Player.transform.position.x;
		Run("frames 60");
		Assert.True(Player.transform.position.x > x + 3);
		Assert.True(ScreenShown("Game"));
		Assert.False(ScreenShown("EOR"));

		// Choosing character select before Restart makes the reload open that screen alone; the
		// next step does the same for challenge select.
		Run("press _Game ToCharacterSelect", "press _Game Restart", "frames 60");
		Assert.Equal(new[] { "CharacterSelect" }, Program.ShownScreens());
		Run("press _Game ToChallengeSelect", "press _Game Restart", "frames 60");
		Assert.Equal(new[] { "ChallengeSelect" }, Program.ShownScreens());
	}

	[Fact]
	public void ChallengeOneFinishedGivesPirate()
	{
		PlayChallenge(1);
		Assert.True(ScreenShown("EORCComplete"));
		Assert.True(CharacterManager.IsOwned(CharacterManager.GetCharacterStoreId("Pirate")));
		Assert.Equal(1, GameManager.CurrentChallenge);
		Assert.True(Program.Find("ChallengeClaimButton").activeSelf);
		// GameObject.Find returns only active objects, so a false result means the OK button is
		// not active.
		Assert.False(GameObject.Find("ChallengeOkButton"));
		Assert.Equal("PIRATE", Label("ChallengeRewardLabel"));

		// An endless run begun in the same scene leaves the next challenge to lay out its own kits.
		Run("press UI Play UI_EORCComplete_To_MainMenu");
		StartEndless();
		Run("frames 10", "press UI Play UI_Game_To_MainMenu");
		PlayChallenge(2);
		// The new challenge's kits hang under its own kit clone.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Kit>(), k => k.transform.parent.name == "Kit_Challenge2(Clone)");
	}

	[Fact]
	public void ChallengeTwoWithoutTapsFails()
	{
		PlayChallenge(2);
		Assert.True(ScreenShown("EORCFail"));
		Assert.False(ScreenShown("EORCComplete"));
		Assert.False(CharacterManager.IsOwned(CharacterManager.GetCharacterStoreId("Astronaut")));
		// A failed challenge leaves CurrentChallenge at 0, where a finished challenge one sets it
		// to 1.
		Assert.Equal(0, GameManager.CurrentChallenge);
	}

	[Fact]
	public void PauseStopsThePlayerAndBackgroundPausesTheRun()
	{
		StartEndless();
		Die();
		Run("press Player RestartPressed", "press UI Play UI_EOR_To_Game");
		Run("frames 30", "press PauseButton TogglePause");
		Assert.True(GameManager.Paused);
		Assert.Equal(0, Time.timeScale);
		Vector3 at = Player.transform.position;
		Run("frames 30");
		// With timeScale at 0, thirty frames must leave the player exactly where it was.
		Assert.Equal(at, Player.transform.position);

		Run("press PauseButton TogglePause", "frames 30");
		Assert.False(GameManager.Paused);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Player.transform.position.x > at.x + 1);

		// Backgrounding alone pauses the run, with no toggle press.
		Run("background on");
		Assert.True(GameManager.Paused);
		Assert.Equal(0, Time.timeScale);
	}
}
