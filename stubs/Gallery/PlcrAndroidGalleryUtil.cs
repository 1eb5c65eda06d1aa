// Stand-in for the device gallery and storage (the game's wrapper around Android's gallery picker, external storage
// and media scanner). External storage is the folder beside GAME_DATA named "<GAME_DATA>-sdcard"; a media scan
// prints. Opening the picker prints and waits: the host's `pick PATH` command calls Pick(PATH), which hands the path
// to the scripts' LoadImageAndShow, as the plugin's message does, and closes the picker.
using System;
using System.IO;
using UnityEngine;

public static class PlcrAndroidGalleryUtil
{
	static bool pickerOpen;

	public static string CallGetESD()
	{
		string path = Application.persistentDataPath + "-sdcard";
		Directory.CreateDirectory(path);
		return path;
	}

	public static void CallOnScanCompleted(string filePath) { Console.WriteLine("[scan] " + filePath); }

	public static void CallGetPicture()
	{
		pickerOpen = true;
		Console.WriteLine("[gallery] picker open, waiting for a picture (pick PATH)");
	}

	/// <summary>The picture chosen in the open picker; false (and nothing sent) when no picker is open.</summary>
	public static bool Pick(string path)
	{
		if (!pickerOpen) return false;
		pickerOpen = false;
		Engine.Broadcast("LoadImageAndShow", path);
		return true;
	}
}
