// Stand-in for the Unity 4 engine (UnityEngine): textures, sprites, sound and asset bundles. Art and sound are blank
// placeholders: textures keep only their size (EncodeToPNG writes a blank PNG of it), clips are silent with a length,
// and an AudioSource plays in game time, so that isPlaying turns false once its clip's length has passed.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>A blank texture of the size a PNG file's header gives, or 8 x 8 for bytes it can't read.</summary>
		internal static Texture2D FromImage(byte[] data)
		{
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				return new Texture2D(BigEndian(data, 16), BigEndian(data, 20));
			return new Texture2D(8, 8);
		}
		/// <summary>
		/// Only the size is read from the bytes: width and height come from a PNG file's IHDR
		/// header (offsets 16 and 20), or 8 x 8 for other bytes. No pixels are kept, unlike Unity,
		/// which decodes the image's pixels into the texture.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			Texture2D read = FromImage(data);
			width = read.width;
			height = read.height;
			return true;
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

		/// <summary>
		/// The PNG holds only zero bytes for its pixels (8-bit RGBA, so every pixel is transparent
		/// black), unlike Unity, which encodes the texture's own pixels.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			PutBigEndian(header, 0, width);
			PutBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutBigEndian(byte[] d, int i, int v)
		{
			d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			PutBigEndian(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, "Sprite"); }
		internal static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, string name)
		{
			return new Sprite { texture = texture, name = name };
		}
	}

	public class AudioClip : Object
	{
		internal const int Frequency = 44100;
		/// <summary>The length of a placeholder clip whose file can't tell its own: two seconds.</summary>
		internal const int PlaceholderSamples = 2 * Frequency;

		int sampleCount;
		int sampleRate = Frequency;

		public float length { get { return (float)sampleCount / sampleRate; } }
		public int samples { get { return sampleCount; } }
		public int frequency { get { return sampleRate; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
		}

		/// <summary>The silent samples of the clip.</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Clear(data, 0, data.Length);
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip current;
		float position;
		double startedAt;
		bool playing;

		public bool loop;
		public float volume = 1f;

		public AudioClip clip
		{
			get { return current; }
			set { current = value; position = 0; playing = false; }
		}
		public bool isPlaying
		{
			get
			{
				if (playing && current != null && !loop && Engine.realNow - startedAt >= current.length)
				{
					playing = false;
					position = 0;
				}
				return playing;
			}
		}
		public float time
		{
			get
			{
				if (!isPlaying) return position;
				float t = (float)(Engine.realNow - startedAt);
				return loop && current != null && current.length > 0 ? t % current.length : t;
			}
			set
			{
				position = value;
				startedAt = Engine.realNow - value;
			}
		}
		public void Play()
		{
			if (current == null) return;
			playing = true;
			startedAt = Engine.realNow - position;
		}
		public void Pause()
		{
			if (!isPlaying) return;
			position = time;
			playing = false;
		}
		public void Stop()
		{
			playing = false;
			position = 0;
		}
		/// <summary>
		/// Does nothing here, unlike Unity, which plays the clip once beside whatever the source is
		/// already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}

	public class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		}
		/// <summary>
		/// Answers true for any name, unlike Unity, which checks the bundle's contents. Load
		/// likewise ignores the bundle and hands back whatever Resources.Load makes for the name.
		/// </summary>
		public bool Contains(string name) { return true; }
		public Object Load(string name) { return Load(name, typeof(AudioClip)); }
		public Object Load(string name, Type type) { return Resources.Load(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
