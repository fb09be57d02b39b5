/*
 * Checks menu and screen behaviour through start commands: the back key, popup callbacks, screen
 * toggles, a failed store purchase, and presentation such as fonts, sounds, animators, sky
 * scrolling, the character-select drag, the camera, the shadow and pooled puff effects. The
 * helpers read the active screens in scene order and count exact console lines.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : SceneTest
{
	static bool Active(string name)
	{
		// GameObject.Find returns only active objects, so the result converts to true only for an
		// active object of that name.
		return GameObject.Find(name);
	}

	/// <summary>The active screens, in the scene's order.</summary>
	static string Screens()
	{
		return string.Join(",", MainScene.ScreenNames.Where(ScreenShown));
	}

	static int Count(string text, string line)
	{
		// Lines are compared whole after trimming, so a callback that ran twice counts as 2, which
		// a substring check would miss.
		return text.Split('\n').Count(l => l.Trim() == line);
	}

	[Fact]
	public void BackKeyReturnsToTheMenuOrQuitsFromIt()
	{
		// Escape from character select returns to the menu without quitting; a second Escape from
		// the menu asks to quit.
		Run("press UI Play UI_MainMenu_To_CharacterSelect", "key Escape");
		Assert.Equal("MainMenu", Screens());
		Assert.False(Host.QuitRequested);
		Run("key Escape");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void TestPopupConfirmAndOkayRunTheirCallbacks()
	{
		Run("press UI EnableScreen TestPopup", "press TestPopup DoPopupConfirm");
		Assert.Equal("PLEASE CONFIRM", Label("PopupTitle"));
		Assert.Equal("You need to answer this correctly or you're done", Label("PopupMessage"));
		Assert.True(Active("PopupYes") && Active("PopupNo") && !Active("PopupOkay"));
		Run("press Popup No");
		Assert.False(ScreenShown("Popup"));
		// Exactly one line catches a callback that ran twice.
		Assert.Equal(1, Count(Output.ToString(), "NO - DONT DO WHATEVER DONNY DONT DOES"));
		Assert.DoesNotContain("YES - I GUESS IT WORKS", Output.ToString());
		Run("press TestPopup DoPopupOkay");
		Assert.Equal("JOB DONE", Label("PopupTitle"));
		Assert.True(Active("PopupOkay") && !Active("PopupYes") && !Active("PopupNo"));
		Run("press Popup Okay");
		Assert.False(ScreenShown("Popup"));
		Assert.Equal(1, Count(Output.ToString(), "OKAY - YOU'RE DONE"));
	}

	[Fact]
	public void ScreenManagerShowsMainMenuThenChangesOneScreen()
	{
		Assert.Equal("MainMenu", Screens());
		Run("press UI EnableScreen Options");
		Assert.Equal("MainMenu,Options", Screens());
		Run("press UI DisableScreen MainMenu");
		Assert.Equal("Options", Screens());
		// Each toggle flips one screen: Options goes off and Bitbox comes on.
		Run("press UI ToggleScreen Options", "press UI ToggleScreen Bitbox");
		Assert.Equal("Bitbox", Screens());
	}

	[Fact]
	public void RareBoxPurchaseIsAskedAndFails()
	{
		Run("press MainMenu PurchaseRareBitBox");
		Assert.Contains("[store] purchase rarebitbox: failed", Output.ToString());
		Assert.Contains("purchasing product rarebitbox result: False", Output.ToString());
	}

	[Fact]
	public void MenuPresentation()
	{
		Assert.Equal("Standard", Program.Find("TitleLabel").GetComponent<Text>().font.name);
		Assert.Equal("AndroidShare", Program.Find("ShareIcon").GetComponent<Image>().sprite.name);
		// Output length before the presses, so only text written afterward is searched.
		int mark = Output.ToString().Length;
		Run("press PlayButton Click", "press LogoButton Trigger", "press UI EnableScreen Bitbox");
		Assert.Contains("[audio] play UI_Click", Output.ToString().Substring(mark));
		Assert.True(Program.Find("UI").GetComponent<Animator>().GetBool("Wobble"));
		Animator box = Program.Find("IdleBitbox").GetComponentInChildren<Animator>();
		Assert.False(Active("Scenery/iOSOnly"));
		Material sky = Program.Find("ScrollingSky").GetComponent<Renderer>().material;
		float x = sky.mainTextureOffset.x;
		// Waits up to 400 frames for the idle box to reach its rumble state, which also gives the
		// sky time to scroll.
		RunUntil(() => box.stateName == "Anim_Bitbox_Rumble", 400);
		Assert.True(sky.mainTextureOffset.x > x);
		ScrollingUVs scroll = Program.Find("ScrollingSky").GetComponent<ScrollingUVs>();
		// With clamping on and speed one, the offset stops within 120 frames, and ten more frames
		// must leave it unchanged.
		scroll.clampScroll = true;
		scroll.speed = Vector2.one;
		Run("frames 120");
		Vector2 stopped = sky.mainTextureOffset;
		Run("frames 10");
		Assert.Equal(stopped, sky.mainTextureOffset);
		Run("press UI Play UI_MainMenu_To_CharacterSelect", "drag CharacterSelectScrollView -250", "frames 30");
		// After the drag, the model container follows the content's x.
		Assert.Equal(Program.Find("Content").transform.position.x, Program.Find("ModelContainer").transform.position.x);
	}

	[Fact]
	public void RunPresentation()
	{
		Transform cam = GameObject.Find("Main Camera").transform, player = Program.Find("Player").transform;
		StartEndless();
		Run("frames 5");
		PuffPfx puff = Object.FindObjectsOfType<PuffPfx>().First();
		float x = cam.position.x;
		Run("frames 60");
		Assert.True(puff.gameObject.activeSelf);
		// The camera moves 3 to 8 units in 60 frames and holds at height 3.
		Assert.InRange(cam.position.x - x, 3f, 8f);
		Assert.Equal(3f, cam.position.y);
		Transform shadow = Program.Find("Shadow").transform;
		Assert.Equal(0.1f, shadow.position.y);
		Assert.InRange(shadow.position.x - player.position.x, -0.2f, 0.2f);
		RunUntil(() => !puff.gameObject.activeSelf);
		// The puff is deactivated but not destroyed, and it stays about 30 units behind the
		// player.
		Assert.True(puff != null, "a pooled puff is kept");
		Assert.InRange(player.position.x - puff.transform.position.x, 30f, 31f);
		// Once the camera rises above 3, the player's renderer is off.
		RunUntil(() => cam.position.y > 3f, 1500);
		Assert.False(player.GetComponent<Renderer>().enabled);
		RunUntil(() => ScreenShown("EOR"));
		Assert.Contains(Object.FindObjectsOfType<PuffPfx>(), p => p.transform.position.x > 30);
		Run("press Player RestartPressed", "frames 1");
		// After the restart, every puff lies between -2 and the player, so those past 30 were
		// moved back.
		Assert.All(Object.FindObjectsOfType<PuffPfx>(), p => Assert.InRange(p.transform.position.x, -2f, player.position.x));
	}
}
