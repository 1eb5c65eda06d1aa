/*
 * Checks SaveDataManager's round trips: lists and dictionaries come back as saved, a missing list
 * loads empty and a missing bool loads false, and values survive Engine.Reset. The last test
 * checks that ARMRankingManager.SepareteDate gives a Monday at 4:00 within the past seven days.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveDataTests : GameTest
{
	[Fact]
	public void ListsAndDictionariesComeBackAsSaved()
	{
		SaveDataManager.SaveListValueWithKey("list", new List<bool> { true, false, true });
		SaveDataManager.SaveDictionaryValueWithKey("dic", new Dictionary<int, bool> { { 0, true }, { 3, false } });

		Assert.Equal(new List<bool> { true, false, true }, SaveDataManager.LoadListValueWithKey<bool>("list"));
		Dictionary<int, bool> dic = SaveDataManager.LoadDictionaryValueWithKey<int, bool>("dic");
		Assert.True(dic[0]);
		Assert.False(dic[3]);
		Assert.Empty(SaveDataManager.LoadListValueWithKey<string>("missing"));
	}

	[Fact]
	public void AMissingBoolIsFalse()
	{
		SaveDataManager.SaveBoolValueWithKey("set", true);

		Assert.True(SaveDataManager.LoadBoolValueWithKey("set"));
		Assert.False(SaveDataManager.LoadBoolValueWithKey("never-set"));
	}

	[Fact]
	public void SavedValuesOutliveARestart()
	{
		SaveDataManager.SaveIntValueWithKey("userGold", 120);
		SaveDataManager.SaveStringValueWithKey("name", "テスト");
		SaveDataManager.SaveListValueWithKey("flags", new List<bool> { false, true });

		Engine.Reset();

		Assert.Equal(120, SaveDataManager.LoadIntValueWithKey("userGold"));
		Assert.Equal("テスト", SaveDataManager.LoadStringValueWithKey("name"));
		Assert.True(SaveDataManager.LoadListValueWithKey<bool>("flags")[1]);
	}

	[Fact]
	public void TheRankingWeekStartsOnMondayAtFour()
	{
		DateTime before = DateTime.Now;
		// SepareteDate returns yyyyMMddHHmmss text, and ParseExact throws if the text has any
		// other shape.
		DateTime start = DateTime.ParseExact(ARMRankingManager.SepareteDate(), "yyyyMMddHHmmss", null);

		Assert.Equal(DayOfWeek.Monday, start.DayOfWeek);
		Assert.Equal(4, start.Hour);
		// The week has begun, also on Monday before 4:00 (last Monday's week), and is at most 7 days old.
		Assert.InRange(start, before.AddDays(-7), DateTime.Now);
	}
}
