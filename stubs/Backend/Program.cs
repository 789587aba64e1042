// Stand-in for the app's backend API: a small HTTP server on 127.0.0.1 that answers the app's POST /rpc calls
// ({"method","params"} -> {"result"} or {"result":null,"error"}) from the tables in data/, and the video links under /media/.
// The sessions it issues are kept in a file in the temp folder, so a sign-in outlives a restart of the stand-in.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ZalneNex.Backend;

static class Program
{
	const string AppToken = "zn-app-4f2a9c", ShopUrl = "https://shop.zalnenex.de/";
	static readonly TimeSpan AccessLifetime = TimeSpan.FromMinutes(30), RefreshLifetime = TimeSpan.FromDays(30);
	/// <summary>Average speeds in km/h, indexed like the app's TravelMode (driving, walking, bicycling, transit).</summary>
	static readonly string[] Modes = { "driving", "walking", "bicycling", "transit" };
	static readonly double[] Speeds = { 50, 5, 15, 30 };
	static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
	static readonly string SessionFile = Path.Combine(Path.GetTempPath(), "zalnenex-backend-sessions.json");
	/// <summary>Video uid -> link token; made anew at each start, so links of an earlier run are refused.</summary>
	static readonly ConcurrentDictionary<string, string> MediaTokens = new();
	static readonly List<JsonNode> Appointments = new();
	static string _base;

	record Session(string User, DateTimeOffset Until);

	/// <summary>Access token -> session, refresh token -> session.</summary>
	record Sessions(Dictionary<string, Session> Access, Dictionary<string, Session> Refresh);

	class Refused(string message) : Exception(message);

	static void Main(string[] args)
	{
		var port = args.Length > 0 ? int.Parse(args[0]) : 0;
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		_base = $"http://127.0.0.1:{port}";
		var listener = new HttpListener();
		listener.Prefixes.Add(_base + "/");
		listener.Start();
		Console.WriteLine($"Backend listening on {_base}/rpc");
		Console.Out.Flush();
		while (true)
		{
			var context = listener.GetContext();
			Task.Run(() => Handle(context));
		}
	}

	static void Handle(HttpListenerContext context)
	{
		var request = context.Request;
		var path = request.Url.AbsolutePath;
		try
		{
			if (path.StartsWith("/media/") && request.HttpMethod is "GET" or "HEAD")
			{
				Media(context, path.Split('/'), request.QueryString["token"]);
				return;
			}
			if (path != "/rpc" || request.HttpMethod != "POST")
			{
				Send(context, 404, "text/plain", "Not found"u8.ToArray());
				return;
			}
			var body = JsonNode.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
			var method = (string)body["method"];
			var auth = request.Headers["Authorization"];
			var bearer = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : null;
			Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} {method}{(bearer != null ? " (Bearer)" : "")}");
			JsonObject answer;
			try
			{
				answer = new JsonObject { ["result"] = Call(method, body["params"] ?? new JsonObject(), bearer) };
			}
			catch (Refused e)
			{
				answer = new JsonObject { ["result"] = null, ["error"] = e.Message };
			}
			Send(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToJsonString(Json)));
		}
		catch (Exception e)
		{
			Send(context, 400, "text/plain", Encoding.UTF8.GetBytes(e.Message));
		}
	}

	static void Send(HttpListenerContext context, int status, string type, byte[] body)
	{
		var response = context.Response;
		response.StatusCode = status;
		response.ContentType = type;
		response.ContentLength64 = body.Length;
		if (context.Request.HttpMethod != "HEAD")
		{
			response.OutputStream.Write(body);
		}
		response.Close();
	}

	/// <summary>/media/&lt;uid&gt;/&lt;file&gt;?token=t: 403 unless t is this run's token of that video; the preview is the
	/// bundled picture, a video file has no content here.</summary>
	static void Media(HttpListenerContext context, string[] parts, string token)
	{
		if (parts.Length != 4 || token == null || !MediaTokens.TryGetValue(parts[2], out var known) || known != token)
		{
			Send(context, 403, "text/plain", "Forbidden"u8.ToArray());
			return;
		}
		var image = parts[3].EndsWith(".jpg");
		Send(context, 200, image ? "image/jpeg" : "video/mp4", image ? File.ReadAllBytes(Path.Combine(DataDir, "preview.jpg")) : Array.Empty<byte>());
	}

	static JsonNode Call(string method, JsonNode p, string bearer) => method switch
	{
		"locations.find" => List(Since(Table("locations"), p, "starttime"), DateTimeOffset.Now),
		"suppliers.find" => List(Table("suppliers")),
		"news.find" => List(Since(Table("news"), p, "date").OrderByDescending(n => When(n["date"]))),
		"videos.find" => List(Table("videos").Select(WithLinks)),
		"promotions.find" => List(Table("promotions")),
		"pages.findBySlug" => Table("pages").FirstOrDefault(x => (string)x["slug"] == (string)p["slug"]) is JsonNode page ? new JsonObject { ["data"] = page } : null,
		"articles.findByNumber" => FindArticle((string)p["articleNumber"]),
		"shop.getUri" => ShopUri(p, User(bearer)),
		"appointments.request" => Appointment(p),
		"navigation.geocodeAddress" => Geocode((string)p["address"] ?? ""),
		"navigation.travelTimeDistance" => TravelTimeDistance(p),
		"auth.accessToken" => Login(p),
		"auth.refreshToken" => Refresh(p),
		"user.info" => UserInfo(User(bearer) ?? throw new Refused("Nicht angemeldet")),
		"user.links" => User(bearer) != null ? List(Table("links")) : throw new Refused("Nicht angemeldet"),
		_ => throw new Refused($"Unbekannte Methode {method}")
	};

	/// <summary>Reads a table afresh on every call, so edits of the data files show in the next answer.</summary>
	static List<JsonNode> Table(string name)
	{
		var rows = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, name + ".json"))).AsArray();
		var list = rows.ToList();
		rows.Clear();
		return list;
	}

	/// <summary>The list envelope {meta:{total}, data:[...]}; locations also carry the answer's date as "Date".</summary>
	static JsonObject List(IEnumerable<JsonNode> rows, DateTimeOffset? date = null)
	{
		var data = new JsonArray(rows.ToArray());
		var result = new JsonObject { ["meta"] = new JsonObject { ["total"] = data.Count }, ["data"] = data };
		if (date != null)
		{
			result["Date"] = date.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
		}
		return result;
	}

	static DateTimeOffset? When(JsonNode value) =>
		DateTimeOffset.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var d) ? d : null;

	/// <summary>Only the rows whose date field lies after params.since, or all rows when no since is given.</summary>
	static IEnumerable<JsonNode> Since(List<JsonNode> rows, JsonNode p, string field)
	{
		var since = p["since"] != null ? When(p["since"]) : null;
		return since == null ? rows : rows.Where(r => When(r[field]) > since);
	}

	static JsonNode WithLinks(JsonNode video)
	{
		var uid = video["uid"].ToString();
		var token = MediaTokens.GetOrAdd(uid, _ => NewToken());
		string Link(string file) => $"{_base}/media/{uid}/{file}?token={token}";
		video["images"] = new JsonObject { ["preview"] = Link("preview.jpg") };
		video["videos"] = new JsonObject { ["medium"] = Link("medium.mp4"), ["high"] = Link("high.mp4") };
		return video;
	}

	/// <summary>Finds an article by its number or its scanned EAN; an unknown number comes back with no title.</summary>
	static JsonNode FindArticle(string number)
	{
		var row = Table("articles").FirstOrDefault(a => (string)a["article_number"] == number || (string)a["ean"] == number);
		return new JsonObject { ["data"] = new JsonObject { ["article_number"] = (string)row?["article_number"] ?? number, ["title"] = (string)row?["title"] } };
	}

	/// <summary>The shop page with the basket's articles and amounts, or the text "false" without a valid access token.</summary>
	static JsonNode ShopUri(JsonNode p, JsonNode user)
	{
		if (user == null)
		{
			return "false";
		}
		var items = string.Join(",", (p["articles"]?.AsArray() ?? new JsonArray()).Select(a => $"{a["article_number"]}:{a["amount"]}"));
		return $"{ShopUrl}{(string)p["page"] ?? "basket"}?device={Uri.EscapeDataString((string)p["device_type"] ?? "")}&customer={user["customerId"]}&items={items}";
	}

	/// <summary>Keeps and prints the request (attachments as type and size); true when it names a location type of a branch
	/// and a client with a name.</summary>
	static JsonNode Appointment(JsonNode p)
	{
		var typeIds = Table("locations").SelectMany(l => l["types"].AsArray()).Select(t => (int)t["uid"]).ToHashSet();
		var client = p["client"];
		var accepted = p["locationType"] != null && typeIds.Contains((int)p["locationType"])
			&& client != null && !string.IsNullOrWhiteSpace($"{client["first_name"]}{client["last_name"]}");
		var copy = p.DeepClone();
		foreach (var a in copy["attachments"]?.AsArray() ?? new JsonArray())
		{
			a["data"] = $"<{Convert.FromBase64String((string)a["data"] ?? "").Length} bytes base64>";
		}
		var entry = new JsonObject { ["received"] = DateTimeOffset.Now.ToString("o"), ["accepted"] = accepted, ["request"] = copy };
		lock (Appointments)
		{
			Appointments.Add(entry);
			Console.WriteLine(entry.ToJsonString(Json));
		}
		return accepted;
	}

	/// <summary>Addresses whose street, zip or town contains the text (case-insensitive), as "street, zip town".</summary>
	static JsonNode Geocode(string text)
	{
		text = text.Trim();
		var hits = text.Length == 0 ? new List<JsonNode>() : Table("addresses").Where(a =>
			new[] { "street", "zip", "town" }.Any(f => ((string)a[f]).Contains(text, StringComparison.OrdinalIgnoreCase))
			|| $"{a["zip"]} {a["town"]}".Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
		return List(hits.Select(a => new JsonObject { ["address"] = $"{a["street"]}, {a["zip"]} {a["town"]}", ["latitude"] = a["latitude"].DeepClone(), ["longitude"] = a["longitude"].DeepClone() }));
	}

	/// <summary>Great-circle distance between "lat,lon" origin and destination, and the time it takes at the mode's average speed.</summary>
	static JsonNode TravelTimeDistance(JsonNode p)
	{
		var (lat1, lon1) = Position((string)p["origin"]);
		var (lat2, lon2) = Position((string)p["destination"]);
		var mode = p["mode"]?.GetValueKind() == JsonValueKind.String ? Array.IndexOf(Modes, (string)p["mode"]) : (int?)p["mode"] ?? 0;
		if (mode < 0 || mode >= Modes.Length)
		{
			throw new Refused("Unbekannte Fortbewegungsart");
		}
		const double rad = Math.PI / 180;
		var h = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lon2 - lon1) * rad / 2), 2);
		var meters = 2 * 6371000 * Math.Asin(Math.Sqrt(h));
		return new JsonObject { ["data"] = new JsonObject { ["duration"] = (int)Math.Round(meters / (Speeds[mode] / 3.6)), ["distance"] = (int)Math.Round(meters) } };
	}

	static (double, double) Position(string text)
	{
		var parts = (text ?? "").Split(',');
		if (parts.Length == 2 && double.TryParse(parts[0], CultureInfo.InvariantCulture, out var lat) && double.TryParse(parts[1], CultureInfo.InvariantCulture, out var lon))
		{
			return (lat, lon);
		}
		throw new Refused($"Unbekannte Position {text}");
	}

	static JsonNode Login(JsonNode p)
	{
		CheckApp(p);
		var user = Table("users").FirstOrDefault(u => string.Equals((string)u["username"], (string)p["username"], StringComparison.OrdinalIgnoreCase));
		if (user == null || (string)user["password"] != (string)p["password"])
		{
			throw new Refused("Benutzername oder Passwort falsch");
		}
		return Tokens((string)user["username"]);
	}

	/// <summary>Swaps a valid refresh token for a new token pair; the old refresh token is used up.</summary>
	static JsonNode Refresh(JsonNode p)
	{
		CheckApp(p);
		var session = WithSessions(k => k.Refresh.Remove((string)p["refreshToken"] ?? "", out var found) ? found : null, write: true);
		if (session == null || session.Until <= DateTimeOffset.Now)
		{
			throw new Refused("Refresh-Token ungültig oder abgelaufen");
		}
		return Tokens(session.User);
	}

	static void CheckApp(JsonNode p)
	{
		if ((string)p["appToken"] != AppToken)
		{
			throw new Refused("App-Token ungültig");
		}
	}

	static JsonNode Tokens(string user)
	{
		var now = DateTimeOffset.Now;
		var access = new Session(user, now + AccessLifetime);
		var refresh = new Session(user, now + RefreshLifetime);
		var accessToken = NewToken();
		var refreshToken = NewToken();
		WithSessions(k =>
		{
			k.Access[accessToken] = access;
			k.Refresh[refreshToken] = refresh;
			return true;
		}, write: true);
		return new JsonObject
		{
			["access_token"] = accessToken,
			["access_token_valid_until"] = access.Until.ToString("yyyy-MM-ddTHH:mm:sszzz"),
			["refresh_token"] = refreshToken,
			["refresh_token_valid_until"] = refresh.Until.ToString("yyyy-MM-ddTHH:mm:sszzz"),
		};
	}

	/// <summary>Runs work on the kept sessions while it holds the file alone (other stand-ins wait for it); with write,
	/// stores them again without the expired ones.</summary>
	static T WithSessions<T>(Func<Sessions, T> work, bool write = false)
	{
		for (var tries = 0; ; tries++)
		{
			try
			{
				using var file = new FileStream(SessionFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				var sessions = file.Length > 0 ? JsonSerializer.Deserialize<Sessions>(file) : new Sessions(new(), new());
				var result = work(sessions);
				if (write)
				{
					foreach (var kept in new[] { sessions.Access, sessions.Refresh })
					{
						foreach (var old in kept.Where(s => s.Value.Until <= DateTimeOffset.Now).ToList())
						{
							kept.Remove(old.Key);
						}
					}
					file.SetLength(0);
					JsonSerializer.Serialize(file, sessions);
				}
				return result;
			}
			catch (IOException) when (tries < 500)
			{
				Thread.Sleep(10);
			}
		}
	}

	/// <summary>The user row of a known, unexpired access token, or null.</summary>
	static JsonNode User(string bearer) =>
		bearer != null && WithSessions(k => k.Access.GetValueOrDefault(bearer)) is Session s && s.Until > DateTimeOffset.Now
			? Table("users").FirstOrDefault(u => (string)u["username"] == s.User) : null;

	static JsonNode UserInfo(JsonNode user) => new JsonObject
	{
		["customerId"] = user["customerId"].DeepClone(),
		["company"] = user["company"].DeepClone(),
		["email"] = user["email"].DeepClone(),
		["clerk"] = user["clerk"].DeepClone(),
	};

	static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
}
