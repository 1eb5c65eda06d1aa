/*
 * Checks the host itself: starting a scene by name, the text that show and a malformed tap
 * argument print, the back button of each scene, and the intro leading to the title.
 */
using UnityEngine;
using Xunit;

public class HostTests : GameTest
{
	[Fact]
	public void TheTitleScreenShowsItsStartLabel()
	{
		Start("TitleScene");

		Assert.True(Live<TitleSceneManager>().StartLabel.activeSelf);
		Assert.False(Live<TitleSceneManager>().ReStartLabel.activeSelf);
		Assert.StartsWith("scene: TitleScene", Show());
		// A tap argument that does not parse as the target parameter's type returns the host's
		// message naming the value and the type.
		Assert.Equal("bad argument many for Int32", Do("tap UserStatusView.AddStamina many"));
	}

	[Fact]
	public void EachScenesWayBackLandsInTheSceneItNames()
	{
		SignUp();
		foreach (string way in new[] { "GalleryScene MainScene", "StorySelectScene MainScene", "MissionPreparationScene MainScene",
			"PhoneScene MainScene", "WallPaperScene GalleryScene", "BookletScene GalleryScene", "StoryWordsRecScene StorySelectScene",
			"MissionStageSelectScene MissionPreparationScene" })
		{
			// Each pair names the scene to open and the scene its back button should load. Scenes
			// that return to the main menu use the home button; the others use the scene-change
			// button.
			string[] w = way.Split(' ');
			Do("scene " + w[0], "wait 1", w[1] == "MainScene" ? "tap BtnHome.Tap" : "tap BtnSceneChange.SceneChange", "wait 1");
			Assert.Equal(w[1], Application.loadedLevelName);
		}
	}

	[Fact]
	public void TheIntroMovesOnToTheTitle()
	{
		Start(Scenes.First);
		Assert.NotNull(Live<IntoroAnimation>());

		Do("tap IntoroAnimation.NextScene", "wait 1");

		Assert.Equal("TitleScene", Application.loadedLevelName);
		Assert.Null(Live<IntoroAnimation>());
	}
}
