/*
 * Checks the options and services reached from the menus: environment choice, mute, French kept
 * over a restart, leaderboard, share, rewarded video, banner ads and the privacy address. Most
 * checks search the console text gathered in Output for the lines the audio, ads, play and share
 * services print. The privacy check reads Application.openedURL, which the stub records. Track and
 * Sky are fetched again on every read.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsTests : SceneTest
{
	static Track Track
	{
		get { return Program.Find("Track").GetComponent<Track>(); }
	}

	static Color Sky
	{
		get { return GameObject.Find("Main Camera").GetComponent<Camera>().backgroundColor; }
	}

	/// <summary>An endless run with no taps: it scores 1 and dies.</summary>
	static void ScoredRun()
	{
		StartEndless();
		RunUntil(() => ScreenShown("EOR"));
	}

	[Fact]
	public void EnvironmentButtonsSetSkyAmbienceAndMenuKits()
	{
		// The button numbers count from 1, while environements and the ambience names count from
		// 0. So SetEnvironment3 means index 2 and Amb_2, and the kits are named Env3.
		Run("press _Game SetEnvironment3");
		Assert.Equal(Track.environements[2].skyboxColour, Sky);
		Assert.NotEqual(Track.environements[0].skyboxColour, Sky);
		Assert.True(AudioController.IsPlaying("Amb_2"));
		Assert.False(AudioController.IsPlaying("Amb_0"));
		Run("press Track SwapKits");
		string[] kits = Object.FindObjectsOfType<Kit>().Select(k => k.transform.parent.name).ToArray();
		Assert.NotEmpty(kits);
		Assert.All(kits, k => Assert.StartsWith("Kit_Env3_", k));
		// Twelve random picks must all lie in 0 to 5 and include at least two values, so a fixed
		// result fails. The sky must then match the last pick.
		int[] picked = Enumerable.Range(0, 12).Select(i => { Run("press _Game RandomiseEnvironment"); return GameManager.Environment; }).ToArray();
		Assert.All(picked, e => Assert.InRange(e, 0, 5));
		Assert.True(picked.Distinct().Count() > 1);
		Assert.Equal(Track.environements[picked.Last()].skyboxColour, Sky);
	}

	[Fact]
	public void MuteSilencesAndUnmuteRestartsMusic()
	{
		Run("press UI Play UI_MainMenu_To_Options", "press _Game SetMute true");
		Assert.Equal(0f, AudioController.GetEffectiveVolume("Music"));
		Assert.Equal("UNMUTE", Label("MuteLabel"));
		// mark keeps the Output length so that only text written after unmuting is searched. \r is
		// removed so the "\n" match also holds with Windows line endings.
		int mark = Output.ToString().Length;
		Run("press _Game SetMute false");
		Assert.Equal(1f, AudioController.GetEffectiveVolume("Music"));
		Assert.Equal("MUTE", Label("MuteLabel"));
		Assert.Contains("[audio] play Music\n", Output.ToString().Substring(mark).Replace("\r", ""));
		Assert.True(AudioController.IsPlaying("Music"));
	}

	[Fact]
	public void FrenchIsKeptAcrossTheReload()
	{
		// The language survives the reload because it is stored as an int under "language" in
		// PlayerPrefs.
		Run("press _Game SetLanguageFrench", "press _Game Restart", "frames 4");
		Assert.Equal((int)Localisation.Lang.French, PlayerPrefs.GetInt("language"));
		Run("press UI Play UI_MainMenu_To_Options");
		Assert.Equal("COUPER LE SON", Label("MuteLabel"));
		Run("press UI Play UI_Options_To_CharacterSelect");
		Assert.Equal("COMMUN", Label("InfoRarityLabel"));
	}

	[Fact]
	public void LeaderboardShowsTheBestScore()
	{
		ScoredRun();
		Run("press _Game ShowLeaderboards");
		// ScoredRun scores 1, so that is the best score reported.
		Assert.Contains("[play] leaderboard YOUR_LEADERBOARD_ID: best 1", Output.ToString());
	}

	[Fact]
	public void ShareSendsTheRunTextAndScreenshot()
	{
		// 7 is set above either run's score so it stays the top. The share line carries 0 for the
		// tapped run and the stub's 1080x1920 screen size for the image.
		GameManager.HiScore = 7;
		ScoredRun();
		Run("press Player RestartPressed", "press UI Play UI_EOR_To_Game");
		RunUntil(() => { Run("tap"); return ScreenShown("EOR"); });
		Run("press IAP TriggerScreenshotCountdown", "frames 40");
		Assert.Contains("[share] Bouncy Bits | I bounced over 0 bits. My top is 7! #bouncybits | image 1080x1920", Output.ToString());
		// Over both runs, exactly one score report line may appear.
		Assert.Single(Output.ToString().Split('\n'), line => line.StartsWith("[play] score"));
	}

	[Fact]
	public void RewardedVideoAddsCoins()
	{
		GameManager.Coins = 5;
		Run("press VideoButton OnButtonPressed", "frames 2");
		Assert.Equal(5 + AdColony.RewardAmount, GameManager.Coins);
		// After a restart the video button must still pay, adding the reward a second time.
		Run("press _Game Restart", "frames 3", "press VideoButton OnButtonPressed", "frames 2");
		Assert.Equal(5 + 2 * AdColony.RewardAmount, GameManager.Coins);
		Assert.False(GameObject.Find("VideoDisabled"));
	}

	[Fact]
	public void BannerKeptForItsTypeAndReplacedForAnother()
	{
		AdMobWrapper.ShowBanner(BannerType.MainMenu);
		GoogleMobileAds.Api.BannerView banner = AdMobWrapper.currentBanner;
		Assert.NotNull(banner);
		Assert.Contains("[ads] banner YOUR_ANDROID_MAIN_MENU_BANNER_AD_UNIT_ID shown at Top", Output.ToString());
		// Asking again for the same banner type must keep the same banner object. A different type
		// destroys it and shows a new one at the bottom.
		AdMobWrapper.ShowBanner(BannerType.MainMenu);
		Assert.Same(banner, AdMobWrapper.currentBanner);
		AdMobWrapper.ShowBanner(BannerType.PauseMenu);
		Assert.NotSame(banner, AdMobWrapper.currentBanner);
		Assert.Contains("[ads] banner YOUR_ANDROID_MAIN_MENU_BANNER_AD_UNIT_ID destroyed", Output.ToString());
		Assert.Contains("[ads] banner YOUR_ANDROID_PAUSE_MENU_BANNER_AD_UNIT_ID shown at Bottom", Output.ToString());
		AdMobWrapper.KillBanner();
		Assert.Null(AdMobWrapper.currentBanner);
	}

	[Fact]
	public void PrivacyOpensThePolicyAddress()
	{
		Run("press _Game ShowPrivacy");
		Assert.Equal("http://www.game-studio.example/privacy-policy/", Application.openedURL);
	}
}
