// Stands in for the Facebook SDK: answers from a JSON store file in the data folder and prints what the user would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook {

	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isGameShown);

	public class FBResult {
		public string Text;
		public string Error;
		public UnityEngine.Texture2D Texture;

		public FBResult(string text, string error) {
			Text = text;
			Error = error;
		}
	}

	public enum HttpMethod { GET, POST, DELETE }

	public static class FbDebug {
		public static void Log(string msg) {
			Console.WriteLine("Facebook debug: " + msg);
		}
	}

	public static class FB {

		/// <summary>Host hook: the friends picked in the next request dialog; null means the user cancels.</summary>
		public static List<string> NextInvite;

		private static string userId;
		private static int requestCount;

		public static bool IsLoggedIn { get { return userId != null; } }
		public static string UserId { get { return userId ?? ""; } }
		public static string AppId { get { return Load().appId; } }

		/// <summary>Host hook: a new session starts signed out with no invite answer set.</summary>
		public static void Reset() {
			userId = null;
			NextInvite = null;
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null) {
			Load();
			if (onInitComplete != null)
				onInitComplete();
		}

		/// <summary>
		/// Login signs in at once as the store file's user and ignores the scope. The SDK instead
		/// shows Facebook's login dialog and may be refused.
		/// </summary>
		public static void Login(string scope, FacebookDelegate callback) {
			StoreUser user = Load().user;
			userId = user.id;
			Console.WriteLine("Facebook: logged in as " + user.name + " (" + user.id + ")");
			if (callback != null)
				callback(new FBResult(JsonSerializer.Serialize(new { is_logged_in = true, user_id = user.id }), null));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null) {
			FBResult result = Answer(query, method, formData);
			if (callback != null)
				callback(result);
		}

		/// <summary>
		/// Only three requests are answered here, all from the local store file: the app's score
		/// list, the signed-in user's score post, and a blank picture of the requested size.
		/// Anything else gives an error, whereas the SDK sends the request to the Graph API.
		/// </summary>
		private static FBResult Answer(string query, HttpMethod method, Dictionary<string, string> formData) {
			if (!IsLoggedIn)
				return new FBResult(null, "Not logged in");
			int q = query.IndexOf('?');
			string path = q < 0 ? query : query.Substring(0, q);
			string queryString = q < 0 ? "" : query.Substring(q + 1);
			string[] parts = path.Trim('/').Split('/');
			if (parts.Length == 2) {
				Store store = Load();
				if (parts[1] == "scores" && method == HttpMethod.GET && parts[0] == store.appId) {
					var data = store.scores.OrderByDescending(s => s.score)
						.Select(s => new { score = s.score, user = new { id = s.id, name = s.name } });
					return new FBResult(JsonSerializer.Serialize(new { data = data }), null);
				}
				if (parts[1] == "scores" && method == HttpMethod.POST && parts[0] == userId) {
					string value;
					long score;
					if (formData == null || !formData.TryGetValue("score", out value) || !long.TryParse(value, out score))
						return new FBResult(null, "Missing or bad score");
					StoreScore entry = store.scores.FirstOrDefault(s => s.id == userId);
					if (entry == null) {
						entry = new StoreScore { id = userId, name = store.user.name };
						store.scores.Add(entry);
					}
					entry.score = score;
					Save(store);
					return new FBResult("true", null);
				}
				if (parts[1] == "picture" && method == HttpMethod.GET) {
					int width = 50, height = 50;
					foreach (string pair in queryString.Split('&')) {
						string[] kv = pair.Split('=');
						if (kv.Length == 2 && kv[0] == "width")
							int.TryParse(kv[1], out width);
						else if (kv.Length == 2 && kv[0] == "height")
							int.TryParse(kv[1], out height);
					}
					FBResult picture = new FBResult("", null);
					picture.Texture = new UnityEngine.Texture2D(width, height);
					picture.Texture.name = "Picture_" + parts[0];
					return picture;
				}
			}
			return new FBResult(null, "Unsupported request: " + method + " " + query);
		}

		public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null) {
			Console.WriteLine("Facebook post: \"" + linkName + "\" caption=\"" + linkCaption + "\" description=\"" + linkDescription + "\" link=" + link + " picture=" + picture);
			if (callback != null)
				callback(new FBResult(JsonSerializer.Serialize(new { id = UserId + "_" + (++requestCount) }), null));
		}

		public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback) {
			List<string> picked = NextInvite;
			NextInvite = null;
			bool sent = picked != null && picked.Count > 0;
			Console.WriteLine("Facebook request dialog: \"" + title + "\" \"" + message + "\" -> " + (sent ? "sent to " + string.Join(", ", picked) : "cancelled"));
			string text = sent
				? JsonSerializer.Serialize(new { request = "request_" + (++requestCount), to = picked })
				: "{\"cancelled\":true}";
			if (callback != null)
				callback(new FBResult(text, null));
		}

		public static class AppEvents {
			public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) {
				string line = "Facebook app event: " + logEvent;
				if (valueToSum.HasValue)
					line += " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
				if (parameters != null) {
					foreach (KeyValuePair<string, object> p in parameters)
						line += " " + p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				}
				Console.WriteLine(line);
			}
		}

		// The store file: {"appId":"...","user":{"id":"...","name":"..."},"scores":[{"id":"...","name":"...","score":N}]}

		private static string StorePath {
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "facebook.json"); }
		}

		private static Store Load() {
			if (!File.Exists(StorePath)) {
				Store fresh = new Store { appId = "500", user = new StoreUser { id = "1000", name = "Me" }, scores = new List<StoreScore>() };
				Save(fresh);
				return fresh;
			}
			return JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath));
		}

		private static void Save(Store store) {
			Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
			File.WriteAllText(StorePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}
	}

	internal class Store {
		public string appId { get; set; }
		public StoreUser user { get; set; }
		public List<StoreScore> scores { get; set; }
	}

	internal class StoreUser {
		public string id { get; set; }
		public string name { get; set; }
	}

	internal class StoreScore {
		public string id { get; set; }
		public string name { get; set; }
		public long score { get; set; }
	}
}
