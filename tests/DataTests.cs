/*
 * Checks the rank shown on the main scene against the exp table: exp one below the table's first
 * entry gives rank 1, exactly that entry gives rank 2, and 10000000 gives rank 100.
 */
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
	[Fact]
	public void TheRankComesFromTheExpTableAndStopsAtOneHundredPastItsEnd()
	{
		SignUp();
		int first = PlistParser.ParseExpTable()[0];

		SaveDataManager.SaveIntValueWithKey("userExp", first - 1);
		Do("scene MainScene", "wait 0.1");
		Assert.Equal("ランク 1", Live<UserStatusView>().rankLabel.text);

		SaveDataManager.SaveIntValueWithKey("userExp", first);
		Do("scene MainScene", "wait 0.1");
		Assert.Equal("ランク 2", Live<UserStatusView>().rankLabel.text);

		SaveDataManager.SaveIntValueWithKey("userExp", 10000000);
		Do("scene MainScene", "wait 0.1");
		Assert.Equal("ランク 100", Live<UserStatusView>().rankLabel.text);
	}
}
