/*
 * Holds build-wide constants: the debug switch, server base URLs with their trailing-slash rules,
 * the rank each episode needs, and enums used as array indexes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ゲーム全体の定数
/// </summary>
public static class Prefix
{
	// trueでデバッグ用のボタンとテスト用APIを使う
	public const bool isDebug = false;

	// アセットバンドルのDL先（末尾のスラッシュなし）
	public static readonly string SERVER_URL = "http://app.example/~app/sennyustory/assetbundle";
	// 潜入日誌（末尾のスラッシュあり）
	public static readonly string DAYS_URL = "http://app.example/~app/sennyustory/sennyudays/";
	// お知らせ（末尾のスラッシュあり）
	public static readonly string MEDEVE_SV_URL = "http://medeve.example/";
	// グッズ（末尾のスラッシュあり）
	public static readonly string ZENRELIN_SV_URL = "http://zenrelin.example/";

	// エピソードi+1が解放されるランク
	public static readonly int[] UNLOCKED_RANK_ARR = { 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 };

	// 難易度（配列の添字に使う）
	public enum Difficulty
	{
		/// <summary>
		/// Values run from 0 to 2, so they index arrays directly.
		/// </summary>
		kDifficultyEasy,
		kDifficultyNormal,
		kDifficultyHard
	}

	// キャラクター（1から。値-1が配列の添字）
	public enum Chara
	{
		/// <summary>
		/// NONE is 0, so SAKICHI (1) maps to index 0 and NARU (6) to index 5.
		/// </summary>
		NONE,
		SAKICHI,
		PINA,
		KYOU,
		TAKE,
		PRES,
		NARU
	}

	// ステージ（キャラクターの番号と同じ）
	public enum Stage
	{
		/// <summary>
		/// Starting at 1 lines each stage up with the character of the same number; WC_PART is 4,
		/// like TAKE.
		/// </summary>
		SAMADORA_PART = 1,
		HASSHA_PART,
		BOARD_PART,
		WC_PART,
		GARDEN_PART,
		MARKET_PART
	}
}
