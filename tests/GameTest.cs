using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game on a fresh GAME_DATA folder, as a first launch on a new device, and plays it
/// with the host's commands.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA", data);
		Environment.SetEnvironmentVariable("GAME_NETWORK", null);
		Environment.SetEnvironmentVariable("PHONE_SERVER_SEED", null);
		Engine.Reset();
		// The billing singleton goes with the reset, so the game registers its listeners again, as at a new start.
		typeof(GameBillingManager).GetField("ListnersAdded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	/// <summary>Starts the program on that scene, as `dotnet run --project host -- scene` does.</summary>
	protected void Start(string scene) { Program.Start(scene); }

	/// <summary>Runs host commands, one a line; returns what the last one printed.</summary>
	protected string Do(params string[] commands)
	{
		string printed = "";
		foreach (string command in commands) printed = Program.Run(command);
		return printed;
	}

	protected string Show() { return Program.Run("show"); }

	/// <summary>What the game prints (log, toasts, dialogs, opened URLs, scans) while the commands run.</summary>
	protected string Printed(params string[] commands)
	{
		TextWriter was = Console.Out;
		StringWriter o = new StringWriter();
		Console.SetOut(o);
		try { Do(commands); }
		finally { Console.SetOut(was); }
		return o.ToString();
	}

	/// <summary>The live script of that class in the scene.</summary>
	protected static T Live<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>A first launch up to the main menu: the name is registered and the packs are already on the device
	/// (blank files of the sizes the game checks), so no download is offered.</summary>
	protected void SignUp(string name = "テスト")
	{
		Packs();
		Start("TitleScene");
		Do("tap TitleSceneManager.LabelTouch", "wait 1", "input TitleSceneManager.NameLabel " + name,
			"tap TitleSceneManager.OnUserDataInput", "tap AlertViewControler.OnTrueTap", "wait 3");
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	/// <summary>The seven asset packs, as the main menu's download leaves them.</summary>
	protected void Packs()
	{
		string[] names = { "cv_ep", "cv_rec", "cv_tel", "cv_mis", "bgm", "wp", "bk" };
		long[] sizes = { 174266500, 36990568, 50672620, 2132244, 39485688, 40988836, 61217316 };
		Directory.CreateDirectory(data);
		for (int i = 0; i < names.Length; i++)
			using (FileStream f = File.Create(Path.Combine(data, names[i] + ".android.unity3d"))) f.SetLength(sizes[i]);
	}

	public void Dispose()
	{
		Engine.Reset();
		foreach (string dir in new[] { data, data + "-cache", data + "-sdcard" })
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
	}
}
