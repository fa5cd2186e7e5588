// Stands in for the Facebook SDK (a sign-in service): answers login, /me and the friends FQL query from
// users and friendships the host or a test adds. Callbacks run at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		GET
	}

	public class FBResult
	{
		public FBResult(string text, string error = null)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
	}

	public static class FB
	{
		static readonly Regex s_friendsQuery = new Regex(@"^SELECT uid FROM user WHERE uid IN \(SELECT uid2 FROM friend WHERE uid1 = me\(\)\) AND is_app_user=1 ORDER BY rand\(\) limit (\d+)$");
		static readonly Dictionary<string, string[]> s_users = new Dictionary<string, string[]>();
		static readonly Dictionary<string, List<string>> s_friends = new Dictionary<string, List<string>>();
		static string s_userId;

		#region Host and test API
		// The user the next Login signs in as; null (or an unknown id) answers as cancelled.
		public static string loginAs { get; set; }

		public static void AddUser(string id, string name, string pictureUrl)
		{
			s_users[id] = new[] { name, pictureUrl };
		}

		public static void AddFriendship(string a, string b)
		{
			if (!FriendsOf(a).Contains(b))
			{
				FriendsOf(a).Add(b);
				FriendsOf(b).Add(a);
			}
		}

		public static void Reset()
		{
			s_users.Clear();
			s_friends.Clear();
			s_userId = null;
			loginAs = null;
		}

		static List<string> FriendsOf(string id)
		{
			List<string> list;
			if (!s_friends.TryGetValue(id, out list))
			{
				s_friends[id] = list = new List<string>();
			}
			return list;
		}
		#endregion

		public static bool IsLoggedIn
		{
			get { return s_userId != null; }
		}

		public static string UserId
		{
			get { return s_userId ?? string.Empty; }
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			onInitComplete();
		}

		public static void Login(string scope = "", FacebookDelegate callback = null)
		{
			if (loginAs != null && s_users.ContainsKey(loginAs))
			{
				s_userId = loginAs;
			}
			if (callback != null)
			{
				callback(new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "is_logged_in", IsLoggedIn }, { "user_id", UserId }, { "cancelled", !IsLoggedIn } })));
			}
		}

		public static void Logout()
		{
			s_userId = null;
		}

		public static void PublishInstall(FacebookDelegate callback = null)
		{
			if (callback != null)
			{
				callback(new FBResult("true"));
			}
		}

		public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
		{
			FBResult result = Answer(query);
			if (callback != null)
			{
				callback(result);
			}
		}

		static FBResult Answer(string query)
		{
			if (!IsLoggedIn)
			{
				return new FBResult(string.Empty, "An active access token must be used to query information about the current user.");
			}
			if (query.StartsWith("/me?fields="))
			{
				string[] user = s_users[s_userId];
				var me = new Dictionary<string, object>();
				foreach (string field in query.Substring(11).Split(','))
				{
					switch (field.Split('.')[0])
					{
					case "id": me["id"] = s_userId; break;
					case "name": me["name"] = user[0]; break;
					case "picture": me["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", user[1] }, { "is_silhouette", false } } } }; break;
					default: return new FBResult(string.Empty, "(#100) Tried accessing nonexisting field (" + field + ")");
					}
				}
				return new FBResult(JsonSerializer.Serialize(me));
			}
			Match m = query.StartsWith("/fql?q=") ? s_friendsQuery.Match(Uri.UnescapeDataString(query.Substring(7).Replace('+', ' '))) : Match.Empty;
			if (m.Success)
			{
				var rows = FriendsOf(s_userId).Where(s_users.ContainsKey).Take(int.Parse(m.Groups[1].Value))
					.Select(id => new Dictionary<string, object> { { "uid", id } }).ToList();
				return new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "data", rows } }));
			}
			return new FBResult(string.Empty, "Unsupported request: " + query);
		}

		public static class AppEvents
		{
			public static void LogEvent(string logEvent)
			{
				Debug.Log("FB.AppEvents.LogEvent " + logEvent);
			}
		}
	}
}
