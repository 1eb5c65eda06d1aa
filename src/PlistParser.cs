/*
 * Turns plist XML into hashtables, array lists and strings, then into typed lists and dictionaries
 * for the screens. Bundled files go through Load, which parses each name once and caches the
 * result; downloaded text goes straight through Parse on every call. The conversion helpers drop
 * entries of the wrong type instead of failing, so missing data yields empty collections.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// plist（XML）を読んで各画面が使う形に変換する.
/// dictはHashtable、arrayはArrayList、それ以外の値（string, integer, real, true/false）は文字列になる.
/// 同梱のplistはResources/Plists/から一度だけ読む.
/// </summary>
public static class PlistParser {

	// 同梱plistのキャッシュ（ファイル名＝解析結果）
	private static Dictionary<string, object> cache = new Dictionary<string, object>();

	#region 同梱データ

	// ストーリー一覧（episode, title）
	public static List<Dictionary<string, string>> ParsStoryInfoData() {
		return ToDictList(Load("storyInfo"));
	}

	// エピソードの再生リスト（epIndexは1から）
	public static List<Hashtable> ParseEpisode(int epIndex) {
		List<Hashtable> list = new List<Hashtable>();
		// A missing file gives null, which ToList turns into an empty list, so the episode comes
		// back empty.
		foreach (object row in ToList(Load("episode_" + epIndex))) {
			if (row is Hashtable) {
				// Each row is a new table holding the cached row's top-level entries, so a caller
				// that adds or replaces entries leaves the cache untouched.
				list.Add(new Hashtable((Hashtable)row));
			}
		}
		return list;
	}

	// 収録リスト（シーン→セリフ。word, file, reverb）
	public static List<List<Dictionary<string, string>>> ParseRecList(int epIndex) {
		List<List<Dictionary<string, string>>> list = new List<List<Dictionary<string, string>>>();
		foreach (object scene in ToList(Load("recList_" + epIndex))) {
			list.Add(ToDictList(scene));
		}
		return list;
	}

	// 電話の再生リスト（キャラタグ→caption, beginning, num）
	public static Dictionary<string, List<Hashtable>> ParsTelPlayList() {
		Dictionary<string, List<Hashtable>> dic = new Dictionary<string, List<Hashtable>>();
		Hashtable root = Load("telPlayList") as Hashtable;
		if (root == null) {
			return dic;
		}
		foreach (DictionaryEntry chara in root) {
			List<Hashtable> calls = new List<Hashtable>();
			foreach (object call in ToList(chara.Value)) {
				// Entries that are not tables are skipped, and each call is copied the same way as
				// in ParseEpisode.
				if (call is Hashtable) {
					calls.Add(new Hashtable((Hashtable)call));
				}
			}
			dic[(string)chara.Key] = calls;
		}
		return dic;
	}

	// チュートリアルの文章（キー→ページ）
	public static Dictionary<string, List<string>> ParseTutorialText() {
		return ToListDict(Load("tutorial"));
	}

	// ランクごとの累積経験値
	public static List<int> ParseExpTable() {
		List<int> table = new List<int>();
		foreach (string exp in ToStringList(Load("expTable"))) {
			// Every entry must be integer text, because int.Parse throws on anything else; entries
			// that are not strings were already dropped by ToStringList.
			table.Add(int.Parse(exp));
		}
		return table;
	}

	// コンテンツ解放のお知らせ文（UL_～→文）
	public static Dictionary<string, string> ParseUnlockedContents() {
		return ToDict(Load("unlockedContents"));
	}

	// 報酬（"wallpaper", "headphone"）の reward, desc, point
	public static List<Dictionary<string, string>> ParseRewards(string kind) {
		// A missing kind yields null from Get and therefore an empty list.
		return ToDictList(Get(Load("rewards"), kind));
	}

	// 用語集（キャラタグなど→detail）
	public static Dictionary<string, string> ParseGlossary(string key) {
		return ToDict(Get(Load("glossary"), key));
	}

	#endregion

	#region ダウンロードしたデータ

	// キャラのセリフ（shop, talk, goods, jewel, gamefeat）
	public static Dictionary<string, List<string>> ParseCharacterTalk(string plistText, string charaTag) {
		return ToListDict(Get(Parse(plistText), charaTag));
	}

	// グッズ（name, price, image, description, url）
	public static List<Dictionary<string, string>> ParseGoodsData(string plistText) {
		return ToDictList(Parse(plistText));
	}

	// お知らせ（"text", "banner"）
	public static List<Dictionary<string, string>> ParseNotice(string plistText, string kind) {
		return ToDictList(Get(Parse(plistText), kind));
	}

	// せんにゅうでいずのタイトル（vol.001から順に）
	public static List<string> ParsSennyuDays(string plistText) {
		return ToStringList(Parse(plistText));
	}

	#endregion

	#region plistの読み込み

	// Resources/Plists/<name> を読む（一度だけ）
	private static object Load(string name) {
		object root;
		// A missing asset is logged and null is cached as well, so the error is logged once and
		// later calls return null without searching again.
		if (!cache.TryGetValue(name, out root)) {
			TextAsset asset = Resources.Load("Plists/" + name) as TextAsset;
			if (asset == null) {
				Debug.LogError("plistがありません " + name);
			} else {
				root = Parse(asset.text);
			}
			cache[name] = root;
		}
		return root;
	}

	// plistの文字列を解析する。空ならnull
	private static object Parse(string plistText) {
		// Empty or null text yields null, which the converters treat as no data; invalid XML
		// throws from LoadXml.
		if (string.IsNullOrEmpty(plistText)) {
			return null;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(plistText);
		XmlElement root = doc.DocumentElement;
		// The outer plist element is unwrapped to its first child element, which holds the actual
		// value; any other root element is read as the value itself.
		if (root.Name == "plist") {
			root = FirstElement(root);
		}
		return root != null ? ReadValue(root) : null;
	}

	private static object ReadValue(XmlElement element) {
		switch (element.Name) {
		case "dict":
			Hashtable dict = new Hashtable();
			string key = null;
			// Children pair up as a key element followed by one value element:
			// <key>a</key><string>x</string> gives a → "x". A value with no preceding key is
			// skipped, and a repeated key overwrites the earlier value.
			foreach (XmlNode node in element.ChildNodes) {
				XmlElement child = node as XmlElement;
				if (child == null) {
					continue;
				}
				if (child.Name == "key") {
					key = child.InnerText;
				} else if (key != null) {
					dict[key] = ReadValue(child);
					// Resetting the key makes each key claim only one value.
					key = null;
				}
			}
			return dict;
		case "array":
			ArrayList array = new ArrayList();
			foreach (XmlNode node in element.ChildNodes) {
				if (node is XmlElement) {
					array.Add(ReadValue((XmlElement)node));
				}
			}
			return array;
		// Booleans become the strings "true" and "false", in keeping with every other scalar being
		// kept as text.
		case "true":
			return "true";
		case "false":
			return "false";
		default:
			// string, integer, real, date
			return element.InnerText;
		}
	}

	private static XmlElement FirstElement(XmlElement parent) {
		foreach (XmlNode node in parent.ChildNodes) {
			if (node is XmlElement) {
				return (XmlElement)node;
			}
		}
		return null;
	}

	#endregion

	#region 型の変換

	private static object Get(object dict, string key) {
		Hashtable hash = dict as Hashtable;
		// Hashtable's indexer returns null for an absent key, so a missing key, a null key and a
		// value that is not a dict all give null.
		return (hash != null && key != null) ? hash[key] : null;
	}

	private static ArrayList ToList(object value) {
		return value as ArrayList ?? new ArrayList();
	}

	private static List<string> ToStringList(object value) {
		List<string> list = new List<string>();
		foreach (object item in ToList(value)) {
			if (item is string) {
				list.Add((string)item);
			}
		}
		return list;
	}

	private static Dictionary<string, string> ToDict(object value) {
		Dictionary<string, string> dict = new Dictionary<string, string>();
		Hashtable hash = value as Hashtable;
		if (hash != null) {
			foreach (DictionaryEntry entry in hash) {
				// Nested dicts and arrays are dropped, so only scalar values remain; keys are cast
				// to string.
				if (entry.Value is string) {
					dict[(string)entry.Key] = (string)entry.Value;
				}
			}
		}
		return dict;
	}

	private static List<Dictionary<string, string>> ToDictList(object value) {
		List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
		foreach (object item in ToList(value)) {
			list.Add(ToDict(item));
		}
		return list;
	}

	private static Dictionary<string, List<string>> ToListDict(object value) {
		Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
		Hashtable hash = value as Hashtable;
		if (hash != null) {
			foreach (DictionaryEntry entry in hash) {
				// A key that is not a string makes the cast throw; each value is filtered down to
				// its string items.
				dict[(string)entry.Key] = ToStringList(entry.Value);
			}
		}
		return dict;
	}

	#endregion
}
