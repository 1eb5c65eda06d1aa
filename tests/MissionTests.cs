/*
 * Plays the mission flow through host commands: the lecture and its tutorial, partner and
 * headphone choice, stamina and jewel costs, stage select, rounds of butterfly touching, pause,
 * revival and the result screen. Setup helpers write save values directly (Set, Unlock) or set the
 * statics that the play and result scenes read when they load (Round, Result). Play then drives a
 * round tick by tick, touching butterflies of the given colours and ending each fever, smog or
 * slow effect by tapping its completion handler. Its counts of touches and effects accumulate in
 * the shared effects dictionary across a test. Random.seed is fixed before a round, so every run
 * sees the same butterflies.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
	/// <summary>
	/// Alert answers and method-name prefixes to which a host tap appends a member name.
	/// </summary>
	const string Yes = "tap AlertViewControler.OnTrueTap", No = "tap AlertViewControler.OnCloseTap";
	const string Mps = "tap MissionPreparationSceneManager.", Stage = "tap MissionStageSelectSceneManager.";

	[Fact]
	public void TheLectureIsOfferedOnceAndItsTutorialLeadsBackToPreparation()
	{
		SignUp();
		UnityEngine.Random.seed = 1;
		// A fresh save offers the lecture on entering preparation; Yes starts the tutorial round
		// and stores Take as the partner.
		Do("scene MissionPreparationScene", "wait 1");
		Assert.Contains("レクチャーを受けますか？", Show());
		Do(Yes, "wait 2");
		MissionPlaySceneManager m = Live<MissionPlaySceneManager>();
		Func<bool> told = () => m.tutorialLayer.gameObject.activeSelf;
		Assert.Equal("take", SaveDataManager.LoadStringValueWithKey("PPo9f77sDos"));

		Pages(m, "mission1", 4);
		Play(m, told, "WHITE");
		Pages(m, "mission2", 2);
		Play(m, told, "WHITE");
		Pages(m, "mission3", 4);
		// In the third step, touching purple starts the smog. The tutorial only returns after the
		// smog is ended by hand.
		Play(m, () => m.isSmog, "PURPLE");
		Assert.False(told());
		Do("wait 1", "tap SmogEffect.EffectComp");
		Pages(m, "mission4", 7);
		Play(m, told, "WHITE", "GREEN");
		Assert.True(m.MissionEndPanel.activeSelf);
		Pages(m, "mission5", 2);
		Do("wait 2");

		Assert.Equal("MissionPreparationScene", Application.loadedLevelName);
		Assert.DoesNotContain("レクチャー", Show());
		// Still 11, the value it has after sign-up, so the lecture took no stamina.
		Assert.Equal(11, Int("Gue7dBemkr"));
	}

	[Fact]
	public void ATutorialStepMissedByTheClockIsExplainedAndPlayedAgainEachTime()
	{
		SignUp();
		MissionPlaySceneManager.isStartTutorial = true;
		Do("scene MissionPlayScene", "wait 1");
		MissionPlaySceneManager m = Live<MissionPlaySceneManager>();
		Pages(m, "mission1", 4);
		// Touching nothing for 62 s lets the 60 s clock run out, which shows the miss page; a
		// second miss shows it again.
		Do("wait 62");

		Pages(m, "mission1_miss", 1);
		Do("wait 62");
		Pages(m, "mission1_miss", 1);
		// After the second miss page the clock is back at 60.
		Assert.Equal("60", m.limitTime.text);
		Play(m, () => m.tutorialLayer.gameObject.activeSelf, "WHITE");
		// Zero pages only checks that the next step's first page is shown.
		Pages(m, "mission2", 0);
	}

	[Fact]
	public void APartnerShowsItsBestAndGlossaryAndTakesADifficultyAndAnUnlockedHeadphone()
	{
		SignUp();
		Set("dRt7F7Wff334", 2500);
		Set("j93us8gfdaG4", "A");
		Set("9sdpyu93oes4", 9100);
		Set("Lkg9GU83GH1", 3);
		// Index 2 of this list unlocks the third headphone, which is picked further on.
		Unlock("kGI9dhha", 2);
		Prep("BoxSakichi");
		Assert.Contains("alert: パートナー『サキチ』\\n\\n解放条件\\nストーリー第三話を聴く [確認]", Show());
		Prep("BoxTake");
		MpsMissionConfigLayer config = Live<MpsMissionConfigLayer>();
		Assert.Equal("タケ", config.CharaNameLabel.text);
		// Bests show zero-padded to seven digits: 2500 becomes 0002500.
		Assert.Equal("0002500 A", config.PointLabel.text + " " + config.RankLabel.text);
		Assert.Equal("タケの説明", config.CharaDescLabel.text);
		Assert.Equal("take", SaveDataManager.LoadStringValueWithKey("PPo9f77sDos"));

		Do(Mps + "SelectDifficulty", "tap MpsMissionConfigLayer.SetDifficultyHard");
		Assert.Equal("ハード 0009100", config.DifLabel.text + " " + config.PointLabel.text);

		Do(Mps + "EquipList", "wait 1", "tap MpsEquipListLayer.SetEquip2");
		// 3 clears recorded against the 50 needed leaves 47.
		Assert.Contains("alert: ヘッドホン2\\n\\n解除条件\\nあと47回ステージ1をノーマル以上でクリア", Show());
		Do(Yes, "tap MpsEquipListLayer.SetEquip3");
		Assert.True(Live<MpsEquipListLayer>().EquipDecisionBtn.GetComponent<UIButton>().isEnabled);
		Do("tap MpsEquipListLayer.Equipping");
		Assert.Equal("アニップ", Live<MissionPreparationSceneManager>().EquipLabel.text);

		Do(Mps + "PushMissionBtn", Yes, "wait 14");
		// The start waits 14 s for the transition, and the play scene reads the chosen difficulty,
		// headphone and partner from these statics.
		Assert.Equal("MissionPlayScene kDifficultyHard 3 TAKE", Application.loadedLevelName + " " + MissionPlaySceneManager.Difficulty + " "
			+ MissionPlaySceneManager.EquipSelected + " " + MissionPlaySceneManager.CharaSelected);
	}

	[Fact]
	public void StartingSpendsStaminaOnlyWhenConfirmedAndTooLittleOffersARefillForAJewel()
	{
		SignUp();
		Set("userJewel", 1);
		Prep("BoxTake", "SetDifficultyNormal");

		Do(Mps + "PushMissionBtn");
		Assert.Contains("スタミナ消費量:7\\n難易度:ノーマル(スコア×1.0)", Show());
		// Declining costs nothing. Confirming takes the 7 shown: 11 - 7 = 4.
		Do(No, Mps + "PushMissionBtn", Yes);
		Assert.Equal(4, Int("Gue7dBemkr"));

		Do("wait 14", "scene MissionPreparationScene", "wait 1");
		Prep("BoxTake", "SetDifficultyNormal");
		Do(Mps + "PushMissionBtn");
		// With 4 left, the second start falls short of 7. Yes spends the only jewel on a full
		// refill: 0 jewels and 11 stamina.
		Assert.Contains("スタミナが足りません", Show());
		Do(Yes);
		Assert.Contains("スタミナが全回復しました", Show());
		Assert.Equal("0 11", Live<UserStatusView>().jewel + " " + Live<UserStatusView>().stamina);
	}

	[Fact]
	public void StageSelectStartsTheChosenStageAndWithoutStaminaOrJewelsOffersTheShop()
	{
		SignUp();
		Set("9sdpyu93oes4", 5000);
		Set("IUgvhY7Dgqe4", "C");
		Prep("BoxTake");
		Do(Mps + "PushStageSelectBtn", "wait 2");
		MissionStageSelectSceneManager s = Live<MissionStageSelectSceneManager>();
		Assert.Equal("0005000 C", s.NodeHard.HsNumLabel.GetComponent<UILabel>().text + " " + s.NodeHard.ScoreRankLabel.GetComponent<UILabel>().text);

		Do(Stage + "SelectedStageWithTapSpriteHard", Stage + "sendMissionStartBtn");
		// The hard stage costs 10, so confirming leaves 11 - 10 = 1.
		Assert.Contains("商店街\\nスタミナ消費量:10", Show());
		Do(Yes, "wait 13");
		Assert.Equal("MissionPlayScene", Application.loadedLevelName);
		Assert.Equal(1, Int("Gue7dBemkr"));

		Do("scene MissionStageSelectScene", "wait 1", Stage + "SelectedStageWithTapSpriteHard",
			Stage + "sendMissionStartBtn", No);
		Assert.DoesNotContain("alert:", Show());
		Do(Stage + "sendMissionStartBtn", Yes);
		Assert.Contains("スタミナが足りません", Show());
		Do(Yes);
		// Stamina 1 is short of 10 and there is no jewel, so the refill leads to the shop offer,
		// which loads the shop.
		Assert.Contains("ジュエルが足りません\\n復屋でジュエルを購入しますか？", Show());
		Do(Yes, "wait 2");
		Assert.Equal("ShopScene", Application.loadedLevelName);
	}

	[Fact]
	public void ARoundScoresTapsFillsTheGaugeRunsItsEffectsAndEndsWhenTimeRunsOut()
	{
		MissionPlaySceneManager m = Round(Prefix.Difficulty.kDifficultyNormal, 3, 1);
		Play(m, () => m.scoreLabel.text != "", "WHITE");
		int first = int.Parse(m.scoreLabel.text);
		Do("wait 0.5");
		// Half a second after the first score, the floating point label shows the points of that
		// touch.
		Assert.Equal("+" + first, GameObject.FindGameObjectWithTag("MissionPointLabel").GetComponent<UILabel>().text);
		// The combo label starts with an eight-character colour tag, which Substring(8) strips
		// further on.
		Assert.Equal("[ffffff]1", m.ComboLabel.text);
		Assert.True(m.skillProgress.fillAmount > 0);
		// No colours: nothing is touched, so the butterflies get away until the lives fall to 3.
		Play(m, () => m.extension <= 3);

		int chances = 0, combo = 0;
		// Touching every colour until 10 s remain, counting each tick on which a fever starts and
		// keeping the highest combo shown.
		Play(m, () =>
		{
			chances += m.ChanceEffect.GetBool("Start") ? 1 : 0;
			if (m.ComboLabel.text != "") combo = Math.Max(combo, int.Parse(m.ComboLabel.text.Substring(8)));
			return int.Parse(m.limitTime.text) <= 10;
		}, "WHITE", "RAINBOW", "GREEN", "YELLOW", "RED", "PURPLE");
		int lives = m.extension;
		// Then one more life is lost without touching, and the round is played out to the result
		// scene.
		Play(m, () => m.extension < lives);
		Play(m, () => Application.loadedLevelName != "MissionPlayScene", "WHITE", "RAINBOW");

		Assert.True(chances > 0 && effects["smog"] > 0 && effects["slow"] > 0 && effects["RED"] > 0 && effects["GREEN"] > 0);
		Assert.True(MissionResultSceneManager.score > first && !MissionResultSceneManager.gameOver);
		Assert.Equal(combo, MissionResultSceneManager.combo);
		// Engine.Exceptions collects errors raised by the game's scripts; none may occur during
		// the round.
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AHeadphoneKeepsWorkingAfterAMothAndTheKeyButterflyLeavesNoStillOneBehind()
	{
		MissionPlaySceneManager m = Round(Prefix.Difficulty.kDifficultyNormal, 5, 2);
		Play(m, () => m.isSmog, "WHITE", "PURPLE");
		Do("wait 1", "tap SmogEffect.EffectComp");
		Play(m, () => Up(b => b.ColorTag == "CCCS_RED") != null, "WHITE");

		// "0" is added before the text after the tag, so an empty remainder parses as 0. For
		// example a combo of 2 gives 5 + 2 = 7 points a butterfly.
		int before = int.Parse(m.scoreLabel.text), each = 5 + int.Parse("0" + m.ComboLabel.text.Substring(8));
		int n = GameObject.FindGameObjectsWithTag("Butterfly").Length;
		Touch("RED");
		// A red touch scores 1.5 × n × each: with 4 butterflies and each = 7, that is 1.5 × 4 × 7
		// = 42.
		Assert.Equal(before + (int)(1.5f * n * each), int.Parse(m.scoreLabel.text));

		// The save is kept, so no second sign-up is needed; nothing is touched until a key
		// butterfly flies, and then none of the butterflies is left standing still.
		m = Round(Prefix.Difficulty.kDifficultyEasy, 5, 1, false);
		Play(m, () => Up(b => b.IsKey) != null);
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Butterfly"))
			Assert.NotEqual(Vector2.zero, go.GetComponent<BtfSprite>().Velocity);

		// Headphone 4 breaks a two- or three-layer shield at one touch, and none of its barriers is left shown.
		m = Round(Prefix.Difficulty.kDifficultyHard, 1, 4, false);
		BtfSprite shielded = null;
		// The predicate also stores the match, so the shielded butterfly is in hand once Play
		// returns.
		Play(m, () => (shielded = Up(b => b.ColorTag == "CCCS_WHITE" && (b.Barrier2.activeSelf || b.Barrier3.activeSelf))) != null, "WHITE");
		Touch(shielded);
		Assert.False(shielded.Barrier1.activeSelf || shielded.Barrier2.activeSelf || shielded.Barrier3.activeSelf);
	}

	[Fact]
	public void PauseStopsTheRoundShowsTheGuideAndQuittingReturnsToPreparation()
	{
		MissionPlaySceneManager m = Round(Prefix.Difficulty.kDifficultyHard, 1, 1);
		Do("tap PauseGame.Pause");
		string time = m.limitTime.text;
		// Three seconds of waiting while paused leave the clock unchanged; the guide's centre
		// button then lights its second marker at full alpha.
		Do("wait 3", "tap PauseGame.ShowOperatingPanel", "tap OperatingPanel.CenterTT2", "wait 1");
		Assert.Equal(time, m.limitTime.text);
		Assert.Equal("ミッション再開", Live<PauseGame>().ResumeLabel.text);
		Assert.Equal(26, Live<PauseGame>().OperatingPanel.GetComponent<UIPanel>().depth);
		Assert.Equal(1f, Live<OperatingPanel>().Light2.GetComponent<UI2DSprite>().alpha);

		Do("tap PauseGame.Pause", "wait 2");
		// Pausing again resumes the round, and two seconds move the clock.
		Assert.NotEqual(time, m.limitTime.text);
		Do("tap PauseGame.Pause", "tap PauseGame.InterruptionMission");
		Assert.Contains("本当にミッションを終了しますか？", Show());
		Do(Yes, "wait 2");
		Assert.Equal("MissionPreparationScene", Application.loadedLevelName);
		// After quitting from the pause, time runs at normal speed in the next scene.
		Assert.Equal(1f, Time.timeScale);

		// A pause during the opening leaves the clock to the opening, which starts it once.
		Do("scene MissionPlayScene", "wait 1", "tap PauseGame.Pause", "wait 1", "tap PauseGame.Pause", "wait 5");
		Assert.InRange(int.Parse(Live<MissionPlaySceneManager>().limitTime.text), 57, 58);

		// So does a pause in the fever: its clock starts again when the fever ends.
		m = Live<MissionPlaySceneManager>();
		Play(m, () => m.ChanceEffect.GetBool("Start") && m.ScreenMask.activeSelf, "WHITE");
		// The trigger is cleared so the next Play call does not take this fever as new.
		m.ChanceEffect.ResetTrigger("Start");
		Do("wait 1", "tap ChanceEffect.CompEffect");
		time = m.limitTime.text;
		Do("tap PauseGame.Pause", "tap PauseGame.Pause", "wait 2");
		Assert.Equal(time, m.limitTime.text);
	}

	[Fact]
	public void AJewelRevivesTheRoundAndWithoutOneTheUnpaidStoreLeavesTheGameOver()
	{
		SignUp();
		Set("userJewel", 1);
		// The save from SignUp is kept; with one jewel, touching nothing until the lives run out
		// raises the revive offer.
		MissionPlaySceneManager m = Round(Prefix.Difficulty.kDifficultyNormal, 1, 1, false);
		Play(m, () => m.alert.gameObject.activeSelf);
		Assert.Contains("alert: ジュエル×1個で復帰できます [ジュエル×1個で復帰] [いいえ]", Show());
		string score = m.scoreLabel.text, time = m.limitTime.text;
		Do(Yes, "wait 1");
		Assert.Equal(0, Int("userJewel"));
		// The jewel is spent and the round goes on with 5 lives, its score kept and its clock
		// running.
		Assert.Equal(5, m.extension);
		Assert.Equal(score, m.scoreLabel.text);
		Assert.NotEqual(time, m.limitTime.text);

		Play(m, () => m.alert.gameObject.activeSelf);
		Do(Yes);
		Assert.Contains("ジュエルが足りません\\nジュエル×1個を購入しますか？", Show());
		Do(Yes);
		// The store buys nothing, so after the confirmation the round ends as a failure with rank
		// D and no gold.
		Assert.Contains("alert: ジュエルの購入ができませんでした [確認]", Show());
		Do(Yes, "wait 6");
		Assert.Contains("ClearTextLabel: ミッション失敗", Show());
		Assert.Equal("D", Live<MissionResultSceneManager>().RankTextLabel.text);
		Assert.Equal(0, Int("userGold"));
	}

	[Fact]
	public void TheResultCountsUpPaysOutSavesTheBestAndLeavesThroughTheUnlockNotice()
	{
		SignUp();
		Result(8500, 60, false);
		Do("tap MissionResultSceneManager.TapResultBG", "wait 1");
		// A tap during the count-up leaves the menu panel below depth 10; only a tap after the
		// count brings it up.
		Assert.NotEqual(10, Live<MissionResultSceneManager>().MenuPanel.depth);
		Do("wait 4");
		string shown = Show();
		// 8500 with 60 combo on Normal rates S and pays 42 gold and 95 EXP. The best score, its
		// rank and two unlock flags are saved.
		foreach (string s in new[] { "ClearTextLabel: ミッション終了", "RankTextLabel: S", "ScoreNumLabel: 0008500", "ComboNumLabel: 0000060",
			"GoldNumLabel: 0000042", "ExpNumLabel: 0000095", "goldLabel: 42" })
			Assert.Contains(s, shown);
		Assert.True(Live<MissionResultSceneManager>().HighScoreLabel.gameObject.activeSelf);
		Assert.Equal(8500, Int("oogjge8osd94"));
		Assert.Equal("S", SaveDataManager.LoadStringValueWithKey("mvidUE8vd6G4"));
		Assert.Equal(95, Int("userExp"));
		Assert.Equal(42, Convert.ToInt32(ARMUserManager.kiiUserData["userGold"]));
		Assert.True(Flags("kGI9dhha")[7] && Flags("JFJFJu73")[17]);

		Do("tap MissionResultSceneManager.TapResultBG");
		Assert.Equal(10, Live<MissionResultSceneManager>().MenuPanel.depth);
		Do("tap MissionResultSceneManager.TapPartnerLabel", "wait 2");
		Assert.Equal("ContentsUnlockedScene", Application.loadedLevelName);

		// A lower score keeps the best at 8500, and the top label leads to the main scene.
		Result(1000, 3, false);
		Do("wait 5", "tap MissionResultSceneManager.TapTopLabel", "wait 2");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.Equal(8500, Int("oogjge8osd94"));
	}

	[Fact]
	public void ClearsUnlockAtTheirCountsAndAFailureSavesNothing()
	{
		SignUp();
		Set("GEYEwa8G1e", 9);
		// The clear count is seeded one short: this result raises it from 29 to 30, and two flags
		// of the first list are set.
		Set("Lkg9GU83GH4", 29);
		Result(5000, 10, false);
		Assert.True(Flags("JFJFJu73")[1] && Flags("JFJFJu73")[5]);

		// 49 becomes 50 and index 4 of the second list opens. Index 7, which the S result above
		// set, stays false after a 5000 score.
		Set("Lkg9GU83GH4", 49);
		Result(5000, 10, false);
		Assert.True(Flags("kGI9dhha")[4]);
		Assert.False(Flags("kGI9dhha")[7]);

		// A game over rates D and leaves the best at 5000 and the clear count at 50.
		Result(9000, 10, true);
		Do("wait 5");
		Assert.Equal("D", Live<MissionResultSceneManager>().RankTextLabel.text);
		Assert.Equal(5000, Int("oogjge8osd94"));
		Assert.Equal(50, Int("Lkg9GU83GH4"));
	}

	/// <summary>
	/// Touches per colour and the number of smog and slow effects ended by Play. The two effect
	/// keys start at 0, and colour keys are added when first touched.
	/// </summary>
	readonly Dictionary<string, int> effects = new Dictionary<string, int> { { "smog", 0 }, { "slow", 0 } };

	static void Set(string key, object value)
	{
		// Branches on the boxed type: any value other than an int is cast to string, which throws
		// for other types.
		if (value is int) SaveDataManager.SaveIntValueWithKey(key, (int)value); else SaveDataManager.SaveStringValueWithKey(key, (string)value);
	}
	static int Int(string key) { return SaveDataManager.LoadIntValueWithKey(key); }
	static List<bool> Flags(string key) { return SaveDataManager.LoadListValueWithKey<bool>(key); }

	static void Unlock(string key, int index)
	{
		// Read, change, write back; the index must already exist in the saved list.
		List<bool> list = Flags(key);
		list[index] = true;
		SaveDataManager.SaveListValueWithKey(key, list);
	}

	/// <summary>The preparation scene with the lecture declined, a partner picked and maybe a difficulty.</summary>
	void Prep(string box, string difficulty = null)
	{
		// Resets the private static difficulty to Easy through reflection, so each call starts
		// from Easy whatever an earlier one picked.
		typeof(MissionPreparationSceneManager).GetField("difficulty", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Prefix.Difficulty.kDifficultyEasy);
		if (Application.loadedLevelName != "MissionPreparationScene") Do("scene MissionPreparationScene", "wait 1");
		// No declines the lecture alert that preparation raises on entry, and the partner's box is
		// then tapped.
		Do(No, Mps + "CharacterSelect " + box, "wait 1");
		if (difficulty != null) Do(Mps + "SelectDifficulty", "tap MpsMissionConfigLayer." + difficulty);
	}

	/// <summary>A round with Take as the departure leaves it, past its opening.</summary>
	MissionPlaySceneManager Round(Prefix.Difficulty difficulty, int seed, int equip, bool signUp = true)
	{
		// Only runs SignUp for the first round of a test; later rounds pass false and keep the
		// save.
		if (signUp) SignUp();
		Set("PPo9f77sDos", "take");
		UnityEngine.Random.seed = seed;
		MissionPlaySceneManager.Difficulty = difficulty;
		MissionPlaySceneManager.EquipSelected = equip;
		MissionPlaySceneManager.CharaSelected = Prefix.Chara.TAKE;
		MissionPlaySceneManager.isStartTutorial = false;
		// Four seconds carry the round past its opening, so the clock and the butterflies are
		// running when it returns.
		Do("scene MissionPlayScene", "wait 4");
		return Live<MissionPlaySceneManager>();
	}

	/// <summary>The result of a Normal round with Take, as the play scene hands it over.</summary>
	void Result(int score, int combo, bool gameOver)
	{
		Set("PPo9f77sDos", "take");
		MissionResultSceneManager.score = score;
		MissionResultSceneManager.combo = combo;
		MissionResultSceneManager.gameOver = gameOver;
		// Both values are stored as ints, as the play scene hands them over.
		MissionResultSceneManager.difficulty = (int)Prefix.Difficulty.kDifficultyNormal;
		MissionResultSceneManager.order = (int)Prefix.Chara.TAKE;
		Do("scene MissionResultScene", "wait 1");
	}

	/// <summary>Reads the tutorial's pages to the end, the first being the step's.</summary>
	void Pages(MissionPlaySceneManager m, string key, int pages)
	{
		Do("wait 1");
		Assert.True(m.tutorialLayer.gameObject.activeSelf);
		Assert.Equal(key + " 説明1", m.tutorialLayer.tBoxLabel.text);
		// The first tap follows the one-second wait above, and each later page waits a second
		// first. Four pages run tap, then wait and tap three times.
		for (int i = 0; i < pages; i++) Do(i == 0 ? "" : "wait 1", "tap TutorialLayer.TboxTap");
	}

	/// <summary>Plays until the condition holds: every quarter second touches the flying butterflies of those colours,
	/// and ends each effect that starts through its animation's event a moment later.</summary>
	void Play(MissionPlaySceneManager m, Func<bool> until, params string[] colours)
	{
		// At most 600 ticks of at least 0.25 s each. If the condition never holds, Play just
		// returns and the caller's assertions fail.
		for (int i = 0; i < 600 && !until(); i++)
		{
			foreach (string colour in colours)
				for (int k = 0; k < 8 && !until() && Touch(colour); k++) effects[colour] = effects.GetValueOrDefault(colour) + 1;
			if (until()) return;
			// A fever shows as the Start flag with the screen mask. The trigger is cleared so it
			// counts once, and the tap then stands in for the animation's end event.
			if (m.ChanceEffect.GetBool("Start") && m.ScreenMask.activeSelf)
			{
				m.ChanceEffect.ResetTrigger("Start");
				Do("wait 1", "tap ChanceEffect.CompEffect");
			}
			// Smog is left running once the condition holds, so a caller can wait for the smog
			// itself.
			if (m.isSmog && !until()) { effects["smog"]++; Do("wait 1", "tap SmogEffect.EffectComp"); }
			// A decelerate value below 1 marks a running slow effect, which is ended after 2 s.
			if (m.decelerate < 1) { effects["slow"]++; Do("wait 2", "tap DecelerateEffect.EffectComp"); }
			Do("wait 0.25");
		}
	}

	/// <summary>The first butterfly that has started to fly and can be touched.</summary>
	static BtfSprite Up(Func<BtfSprite, bool> match)
	{
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Butterfly"))
		{
			BtfSprite b = go.GetComponent<BtfSprite>();
			// Above y = 0 and not stopped counts as flying; the first match in tag order is
			// returned, or null if there is none.
			if (b != null && match(b) && b.transform.position.y > 0 && !b.IsStop) return b;
		}
		return null;
	}

	/// <summary>Touches the first flying one of that colour.</summary>
	bool Touch(string colour)
	{
		BtfSprite up = Up(b => b.ColorTag == "CCCS_" + colour);
		if (up == null) return false;
		Touch(up);
		return true;
	}

	/// <summary>Touches it with the host's `mouse BtfSprite n`, n counted as the host counts.</summary>
	void Touch(BtfSprite up)
	{
		List<BtfSprite> live = new List<BtfSprite>();
		foreach (GameObject go in Engine.Objects()) live.AddRange(go.GetComponents<BtfSprite>());
		// Active objects are put before inactive ones, and the index passed to the host is counted
		// from 1.
		live.Sort((a, b) => b.gameObject.activeInHierarchy.CompareTo(a.gameObject.activeInHierarchy));
		Do("mouse BtfSprite " + (live.IndexOf(up) + 1));
	}
}
