using UnityEngine;

/// <summary>
/// 収録状態の文字色
/// </summary>
public static class UserColor
{
	// 収録済み
	public static readonly Color uGreen = new Color32 (60, 170, 80, 255);
	// 未収録
	public static readonly Color uRed = new Color32 (220, 60, 60, 255);
}
