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

	[Fact]
	public void AnUnknownCommandOrClassIsReportedAndTheHostGoesOn()
	{
		Start("TitleScene");

		Assert.Equal("no class Nothing", Do("tap Nothing.Tap"));
		Assert.Equal("unknown command: jump", Do("jump"));
		Assert.StartsWith("no method TitleSceneManager.Nothing", Do("tap TitleSceneManager.Nothing"));
		Assert.Equal("TitleScene", Application.loadedLevelName);
	}
}
