// Stands in for the Facebook SDK (a sign-in service): answers login, /me and the friends FQL query from
// users and friendships the host or a test adds. Callbacks run at once, on the caller's thread. It stays a
// stand-in: a test may make the Graph calls answer with an error.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult _result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool _isUnityShown);

	public enum HttpMethod
	{
		GET
	}

	public class FBResult
	{
		public FBResult(string _text, string _error = null)
		{
			Text = _text;
			Error = _error;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
	}

	public static class FB
	{
		private static readonly Regex s_friendsQuery = new Regex(@"^SELECT uid FROM user WHERE uid IN \(SELECT uid2 FROM friend WHERE uid1 = me\(\)\) AND is_app_user=1 ORDER BY rand\(\) limit (\d+)$");
		private static readonly Dictionary<string, string[]> s_users = new Dictionary<string, string[]>();
		private static readonly Dictionary<string, List<string>> s_friends = new Dictionary<string, List<string>>();
		private static string s_userId;

		#region Host and test API
		// The user the next Login signs in as; null (or an unknown id) answers as cancelled.
		public static string loginAs { get; set; }

		// While set, every Graph call answers with this error.
		public static string apiError { get; set; }

		public static void AddUser(string _id, string _name, string _pictureUrl)
		{
			s_users[_id] = new string[] { _name, _pictureUrl };
		}

		public static void AddFriendship(string _a, string _b)
		{
			if (!FriendsOf(_a).Contains(_b))
			{
				FriendsOf(_a).Add(_b);
				FriendsOf(_b).Add(_a);
			}
		}

		public static void Reset()
		{
			s_users.Clear();
			s_friends.Clear();
			s_userId = null;
			loginAs = null;
			apiError = null;
		}

		private static List<string> FriendsOf(string _id)
		{
			List<string> list;
			if (!s_friends.TryGetValue(_id, out list)) { s_friends[_id] = list = new List<string>(); }
			return list;
		}
		#endregion

		public static bool IsLoggedIn
		{
			get { return null != s_userId; }
		}

		public static string UserId
		{
			get { return s_userId ?? string.Empty; }
		}

		/// <summary>
		/// This stub calls back at once and ignores _onHideUnity and _authResponse; the real SDK
		/// calls its hide-Unity callback when a Facebook dialog hides and reshows the game.
		/// </summary>
		public static void Init(InitDelegate _onInitComplete, HideUnityDelegate _onHideUnity = null, string _authResponse = null)
		{
			_onInitComplete();
		}

		// The answer carries no text: callers look at IsLoggedIn.
		public static void Login(string _scope = "", FacebookDelegate _callback = null)
		{
			// _scope is ignored and no dialog opens, whereas the real SDK asks the user to grant
			// the permissions _scope lists.
			if (null != loginAs && s_users.ContainsKey(loginAs)) { s_userId = loginAs; }
			if (null != _callback) { _callback(new FBResult(string.Empty)); }
		}

		public static void Logout()
		{
			s_userId = null;
		}

		public static void PublishInstall(FacebookDelegate _callback = null)
		{
			if (null != _callback) { _callback(new FBResult("true")); }
		}

		/// <summary>
		/// _method and _formData are ignored here; every query is answered from the in-memory
		/// users.
		/// </summary>
		public static void API(string _query, HttpMethod _method, FacebookDelegate _callback = null, Dictionary<string, string> _formData = null)
		{
			FBResult result = Answer(_query);
			if (null != _callback) { _callback(result); }
		}

		private static FBResult Answer(string _query)
		{
			if (!IsLoggedIn) { return new FBResult(string.Empty, "Not logged in"); }
			if (null != apiError) { return new FBResult(string.Empty, apiError); }
			if (_query.StartsWith("/me?fields="))
			{
				string[] user = s_users[s_userId];
				Dictionary<string, object> me = new Dictionary<string, object>();
				foreach (string field in _query.Substring(11).Split(','))
				{
					switch (field.Split('.')[0])
					{
					case "id": me["id"] = s_userId; break;
					case "name": me["name"] = user[0]; break;
					case "picture": me["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", user[1] } } } }; break;
					default: return new FBResult(string.Empty, "Unknown field: " + field);
					}
				}
				return new FBResult(JsonSerializer.Serialize(me));
			}
			Match m = _query.StartsWith("/fql?q=") ? s_friendsQuery.Match(Uri.UnescapeDataString(_query.Substring(7).Replace('+', ' '))) : Match.Empty;
			if (m.Success)
			{
				int limit = int.Parse(m.Groups[1].Value);
				List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
				foreach (string id in FriendsOf(s_userId))
				{
					if (rows.Count == limit) { break; }
					if (s_users.ContainsKey(id)) { rows.Add(new Dictionary<string, object> { { "uid", id } }); }
				}
				return new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "data", rows } }));
			}
			return new FBResult(string.Empty, "Unsupported request: " + _query);
		}

		public static class AppEvents
		{
			public static void LogEvent(string _logEvent)
			{
				// This only writes to the Unity log; the real SDK sends the event to Facebook's
				// app analytics.
				Debug.Log("FB.AppEvents.LogEvent " + _logEvent);
			}
		}
	}
}
