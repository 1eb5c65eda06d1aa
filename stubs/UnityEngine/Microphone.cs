// Stand-in for the Unity 4 engine (UnityEngine): the microphone, a device that hears silence. Start hands back the
// recording's clip (as long as the buffer asked for, its samples silent) and records in game time; GetPosition is the
// sample the recording has reached (at most the buffer's end), and End stops it.
using System;

namespace UnityEngine
{
	public static class Microphone
	{
		static AudioClip recording;
		static double startedAt;

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			startedAt = Engine.realNow;
			return recording;
		}

		public static int GetPosition(string deviceName)
		{
			if (recording == null) return 0;
			return (int)Math.Min((Engine.realNow - startedAt) * recording.frequency, recording.samples);
		}

		public static void End(string deviceName) { recording = null; }
	}
}
