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
		Assert.Equal("bad argument many for Int32", Do("tap UserStatusView.AddStamina many"));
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
