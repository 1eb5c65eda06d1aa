using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game on a fresh GAME_DATA folder, as a first launch on a new device.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA", data);
		Engine.Reset();
	}

	/// <summary>Starts the program on that scene, as `dotnet run --project host -- scene` does.</summary>
	protected void Start(string scene) { Program.Start(scene); }

	/// <summary>Runs host commands, one a line; returns what the last printed.</summary>
	protected string Do(params string[] commands)
	{
		string printed = "";
		foreach (string command in commands) printed = Program.Run(command);
		return printed;
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(data)) Directory.Delete(data, true);
		if (Directory.Exists(data + "-cache")) Directory.Delete(data + "-cache", true);
	}
}
