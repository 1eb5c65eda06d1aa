// Stand-in for the game's web servers (asset packs, character talk, diary, notices, goods, the dubbing site, the
// serial-code check, the phone server's random API). It answers requests sent through http_proxy (absolute form) or
// with a Host header by serving files/<host>/<path>; repeated slashes count as one; 404 for what isn't there.
// A URL ending in "/" with a query (the phone server's random API) answers one line drawn from the file named by the
// query in that folder (random_api/?kbn=kind1 -> a line of kbn=kind1); PHONE_SERVER_SEED=<number> makes every draw
// from that seed, so the same request always gets the same line.
// Dubbing-site API: <name>.php is the folder of its data; ep and page choose ep<N>-page<M>.json, else id chooses
// id<X>.json, answered as {"result":{"flg":1,["nextPage":<M+1 if that file exists, else 0>,]"data":<file>}}.
// login.php answers flg 1 with the nickname and user_code of the line of login.php/accounts.txt
// (mail<TAB>pass<TAB>nickname<TAB>user_code) that matches, -1 otherwise. uploadAfrec.php takes one recording as the
// POST body (id, ep and the line's number no in the query) and keeps it as afreco/<id>/<no>.wav beside the site's api
// folder, answering flg 1, or flg -1 for an id that is no account's user_code or an empty body. Each request is
// logged with its body's size and the login's pass masked. At its start it makes the asset packs MainSceneManager
// checks as sparse blank files. Usage: Server [port (8080)] [folder holding files/].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public static class WebServer
{
	static string files;
	static readonly string[] api = { "login.php", "getMyFavoriteScriptList.php", "getMyFavoriteAfrecList.php", "getScriptData.php", "getAfrecData.php", "uploadAfrec.php" };

	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		string dir = args.Length > 1 ? args[1] : AppContext.BaseDirectory;
		while (args.Length < 2 && !File.Exists(Path.Combine(dir, "Server.csproj"))) dir = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(dir));
		Start(port, Path.Combine(dir, "files"));
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Serves the folder on 127.0.0.1 (port 0: a free one) from a background thread; returns the port.</summary>
	public static int Start(int port, string folder)
	{
		files = Path.GetFullPath(folder);
		MakePacks();
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Console.WriteLine("serving " + files + " on 127.0.0.1:" + port);
		new Thread(() =>
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => Handle(client));
			}
		}) { IsBackground = true }.Start();
		return port;
	}

	// The sizes MainSceneManager.ResourceCheck expects for the packs under Prefix.SERVER_URL.
	static void MakePacks()
	{
		string[] names = { "cv_ep", "cv_rec", "cv_tel", "cv_mis", "bgm", "wp", "bk" };
		long[] sizes = { 174266500, 36990568, 50672620, 2132244, 39485688, 40988836, 61217316 };
		string dir = Path.Combine(files, "app.example", "~app", "sennyustory", "assetbundle");
		Directory.CreateDirectory(dir);
		for (int i = 0; i < names.Length; i++)
		{
			string path = Path.Combine(dir, names[i] + ".android.unity3d");
			if (File.Exists(path) && new FileInfo(path).Length == sizes[i]) continue;
			using (FileStream f = new FileStream(path, FileMode.Create)) f.SetLength(sizes[i]);
		}
	}

	static void Handle(TcpClient client)
	{
		using (client)
		using (NetworkStream s = client.GetStream())
		{
			try
			{
				client.ReceiveTimeout = 10000;
				string head = ReadHead(s);
				string[] lines = head.Split("\r\n");
				string[] req = lines[0].Split(' ');
				string target = req[1], host = "";
				long body = 0;
				foreach (string l in lines)
				{
					if (l.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = l.Substring(5).Trim();
					if (l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) body = long.Parse(l.Substring(15).Trim());
				}
				byte[] buffer = new byte[8192];
				MemoryStream content = new MemoryStream();
				for (int n; body > 0 && (n = s.Read(buffer, 0, (int)Math.Min(buffer.Length, body))) > 0; body -= n) content.Write(buffer, 0, n);
				if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
				{
					target = target.Substring(7);
					int slash = target.IndexOfAny(new[] { '/', '?' });
					host = slash < 0 ? target : target.Substring(0, slash);
					target = slash < 0 ? "/" : target.Substring(slash);
				}
				host = host.Split(':')[0].ToLowerInvariant();
				int q = target.IndexOf('?');
				string query = q < 0 ? "" : target.Substring(q + 1);
				string path = Regex.Replace(Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q)), "/+", "/");
				int status = Answer(s, req[0] == "HEAD", host, path, query, content.ToArray());
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + req[0] + " http://" + host + path
					+ (q < 0 ? "" : "?" + Regex.Replace(query, "(^|&)pass=[^&]*", "$1pass=***")) + " " + status
					+ (content.Length > 0 ? " (body " + content.Length + " bytes)" : ""));
			}
			catch (Exception e)
			{
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " error " + e.Message);
			}
		}
	}

	static string ReadHead(Stream s)
	{
		List<byte> b = new List<byte>();
		while (b.Count < 65536 && !(b.Count >= 4 && b[^4] == '\r' && b[^3] == '\n' && b[^2] == '\r' && b[^1] == '\n'))
		{
			int c = s.ReadByte();
			if (c < 0) break;
			b.Add((byte)c);
		}
		return Encoding.ASCII.GetString(b.ToArray());
	}

	static int Answer(Stream s, bool head, string host, string path, string query, byte[] body)
	{
		string[] segs = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
		if (host == "" || host.Contains("..") || segs.Any(p => p == ".." || p.Contains('\\')) || segs.SkipLast(1).Any(p => api.Contains(p)))
			return Send(s, head, 404, null, null);
		string local = Path.Combine(new[] { files, host }.Concat(segs).ToArray());
		if (segs.Length > 0 && api.Contains(segs[^1])) return Api(s, head, segs[^1], local, query, body);
		if (!path.EndsWith("/") || query == "") return File.Exists(local) ? Send(s, head, 200, local, null) : Send(s, head, 404, null, null);
		local = query.Contains('/') || query.Contains('\\') || query.Contains("..") ? "" : Path.Combine(local, query);
		string[] lines = File.Exists(local) ? File.ReadAllLines(local).Where(l => l.Trim() != "").ToArray() : new string[0];
		if (lines.Length == 0) return Send(s, head, 404, null, null);
		Random draw = int.TryParse(Environment.GetEnvironmentVariable("PHONE_SERVER_SEED"), out int seed) ? new Random(seed) : Random.Shared;
		return Send(s, head, 200, null, lines[draw.Next(lines.Length)].Trim(), ".txt");
	}

	// The lines of login.php/accounts.txt in the site's api folder, split at tabs: mail, pass, nickname, user_code.
	static IEnumerable<string[]> Accounts(string apiDir)
	{
		string accounts = Path.Combine(apiDir, "login.php", "accounts.txt");
		if (!File.Exists(accounts)) return null;
		return File.ReadAllLines(accounts).Where(l => !l.StartsWith("#")).Select(l => l.Split('\t')).Where(a => a.Length >= 4).ToList();
	}

	static int Api(Stream s, bool head, string name, string dir, string query, byte[] body)
	{
		Dictionary<string, string> q = new Dictionary<string, string>();
		foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			q[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		string v(string k) { return q.TryGetValue(k, out string x) ? x : ""; }
		if (name == "uploadAfrec.php")
		{
			IEnumerable<string[]> accounts = Accounts(Path.GetDirectoryName(dir));
			if (accounts == null || !accounts.Any(a => a[3] == v("id")) || body.Length == 0 || !int.TryParse(v("no"), out int no) || no < 1)
				return Send(s, head, 200, null, "{\"result\":{\"flg\":-1}}");
			string folder = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(dir)), "afreco", v("id"));
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, no + ".wav"), body);
			return Send(s, head, 200, null, "{\"result\":{\"flg\":1}}");
		}
		if (name == "login.php")
		{
			IEnumerable<string[]> accounts = Accounts(Path.GetDirectoryName(dir));
			if (accounts == null) return Send(s, head, 404, null, null);
			foreach (string[] a in accounts)
				if (a[0] == v("mail") && a[1] == v("pass"))
					return Send(s, head, 200, null, "{\"result\":{\"flg\":1,\"data\":{\"nickname\":\"" + Uri.EscapeDataString(a[2])
						+ "\",\"user_code\":\"" + Uri.EscapeDataString(a[3]) + "\"}}}");
			return Send(s, head, 200, null, "{\"result\":{\"flg\":-1}}");
		}
		bool paged = q.ContainsKey("ep") || q.ContainsKey("page");
		string key = paged ? "ep" + v("ep") + "-page" + v("page") : "id" + v("id");
		string file = Path.Combine(dir, key + ".json");
		if (!Regex.IsMatch(key, "^[A-Za-z0-9_-]+$") || !File.Exists(file)) return Send(s, head, 404, null, null);
		string next = "";
		if (paged)
		{
			int page = int.TryParse(v("page"), out int p) ? p + 1 : 0;
			next = ",\"nextPage\":" + (File.Exists(Path.Combine(dir, "ep" + v("ep") + "-page" + page + ".json")) ? page : 0);
		}
		return Send(s, head, 200, null, "{\"result\":{\"flg\":1" + next + ",\"data\":" + File.ReadAllText(file).Trim() + "}}");
	}

	static int Send(Stream s, bool head, int status, string file, string json, string ext = ".json")
	{
		byte[] text = json != null ? Encoding.UTF8.GetBytes(json) : status == 404 ? Encoding.ASCII.GetBytes("Not Found") : null;
		long length = text != null ? text.Length : new FileInfo(file).Length;
		ext = file == null ? (json != null ? ext : ".txt") : Path.GetExtension(file).ToLowerInvariant();
		string type = ext switch
		{
			".json" => "application/json", ".png" => "image/png", ".zip" => "application/zip", ".mp3" => "audio/mpeg",
			".wav" => "audio/wav", ".plist" => "application/xml", ".unity3d" => "application/octet-stream", _ => "text/plain; charset=utf-8"
		};
		byte[] h = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type
			+ "\r\nContent-Length: " + length + "\r\nConnection: close\r\n\r\n");
		s.Write(h, 0, h.Length);
		if (!head)
		{
			if (text != null) s.Write(text, 0, text.Length);
			else using (FileStream f = File.OpenRead(file)) f.CopyTo(s);
		}
		return status;
	}
}
