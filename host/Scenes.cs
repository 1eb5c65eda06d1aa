// The engine's part that Unity's scene files play: each scene is built from the classes that live in it, their public
// fields filled the way the scene file's references would fill them (a new object carrying the component, a blank
// sprite or clip, an array as long as the indices the code uses), and the objects it builds carry on request the
// components the code asks of them. The table below holds only what the code cannot tell.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public const string First = "IntroScene";

	// The classes that live in each scene, the first being its manager (BookletScene has only its way back).
	static readonly Dictionary<string, string[]> classes = new Dictionary<string, string[]>
	{
		{ "IntroScene", new[] { "IntoroAnimation" } },
		{ "TitleScene", new[] { "TitleSceneManager", "UserStatusView", "AlertViewControler", "Blinker", "LbTapStart" } },
		{ "MainScene", new[] { "MainSceneManager", "UserStatusView", "AlertViewControler", "Blinker", "InformationView", "MailView", "GlossaryLayerManager", "InputSerialCodeView", "OpenWebSite" } },
		{ "StorySelectScene", new[] { "StorySelectSceneManager", "UserStatusView", "AlertViewControler", "BtnHome" } },
		{ "StoryPlayScene", new[] { "StoryPlaySceneManager", "AlertViewControler" } },
		{ "StoryWordsRecScene", new[] { "StoryWordsRecSceneManager", "AfurekoPanel", "AfurekoListView", "AccountAuthView", "AlertViewControler", "UIRoot", "BtnSceneChange" } },
		{ "MissionPreparationScene", new[] { "MissionPreparationSceneManager", "UserStatusView", "AlertViewControler", "BtnHome" } },
		{ "MissionStageSelectScene", new[] { "MissionStageSelectSceneManager", "UserStatusView", "AlertViewControler", "BtnSceneChange" } },
		{ "MissionPlayScene", new[] { "MissionPlaySceneManager", "PauseGame", "JewelPay", "AlertViewControler", "UIRoot", "OperatingPanel", "ChanceEffect", "DecelerateEffect", "SmogEffect", "SmogFilter" } },
		{ "MissionResultScene", new[] { "MissionResultSceneManager", "UserStatusView", "AlertViewControler" } },
		{ "ShopScene", new[] { "ShopSceneManager", "UserStatusView", "AlertViewControler" } },
		{ "PhoneScene", new[] { "PhoneManager", "UserStatusView", "AlertViewControler" } },
		{ "GalleryScene", new[] { "GallerySceneManager", "BtnHome" } },
		{ "WallPaperScene", new[] { "WallPaperSceneManager", "BtnSceneChange" } },
		{ "SennyuDaysScene", new[] { "SennyuDaysManager", "AlertViewControler" } },
		{ "CreditScene", new[] { "CreditSceneManager", "BtnHome" } },
		{ "ContentsUnlockedScene", new[] { "ContentsUnlockedSceneManager" } },
		{ "BookletScene", new[] { "BtnSceneChange" } },
	};

	// Scripts that start before the others of their scene, as the project's script execution order has them.
	static readonly string[] runFirst = { "UserStatusView" };

	// Fields that hold a prefab (instantiated by the code, never live in the scene), with the tag it carries.
	static readonly Dictionary<string, string> prefabs = new Dictionary<string, string>
	{
		{ "MissionPlaySceneManager.BtfWhitePref", "Butterfly" }, { "MissionPlaySceneManager.BtfMothPref", "Butterfly" },
		{ "MissionPlaySceneManager.BtfRedPref", "Butterfly" }, { "MissionPlaySceneManager.BtfRainbowPref", "Butterfly" },
		{ "MissionPlaySceneManager.BtfGreenPref", "Butterfly" }, { "MissionPlaySceneManager.BtfGoldPref", "Butterfly" },
		{ "MissionPlaySceneManager.BtfKeyPref", "Butterfly" }, { "MissionPlaySceneManager.tandemObj", "Butterfly" },
		{ "MissionPlaySceneManager.PointLabel", "MissionPointLabel" },
		{ "InformationView.InfoTextPref", "InfoCellItem" }, { "InformationView.InfoBannerPef", "InfoCellItem" },
		{ "InformationView.InfoPanelSpacerPref", "Untagged" }, { "MailView.InfoMailPref", "InfoCellItem" },
		{ "MailView.InfoPanelSpacerPref", "Untagged" },
		{ "MissionRanking.RankingNode", "RankingNode" }, { "PhoneManager.playLabel", "PlayLabel" },
		{ "AfurekoListView.dl_scenarioCell", "SerifCell" }, { "StoryWordsRecSceneManager.UserCellPref", "Untagged" },
		{ "StorySelectSceneManager.epImgPref", "Untagged" }, { "StorySelectSceneManager.StorySelectSceneSpacer", "Untagged" },
		{ "ShopSceneManager.ShopItemPref", "Untagged" }, { "ShopSceneManager.GameFeatNodePref", "Untagged" },
		{ "WallPaperSceneManager.wallpaper", "Untagged" }, { "SennyuDaysManager.thum", "Untagged" },
		{ "PhoneList.icon", "Untagged" },
		{ "BtfSprite.StrikeParticle", "Untagged" }, { "BtfSprite.ParticleTapEffect", "Untagged" },
		{ "BtfSprite.ParticleArrow", "Untagged" }, { "BtfSprite.CrashParticle", "Untagged" },
		{ "BtfSprite.ParticleNegativeEffect", "Untagged" }, { "MissionPlaySceneManager.ParticleArrow", "Untagged" },
		{ "MissionPlaySceneManager.BurnOutParticle", "Untagged" }, { "MissionPlaySceneManager.label", "Untagged" },
	};

	// Objects that start hidden in their scene.
	static readonly HashSet<string> hidden = new HashSet<string>
	{
		"AlertViewControler", "AlertViewControler.SingleFrame", "AlertViewControler.MultiFrame", "GlossaryLayerManager",
		"TitleSceneManager.AddUserPanel", "TitleSceneManager.StartLabel", "TitleSceneManager.ReStartLabel",
		"TitleSceneManager.Indicator", "TitleSceneManager.LoadingLabel",
		"PhoneManager.callObj", "PhoneManager.phoneListObj", "PhoneManager.ScrollView", "PhoneManager.phoneCallLayer",
		"PhoneManager.firstPlayAcceptBtn", "WallPaperSceneManager.SavePanel", "SennyuDaysManager.days",
		"SennyuDaysManager.btn", "DaysNumber.NewIcon", "MainSceneManager.daysBadge",
		"InformationView", "InformationView.DetailPanel", "infoCellItem.NewIcon", "infoCellItem.EndLine",
		"MainSceneManager.ProfileViewPanel", "MainSceneManager.DebugLabel", "ShopSceneManager.GoodsPanel",
		"ShopSceneManager.GoodsDetailPanel", "ShopSceneManager.JewelPurchasePanel", "ShopSceneManager.GameFeatPanel",
		"StoryWordsRecSceneManager.RecBtn", "AfurekoUplodadView",
		"MissionPreparationSceneManager.MissionConfigLayer", "MissionPreparationSceneManager.SelectDifficultyLayer",
		"MissionPreparationSceneManager.EquipListLayer", "MissionPreparationSceneManager.ShowRankingLayer",
		"MissionStageSelectSceneManager.ShadePanel", "MissionPlaySceneManager.tutorialLayer",
		"MissionPlaySceneManager.MissionEndPanel", "MissionPlaySceneManager.ScreenMask", "MissionPlaySceneManager.FaceEfffect",
		"MissionPlaySceneManager.AttractorBoxCamera", "PauseGame.PausePanel", "PauseGame.OperatingPanel",
		"MissionResultSceneManager.HighScoreLabel", "MissionResultSceneManager.TapTextLabel",
		"BtfSprite.Barrier1", "BtfSprite.Barrier2", "BtfSprite.Barrier3",
	};

	// Array and list fields, with the length the code's indices need.
	static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
	{
		{ "MainSceneManager.BtnMainMenu", 4 }, { "MainSceneManager.BtnSubMenu", 5 },
		{ "MissionPlaySceneManager.GameBGSprites", 3 }, { "MissionPlaySceneManager.GameBGDtSprites", 3 },
		{ "MissionPlaySceneManager.Faces", 6 }, { "MissionPlaySceneManager.Eqips", 9 },
		{ "MissionPlaySceneManager.Barrier", 4 }, { "MissionPlaySceneManager.EXTENTIONS", 5 },
		{ "MissionPlaySceneManager.ChFeaverSps", 6 }, { "MissionPlaySceneManager.ChFeaverEffectSps", 6 },
		{ "MissionPlaySceneManager.SeBtfTapFvs", 12 }, { "MissionPlaySceneManager.SeBtfTaps", 12 },
		{ "MissionRanking.CharaFaceSPAry", 6 }, { "MissionResultSceneManager.resultBgs", 3 },
		{ "MissionStageSelectSceneManager.CharaSps", 6 }, { "MpsEquipListLayer.HeadPhones", 8 },
		{ "PhoneManager.iconList", 6 }, { "PhoneManager.callCharaList", 6 }, { "PhoneList.iconList", 6 },
	};

	// TextAsset fields, with the Resources file that the scene gives them.
	static readonly Dictionary<string, string> texts = new Dictionary<string, string>
	{
		{ "CreditSceneManager.Credit", "Credit/credit" },
	};

	// What a scene or prefab file sets that the code cannot tell: a component's values (name=value, a sprite by its name),
	// children (/name), the scripts the object carries (+Class), the object it sits under (^Class.field), or that it is
	// another script's object (=Class.field). A scene's own script is keyed Scene.Class.
	static readonly Dictionary<string, string> settings = new Dictionary<string, string>
	{
		{ "MissionPlaySceneManager.BtfWhitePref", "ColorTag=CCCS_WHITE" }, { "MissionPlaySceneManager.BtfMothPref", "ColorTag=CCCS_PURPLE" },
		{ "MissionPlaySceneManager.BtfRedPref", "ColorTag=CCCS_RED" }, { "MissionPlaySceneManager.BtfRainbowPref", "ColorTag=CCCS_RAINBOW" },
		{ "MissionPlaySceneManager.BtfGreenPref", "ColorTag=CCCS_GREEN" }, { "MissionPlaySceneManager.BtfGoldPref", "ColorTag=CCCS_YELLOW" },
		{ "MissionPlaySceneManager.BtfKeyPref", "ColorTag=CCCS_WHITE IsKey=True" },
		{ "MissionPlaySceneManager.tandemObj", "/btf_tandem /moth_tandem" },
		{ "MissionPlaySceneManager.MissionEndPanel", "/scoreLabel /bg /bonusLabel" },
		{ "MissionPlaySceneManager.skillProgress", "fillAmount=0" },
		{ "WallPaperScene.BtnSceneChange", "NextScene=GalleryScene" }, { "BookletScene.BtnSceneChange", "NextScene=GalleryScene" },
		{ "StoryWordsRecScene.BtnSceneChange", "NextScene=StorySelectScene" },
		{ "MissionStageSelectScene.BtnSceneChange", "NextScene=MissionPreparationScene" }, { "PhoneManager.BtnHome", "+BtnHome" },
		{ "ShopGoodsDetail.GoodsPanel", "=ShopSceneManager.GoodsPanel" }, { "ShopSceneManager.JewelPurchasePanel", "+JewelPay" },
		{ "PhoneManager.phoneListObj", "+PhoneList" }, { "PhoneList.icon", "+ShowPlayList" },
		{ "MainSceneManager.ProfileViewPanel", "+AddUserPanelManager" }, { "TitleSceneManager.AddUserPanel", "+AddUserPanelManager" },
		{ "AfurekoPanel.MenuBtn", "sprite2D=btn_afurekoMenu" },
		{ "MainSceneManager.mailBadgeLabel", "^MainSceneManager.mailBadge" }, { "MailView.BtnLinkLabel", "^MailView.BtnLink" },
		{ "MainSceneManager.ProgressLabel", "^MainSceneManager.glossaryLayer" },
		{ "MainSceneManager.FileNumLabel", "^MainSceneManager.glossaryLayer" },
		{ "ShopSceneManager.ScrollView", "^ShopSceneManager.GoodsPanel" },
	};

	static readonly Assembly game = typeof(TitleSceneManager).Assembly;
	// The game's scripts already in the scene, which other scripts' fields of that type refer to.
	static readonly Dictionary<Type, Component> built = new Dictionary<Type, Component>();

	/// <summary>Called by the engine when a scene is loaded.</summary>
	public static void Load(string name)
	{
		string[] names;
		if (!classes.TryGetValue(name, out names))
		{
			Console.WriteLine("no scene named " + name);
			return;
		}
		built.Clear();
		Engine.BuildScene(() =>
		{
			foreach (string className in names.OrderBy(n => Array.IndexOf(runFirst, n) < 0))
			{
				Type type = Find(className);
				if (!built.ContainsKey(type)) Make(null, className, name + "." + className, type, 0, false);
			}
		});
	}

	public static Type Find(string className)
	{
		return game.GetType(className) ?? typeof(GameObject).Assembly.GetType(className);
	}

	/// <summary>The engine's ComponentServer: the component the code asks of a built object, filled like the rest.</summary>
	public static Component Serve(GameObject go, Type type)
	{
		Component added = null;
		Engine.BuildScene(() => Fill(added = Add(go, type), 0, Engine.IsPrefab(go)));
		return added;
	}

	static Component Add(GameObject go, Type type)
	{
		Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
		if (type.Assembly == game && !Engine.IsPrefab(go) && !built.ContainsKey(type)) built[type] = c;
		return c;
	}

	static void Fill(Component owner, int depth, bool inPrefab)
	{
		Type type = owner.GetType();
		if (type.Assembly != game) return;
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(owner) != null && !f.FieldType.IsArray) continue;
			string key = type.Name + "." + f.Name;
			bool list = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
			if (!f.FieldType.IsArray && !list)
			{
				f.SetValue(owner, Make(owner, f.Name, key, f.FieldType, depth, inPrefab));
				continue;
			}
			int length;
			if (!lengths.TryGetValue(key, out length)) continue;
			Type element = list ? f.FieldType.GetGenericArguments()[0] : f.FieldType.GetElementType();
			Array array = Array.CreateInstance(element, length);
			for (int i = 0; i < length; i++) array.SetValue(Make(owner, f.Name + i, key, element, depth, inPrefab), i);
			f.SetValue(owner, list ? Activator.CreateInstance(f.FieldType, array) : array);
		}
	}

	/// <summary>The value a scene file would give a field: an asset, a prefab, another script of the scene, or a
	/// new object under the owner carrying the component.</summary>
	static object Make(Component owner, string name, string key, Type type, int depth, bool inPrefab)
	{
		if (type == typeof(Sprite)) return Resources.Load<Sprite>(name);
		if (type == typeof(AudioClip)) return Resources.Load<AudioClip>(name);
		if (type == typeof(TextAsset))
		{
			string path;
			return texts.TryGetValue(key, out path) ? Resources.Load(path) : null;
		}
		string set;
		if (settings.TryGetValue(key, out set) && set.StartsWith("=")) return Field(set.Substring(1));
		bool component = typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
		if (type != typeof(GameObject) && (!component || depth > 3)) return null;
		string tag;
		bool prefab = prefabs.TryGetValue(key, out tag);
		Component existing;
		if (!prefab && !inPrefab && built.TryGetValue(type, out existing)) return existing;
		// A scene file can't refer to another scene's manager: such a field stays empty.
		if (!prefab && !inPrefab && owner != null)
			foreach (string[] scene in classes.Values)
				if (scene.Length > 0 && scene[0] == type.Name) return null;
		GameObject go = prefab || inPrefab ? Engine.NewPrefab(name) : new GameObject(name);
		Engine.Serve(go);
		go.tag = tag ?? "Untagged";
		if (owner != null && !prefab) go.transform.parent = owner.transform;
		if (hidden.Contains(key) || hidden.Contains(type.Name)) go.SetActive(false);
		Component c = type == typeof(GameObject) ? null : Add(go, type);
		if (c != null) Fill(c, depth + 1, prefab || inPrefab);
		Settle(go, c, key, depth, prefab || inPrefab);
		return (object)c ?? go;
	}

	/// <summary>Gives the object of that field the values and children of the settings table.</summary>
	static void Settle(GameObject go, Component c, string key, int depth, bool inPrefab)
	{
		string set;
		if (!settings.TryGetValue(key, out set)) return;
		foreach (string s in set.Split(' '))
		{
			string[] kv = s.Split('=');
			if (s.StartsWith("/")) { Make(go.transform, s.Substring(1), "", typeof(GameObject), depth + 1, inPrefab); continue; }
			if (s.StartsWith("+")) { Fill(Add(go, Find(s.Substring(1))), depth + 1, inPrefab); continue; }
			object under = s.StartsWith("^") ? Field(s.Substring(1)) : null;
			if (under != null) { go.transform.parent = (under as GameObject ?? ((Component)under).gameObject).transform; continue; }
			FieldInfo f = c.GetType().GetField(kv[0]);
			PropertyInfo p = c.GetType().GetProperty(kv[0]);
			if (f != null) f.SetValue(c, f.FieldType == typeof(Sprite) ? Resources.Load<Sprite>(kv[1]) : Convert.ChangeType(kv[1], f.FieldType));
			else p.SetValue(c, Convert.ChangeType(kv[1], p.PropertyType));
		}
	}

	/// <summary>The value of a field (Class.field) of a script already in the scene.</summary>
	static object Field(string path)
	{
		string[] at = path.Split('.');
		Component owner = built[Find(at[0])];
		return owner.GetType().GetField(at[1]).GetValue(owner);
	}
}
