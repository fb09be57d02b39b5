/*
 * Checks game rules mostly through static state and direct component calls: the best score,
 * ownership, reward draws, bitbox purchase conditions, progress bar targets, hurdle difficulty by
 * distance, double coins, interstitial timing, scroll snapping, localisation fallback and the
 * purchase lock. Characters finds the CharacterManager on _Game each time, and OfRarity filters
 * the static character list. LockProbe takes over console output to record SelectionLocked at the
 * moment a purchase line is printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : SceneTest
{
	static CharacterManager Characters { get { return GameObject.Find("_Game").GetComponent<CharacterManager>(); } }

	static IEnumerable<CharacterManager.CharacterData> OfRarity(CharacterManager.Rarity rarity)
	{
		return CharacterManager.characters.Where(c => c.rarity == rarity);
	}

	[Fact]
	public void BestScoreNeverFalls()
	{
		// A lower score set after a higher one must leave the higher one in place.
		GameManager.HiScore = 55;
		GameManager.HiScore = 40;
		Assert.Equal(55, GameManager.HiScore);
	}

	[Fact]
	public void OwnershipComesByDefaultRewardOrPurchase()
	{
		// billy is owned by default, while frog and an unknown id are not. Both SetOwned and
		// SetPurchased make a character owned, and other characters stay unaffected.
		Assert.True(CharacterManager.IsOwned("billy"));
		Assert.False(CharacterManager.IsOwned("char_frog"));
		Assert.False(CharacterManager.IsOwned("no_such_id"));
		CharacterManager.SetOwned("char_frog");
		CharacterManager.SetPurchased("char_toes");
		Assert.True(CharacterManager.IsOwned("char_frog"));
		Assert.True(CharacterManager.IsOwned("char_toes"));
		Assert.False(CharacterManager.IsOwned("char_robot"));
	}

	[Fact]
	public void RewardsDrawOnlyUncollectedCharactersAndChallengeOnesDoNotCount()
	{
		List<string> drawn = new List<string>();
		// Draws Common rewards until the rarity counts as collected. Each draw must be a new,
		// owned common.
		while (!CharacterManager.CheckRarityCollected(CharacterManager.Rarity.Common))
		{
			// The four-draw guard stops a repeating reward from looping forever.
			Assert.True(drawn.Count < 4, "commons still uncollected after " + string.Join(", ", drawn));
			CharacterManager.CharacterData reward = Characters.GetCharacterReward(CharacterManager.Rarity.Common);
			Assert.Equal(CharacterManager.Rarity.Common, reward.rarity);
			Assert.DoesNotContain(reward.name, drawn);
			drawn.Add(reward.name);
			Assert.True(CharacterManager.IsOwned(reward.storeID));
		}
		// The rarity counts as collected with these four while char_pirate stays unowned, which
		// the test name ties to challenge characters not counting.
		Assert.Equal(new[] { "Cactus", "Frog", "Penguin", "Toaster" }, drawn.OrderBy(n => n));
		Assert.False(CharacterManager.IsOwned("char_pirate"));
		Assert.False(CharacterManager.CheckRarityCollected(CharacterManager.Rarity.Rare));
	}

	[Fact]
	public void RewardNeedsCoinsAndAnUncollectedRarityUnlessAFreeGift()
	{
		UIRewardScreen reward = GameObject.Find("RewardScreen").GetComponent<UIRewardScreen>();
		// 49 is one below the 50 price. The purchase must fail with coins unchanged, no box opened
		// and fromEOR still false.
		GameManager.Coins = 49;
		Run("press RewardScreen ConfirmEorBitboxPurchase Common", "press Popup Yes");
		Assert.Equal("You need more coins.", Label("PopupMessage"));
		Assert.Equal(49, GameManager.Coins);
		Assert.False(ScreenShown("BitboxOpen"));
		Assert.False(reward.fromEOR);
		Run("press Popup Okay");

		// Owning every common that isn't challenge-unlocked makes the rarity collected. Even with
		// 100 coins the purchase is then refused and nothing is spent.
		foreach (CharacterManager.CharacterData c in OfRarity(CharacterManager.Rarity.Common).Where(c => !c.challengeUnlocked))
		{
			CharacterManager.SetOwned(c.storeID);
		}
		GameManager.Coins = 100;
		Run("press RewardScreen ConfirmEorBitboxPurchase Common", "press Popup Yes");
		Assert.Equal("You already own all of the characters in this category.", Label("PopupMessage"));
		Assert.Equal(100, GameManager.Coins);
		Assert.False(reward.fromEOR);
		Run("press Popup Okay");

		GameManager.Coins = 10;
		// A free gift spends no coins and clears the flag, and a Rare must still be granted within
		// 300.
		reward.freeGift = true;
		reward.StartReward("Rare");
		Assert.False(reward.freeGift);
		Assert.Equal(10, GameManager.Coins);
		RunUntil(() => OfRarity(CharacterManager.Rarity.Rare).Any(c => CharacterManager.IsOwned(c.storeID)), 300);
	}

	[Fact]
	public void ProgressBarAimsAtTheNextUncollectedRarity()
	{
		Run("press UI EnableScreen EOR");
		UIProgressBarNextBitbox bar = Program.Find("BitboxProgressBar").GetComponent<UIProgressBarNextBitbox>();
		// Sets the coins, restarts the bar from 0, runs 60 frames and compares the labels. For
		// example, 70 coins is past the Common mark of 50, so it aims at Rare and shows 70/100.
		Action<int, string, string> check = (coins, type, value) =>
		{
			GameManager.Coins = coins;
			bar.UpdateProgressBar(0);
			Program.Frames(60);
			Assert.Equal(type, Label("BitboxTypeLabel"));
			Assert.Equal(value, Label("ProgressValueLabel"));
		};
		check(30, "NEXT COMMON", "30/50");
		check(70, "NEXT RARE", "70/100");
		check(120, "NEXT EPIC", "120/500");
		CharacterManager.SetAllOwned(true);
		int mark = Output.ToString().Length;
		// With everything owned the bar reads complete, and the final coin sound must play exactly
		// once.
		check(120, "ALL UNLOCKED!", "COMPLETE");
		Assert.Single(Output.ToString().Substring(mark).Split('\n'), line => line.StartsWith("[audio] play UI_CoinFinal"));
	}

	[Fact]
	public void HurdlesGetHarderWithDistanceAndTheLastDifficultyHolds()
	{
		StartEndless();
		BouncyPlayer player = GameObject.Find("Player").GetComponent<BouncyPlayer>();
		player.godMode = true;
		Dictionary<float, string> hurdles = new Dictionary<float, string>();
		// In god mode the run continues past x 300, sampling hurdle clones every 60 frames keyed
		// by x, so a hurdle seen twice overwrites itself. Below 60 they must be D1, below 150 D2,
		// and D3 beyond. Hurdles past 300 show the last difficulty keeps spawning.
		while (player.transform.position.x < 300)
		{
			Program.Frames(60);
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Hurdle_D")))
			{
				hurdles[t.position.x] = t.name;
			}
		}
		Assert.Contains("Hurdle_D2(Clone)", hurdles.Values);
		foreach (KeyValuePair<float, string> h in hurdles)
		{
			Assert.Equal(h.Key < 60 ? "Hurdle_D1(Clone)" : h.Key < 150 ? "Hurdle_D2(Clone)" : "Hurdle_D3(Clone)", h.Value);
		}
		Assert.True(hurdles.Keys.Max() > 300);
		Assert.DoesNotContain("Exception", Output.ToString());
	}

	[Fact]
	public void CoinsCountDoubleForADoubleCoinCharacter()
	{
		// A coin adds 1 and a large coin 5. With Dragon selected they add 2 and 10.
		Assert.Equal(new[] { 1, 5 }, CollectCoinAndLargeCoin());
		CharacterManager.SetOwned("char_dragon");
		GameManager.SelectedCharacter = "Dragon";
		Run("press _Game Restart", "frames 3");
		Assert.Equal(new[] { 2, 10 }, CollectCoinAndLargeCoin());
	}

	/// <summary>Puts a Coin, then a LargeCoin in the path of an endless run; the coins each adds.</summary>
	static int[] CollectCoinAndLargeCoin()
	{
		StartEndless();
		Program.Frames(10);
		Track track = GameObject.Find("Track").GetComponent<Track>();
		Transform player = GameObject.Find("Player").transform;
		// Select is lazy until ToArray, so each pickup is spawned one unit to the right of the
		// player only after the previous one's coins have been counted.
		return track.rareObjects.Take(2).Select(rare =>
		{
			int coins = GameManager.Coins;
			GameObject pickup = ObjectPoolController.Instantiate(rare.prefab, player.position + Vector3.right, rare.prefab.transform.rotation);
			pickup.GetComponent<FunctionalityLookup>().pickup.InitWithTrack(track);
			RunUntil(() => GameManager.Coins != coins, 60);
			return GameManager.Coins - coins;
		}).ToArray();
	}

	[Fact]
	public void InterstitialShowsOnlyAfterLoadingAndNinetySeconds()
	{
		int calls = 0;
		// The callback counts calls. Before the ad loads, the callback runs at once. After loading
		// but before 90 seconds it runs without an ad. Once shown, it runs only when the ad
		// closes, and just once.
		AdMobWrapper.InterstitialCallback cb = () => calls++;
		AdMobWrapper.ShowEORInterstitial(cb);
		Assert.Equal(1, calls);
		Assert.Contains("loading", Output.ToString());
		Program.Frames(2);
		Assert.Contains("[ads] interstitial loaded", Output.ToString());
		AdMobWrapper.ShowEORInterstitial(cb);
		Assert.Equal(2, calls);
		Assert.DoesNotContain("[ads] interstitial shown", Output.ToString());

		// The stub's real time moves 1/60 per frame, so 90 seconds takes 5400 frames, inside the
		// 6000 bound.
		RunUntil(() => Time.realtimeSinceStartup >= 90, 6000);
		AdMobWrapper.ShowEORInterstitial(cb);
		Assert.Contains("[ads] interstitial shown", Output.ToString());
		Program.Frames(1);
		Assert.Equal(2, calls);
		Program.Frames(1);
		Assert.Contains("[ads] interstitial closed", Output.ToString());
		Assert.Equal(3, calls);
		Program.Frames(10);
		Assert.Equal(3, calls);
	}

	[Fact]
	public void CharacterScrollSnapsToTheNearestCharacterAndClamps()
	{
		Run("press UI Play UI_MainMenu_To_CharacterSelect", "frames 3");
		UIScrollViewSnap snap = Program.Find("CharacterSelectScrollView").GetComponent<UIScrollViewSnap>();
		// Drags add up from the settled spot. -150 settles at -130. A further -120 reaches -250,
		// which snaps to -260. Then +400 gives 140, which clamps to 0.
		foreach ((float drag, float settled) in new[] { (-150f, -130f), (-120f, -260f), (400f, 0f) })
		{
			Program.Drag("CharacterSelectScrollView", drag);
			Program.Frames(120);
			Assert.Equal(settled, snap.contentRect.anchoredPosition.x, 0.5f);
		}
	}

	[Fact]
	public void LocalisationFallsBackToEnglish()
	{
		// An unknown key comes back as itself in either language, while a known key has its French
		// row.
		Assert.Equal("NO SUCH ROW", Localisation.GetLocalisedString("NO SUCH ROW"));
		Assert.Equal("NEXT COMMON", Localisation.GetLocalisedString("NEXT COMMON"));
		GameManager.Language = Localisation.Lang.French;
		Assert.Equal("PROCHAIN COMMUN", Localisation.GetLocalisedString("NEXT COMMON"));
		Assert.Equal("NO SUCH ROW", Localisation.GetLocalisedString("NO SUCH ROW"));
	}

	/// <summary>Notes whether the selection is locked each time the store prints a purchase line.</summary>
	class LockProbe : StringWriter
	{
		public readonly List<bool> Locked = new List<bool>();

		/// <summary>
		/// Records the lock state before passing the line on, so the recorded value is the one in
		/// force when the purchase starts.
		/// </summary>
		public override void WriteLine(string line)
		{
			if (line.StartsWith("[store] purchase"))
			{
				Locked.Add(Characters.SelectionLocked);
			}
			base.WriteLine(line);
		}
	}

	[Fact]
	public void PurchaseLocksSelectionUntilTheStoreAnswers()
	{
		CharacterManager characters = Characters;
		characters.selectedCharStoreID = "char_toes";
		characters.selectedCharForStore = CharacterManager.GetCharacter("Toes");
		LockProbe probe = new LockProbe();
		Console.SetOut(probe);
		// While locked, a press must not reach the store at all, so no purchase line is recorded.
		characters.SelectionLocked = true;
		Run("press _Game PurchaseCharacter");
		Assert.Empty(probe.Locked);

		characters.SelectionLocked = false;
		Run("press _Game PurchaseCharacter");
		Assert.False(characters.SelectionLocked);
		Assert.Equal("Purchase was unsuccessful.", Label("PopupMessage"));
		Run("press Popup Okay", "press _Game PurchaseCharacter");
		// Both unlocked presses printed their purchase line with the lock held, and each failed
		// answer released it again.
		Assert.Equal(new[] { true, true }, probe.Locked);
		Assert.False(CharacterManager.IsOwned("char_toes"));
	}
}
