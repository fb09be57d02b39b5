/*
 * Exercises the menus through the scene harness: character select, buying a character, restoring
 * purchases, bitbox rewards from the menu, the end of round and a challenge, and the end-of-round
 * coin progress bar. Each test drives the game with command strings through Run and waits on a
 * condition with RunUntil. It then checks labels, shown screens, ownership, coins and the
 * effective music volume. PlayerCharacter and Reward look their objects up again on every read, so
 * they follow whatever the scene currently shows.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
	/// <summary>
	/// Reads the character the Player object shows, which can differ from
	/// GameManager.SelectedCharacter when the shown character is not owned.
	/// </summary>
	static Character PlayerCharacter => GameObject.Find("Player").GetComponent<Character>();

	/// <summary>
	/// Uses UnityEngine.Object's implicit bool conversion, so a name that GameObject.Find doesn't
	/// return gives false.
	/// </summary>
	static bool Active(string name) => GameObject.Find(name);

	/// <summary>Opens character select and drags by dx; waits until the character at the centre is shown.</summary>
	static void Select(int dx, string name)
	{
		Run("press UI Play UI_MainMenu_To_CharacterSelect", "drag CharacterSelectScrollView " + dx);
		// Waits on the shown character rather than the saved one, because an unowned character is
		// shown but never saved as selected.
		RunUntil(() => PlayerCharacter.Data.name == name, 300);
	}

	static Character Reward => Program.Find("RewardContainer").GetComponentInChildren<Character>();

	[Fact]
	public void CharacterSelectShowsTheCentreAndSavesOnlyOwned()
	{
		// Toes is owned in advance so the later drag onto Toes can be saved, while Frog, which
		// isn't owned, can't be.
		CharacterManager.SetOwned("char_toes");
		Select(-130, "Frog");
		Assert.Equal("FROG", Label("InfoNameLabel"));
		Assert.Equal("COMMON", Label("InfoRarityLabel"));
		Assert.Equal("$0.99", Label("InfoPriceLabel"));
		Assert.NotEqual("Frog", GameManager.SelectedCharacter);
		Assert.False(Active("CoinMultiplierBadge"));

		// Characters sit 130 apart, as the snap test in RuleTests shows. So the -130 in Select
		// lands on the second character (Frog), and -520 moves four more, onto Toes.
		Run("drag CharacterSelectScrollView -520");
		RunUntil(() => PlayerCharacter.Data.name == "Toes", 300);
		Assert.Equal("Toes", GameManager.SelectedCharacter);
		Assert.Equal("TOES", Label("InfoNameLabel"));
		Assert.False(Active("InfoPriceLabel"));
		Assert.True(Active("CoinMultiplierBadge"));

		// The button marked #13 jumps to Pirate. The drag of 1560 is twelve steps of 130 back,
		// which lands on the second character, Frog.
		Run("press CharacterButton(Clone)#13 Clicked");
		RunUntil(() => PlayerCharacter.Data.name == "Pirate", 300);
		Assert.True(Active("ChallengeButton"));
		Assert.False(Active("BuyButton"));
		Run("drag CharacterSelectScrollView 1560");
		RunUntil(() => PlayerCharacter.Data.name == "Frog", 300);
		Assert.True(Active("BuyButton"));
		Assert.False(Active("ChallengeButton"));
		Run("press CharacterButton(Clone)#0 Clicked");
		// Billy is owned by default, so clicking button #0 also saves him as selected.
		RunUntil(() => GameManager.SelectedCharacter == "Billy", 300);
	}

	[Fact]
	public void BuyingACharacterNeedsTheInternetAndPayment()
	{
		Select(-130, "Frog");
		// With Offline set, the stub's Application.internetReachability reports NotReachable,
		// which the purchase must refuse.
		Host.Offline = true;
		Run("press _Game PurchaseCharacter");
		Assert.Equal("NOT CONNECTED", Label("PopupTitle"));
		Host.Offline = false;
		Run("press Popup Okay", "press _Game PurchaseCharacter");
		Assert.Equal("Purchase was unsuccessful.", Label("PopupMessage"));
		Assert.False(CharacterManager.IsOwned("char_frog"));
		// Each of these commands, which would grant the character, coins or a reward or release
		// the lock, must throw ArgumentException. The checks after confirm that none of them took
		// effect.
		foreach (string typed in new[] { "_Game SetPurchased char_frog", "_Game set_Coins 500", "_Game GetCharacterReward Epic", "_Game ReleasePurchaseLock true" })
		{
			Assert.Throws<System.ArgumentException>(() => Run("press " + typed));
		}
		Assert.False(CharacterManager.IsOwned("char_frog"));
		Assert.Equal(0, GameManager.Coins);
		Assert.Equal("Purchase was unsuccessful.", Label("PopupMessage"));

		// Only once the store is told to answer paid does the same press succeed and grant
		// ownership.
		IAP.answerPaid = true;
		Run("press Popup Okay", "press _Game PurchaseCharacter");
		Assert.Equal("Purchase was successful.", Label("PopupMessage"));
		Assert.True(CharacterManager.IsOwned("char_frog"));
	}

	[Fact]
	public void RestorePurchasesShowsAPopup()
	{
		Run("press _Game RestorePurchases");
		Assert.Contains("[store] restore", Output.ToString());
		Assert.Equal("Restoring purchases was successful.", Label("PopupMessage"));
	}

	[Fact]
	public void BitboxFromTheMenuGivesACommonCharacter()
	{
		// 50 coins is the Common price, as the end-of-round popup states. Opening the box spends
		// all of it, leaving 0.
		GameManager.Coins = 50;
		Run("press UI Play UI_MainMenu_To_Bitbox", "press RewardScreen StartReward Common");
		Assert.Equal(0, GameManager.Coins);
		Assert.True(ScreenShown("BitboxOpen"));
		RunUntil(() => Active("ClaimButton"), 400);
		CharacterManager.CharacterData reward = CharacterManager.GetCharacter(GameManager.SelectedCharacter);
		Assert.Equal(CharacterManager.Rarity.Common, reward.rarity);
		Assert.False(reward.defaultUnlocked);
		Assert.True(CharacterManager.IsOwned(reward.storeID));
		// The drawn character must also become the selected one and be the one shown in the reward
		// container.
		Assert.Equal(reward, Reward.Data);
		Assert.Equal(reward.name.ToUpper(), Label("RewardNameLabel"));

		// Music is silent while the box is open and back to full after claiming.
		Assert.Equal(0f, AudioController.GetEffectiveVolume("Music"));
		Run("press ClaimButton Click", "press RewardScreen ClaimFromMain");
		Assert.Equal(1f, AudioController.GetEffectiveVolume("Music"));
		Assert.True(ScreenShown("MainMenu"));
		Assert.False(ScreenShown("BitboxOpen"));
		StartEndless();
		Assert.Equal(reward, PlayerCharacter.Data);
	}

	[Fact]
	public void BitboxFromTheEndOfRoundAsksThenOpens()
	{
		StartEndless();
		// With no taps the endless run ends on its own, well within 1500.
		RunUntil(() => ScreenShown("EOR"), 1500);
		GameManager.Coins = 50;
		Run("press RewardScreen ConfirmEorBitboxPurchase Common");
		Assert.Equal("Buy a Common Bitbox for 50 coins?", Label("PopupMessage"));
		Run("press Popup Yes");
		Assert.True(ScreenShown("BitboxOpen"));
		Assert.False(ScreenShown("EOR"));
		RunUntil(() => Active("ClaimFromEORButton"), 400);
		Assert.Equal(CharacterManager.Rarity.Common, Reward.Data.rarity);
		Assert.False(Active("ClaimButton"));
		Run("press ClaimFromEORButton Click", "press RewardScreen ClaimFromEor");
		Assert.Equal(1f, AudioController.GetEffectiveVolume("Music"));
		Assert.True(ScreenShown("EOR"));

		// A later box from the menu opens from the menu, with the menu's claim button.
		GameManager.Coins = 50;
		Run("press UI Play UI_EOR_To_MainMenu", "press UI Play UI_MainMenu_To_Bitbox", "press RewardScreen StartReward Common");
		Assert.True(ScreenShown("BitboxOpen"));
		RunUntil(() => Active("ClaimButton"), 400);
		Assert.False(Active("ClaimFromEORButton"));
	}

	[Fact]
	public void ChallengeRewardBoxShowsItsCharacter()
	{
		RunTests.PlayChallenge(1);
		Run("press ChallengeClaimButton StartChallengeReward", "press UI Play UI_EORCComplete_To_BitboxOpen");
		Assert.False(Active("ClaimFromChallengeButton"), "claim button shown before the box opens");
		RunUntil(() => Active("ClaimFromChallengeButton"), 400);
		// Challenge 1 rewards Pirate and also selects him.
		Assert.Equal("Pirate", Reward.Data.name);
		Assert.Equal("PIRATE", Label("RewardNameLabel"));
		Assert.Equal("Pirate", GameManager.SelectedCharacter);
		Run("press ClaimFromChallengeButton Click", "press RewardScreen ClaimFromChallenge");
		Assert.Equal(1f, AudioController.GetEffectiveVolume("Music"));
		Assert.False(Active("ClaimFromChallengeButton"));

		// A box bought next from the menu gets the menu's claim button.
		GameManager.Coins = 50;
		Run("press UI Play UI_BitboxOpen_To_Bitbox", "press RewardScreen StartReward Common");
		RunUntil(() => Active("ClaimButton"), 400);
		Assert.False(Active("ClaimFromChallengeButton"));
	}

	[Fact]
	public void ProgressBarCountsUpTheRunsCoins()
	{
		StartEndless();
		// The run is steered until at least one coin is collected, so the bar has something to
		// count.
		RunTests.Steer(() => GameManager.Coins > 0);
		RunUntil(() => ScreenShown("EOR"), 1500);
		List<string> shown = new List<string>();
		// 300 single frames are sampled. Assert.Equal compares the distinct labels in sequence, so
		// with 3 coins they must read 0/50, 1/50, 2/50, 3/50 with no value skipped and none past
		// the total.
		for (int i = 0; i < 300; i++)
		{
			Run("frames 1");
			shown.Add(Label("ProgressValueLabel"));
		}
		List<string> counted = Enumerable.Range(0, GameManager.Coins + 1).Select(n => n + "/50").ToList();
		Assert.Equal(counted, shown.Distinct());
		// A run's coins stay below the first threshold of 50 here, so the next box is Common.
		Assert.Equal("NEXT COMMON", Label("BitboxTypeLabel"));
	}
}
