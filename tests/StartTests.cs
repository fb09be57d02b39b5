/*
 * Checks the freshly loaded scene: the main menu alone, sixteen characters with Billy selected,
 * the version and credits labels, a signed-in local user, and the store's product log line.
 */
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void StartShowsTheMainMenuWithTheDefaultCharacter()
	{
		Assert.True(ScreenShown("MainMenu"));
		Assert.False(ScreenShown("Game"));
		Assert.Equal(16, CharacterManager.characters.Count);
		Assert.Equal("Billy", GameObject.Find("_Game").GetComponent<CharacterManager>().SelectedChar.name);
		Assert.Equal("v1.1", Label("VersionLabel"));
		Assert.Contains("Creative Commons", Label("CreditsLabel"));
		Assert.True(Social.localUser.authenticated);
		Assert.Contains("[store] product data for 16 ids", Output.ToString());
	}
}
