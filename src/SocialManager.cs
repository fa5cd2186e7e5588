/*
 * A singleton kept across scenes that links Facebook login, Parse leaderboard rows and Game Center
 * sign-in to the saved player data. Login runs ConnectFB, then FB.Init, then OnInit, then
 * OnLoggedIn, which fires the pending callback and starts FetchFBInfo. FetchFBInfo saves the
 * profile and calls UploadPlayerInfo, which syncs the high score with Parse. FetchFriendsInfo
 * chains a Facebook friends query into a Parse score query and caches the result for a set
 * interval. Parse continuations may run off the main thread, so any work on saved data is queued
 * back through Loom.QueueOnMainThread. Each stored callback is cleared before it runs, so it fires
 * at most once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ZenvaVio;

using Parse;

using Facebook;
using Facebook.MiniJSON;

using UnityEngine;

using System.Collections;
using System;
using System.Linq;

[RequireComponent(typeof(Loom))]
public class SocialManager : SingletonBehaviour<SocialManager>
{
	#region Constants
	public const string FB_PAGE_URL_APP = "fb://profile/100000000000000";
	public const string FB_PAGE_URL_WEB = "https://www.facebook.com/examplegamepage";

	/// <summary>
	/// Returns the app profile link when SystemUtils.IsFBInstalled reports true, and the web page
	/// otherwise.
	/// </summary>
	static public string FB_PAGE_URL
	{
		get
		{
			if (SystemUtils.IsFBInstalled())
			{
				return FB_PAGE_URL_APP;
			}
			else
			{
				return FB_PAGE_URL_WEB;
			}
		}
	}

	/// <summary>
	/// Broadcast through Messenger after the local high score is replaced by a higher or equal
	/// score from the server.
	/// </summary>
	public const string HIGHSCORE_UPDATED_EVENT = "highscore_updated";

	/// <summary>
	/// Selects up to 100 friend uids who also use the app, in random order.
	/// </summary>
	const string QUERY_FRIENDS_QUERY = "SELECT uid FROM user WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 = me()) AND is_app_user=1 ORDER BY rand() limit 100";
	#endregion
	#region Vars
	/// <summary>
	/// The cooldown in hours that CanClaimShareReward compares against the time since the last
	/// share.
	/// </summary>
	[SerializeField]
	int m_shareRewardIntervalInHours = 4;
	[SerializeField]
	int m_shareRewardAmount = 500;
	/// <summary>
	/// How long, in minutes, the saved friends list is reused before FetchFriendsInfo queries
	/// again.
	/// </summary>
	[SerializeField]
	int m_leaderboardRefreshIntervalInMinutes = 5;

	public int shareRewardAmount
	{
		get
		{
			return m_shareRewardAmount;
		}
		private set
		{
			m_shareRewardAmount = value;
		}
	}

	/// <summary>
	/// Hashed friend IDs from the most recent friends query, used as the filter for the Parse score
	/// query.
	/// </summary>
	List<string> m_friendIDs = null;

	/// <summary>
	/// Pending one-shot callbacks, copied and set to null before each call.
	/// </summary>
	Action<List<PlayerInfo>> m_fetchFriendsInfoCallback = null;
	Action<bool> m_loginCallback = null;
	Action<bool> m_loginGameCenterCallback = null;

	/// <summary>
	/// Set in OnInit after the first initialization. It gates PublishInstall, the resume event, and
	/// FetchFriendsInfo and DisconnectFB.
	/// </summary>
	bool m_initialized = false;

	// Cached player
	PlayerInfo m_cachedPlayer = new PlayerInfo();
	/// <summary>
	/// Reuses one PlayerInfo and overwrites it on every read. Name and picture come from the saved
	/// social player, falling back to "Me" and an empty URL when there is none, and the score comes
	/// from the saved high score. All callers share this object, so a later read changes values an
	/// earlier caller still holds.
	/// </summary>
	public PlayerInfo CachedPlayer
	{
		get
		{
			var player = SingletonBehaviour<PlayerPersistantData>.instance == null ? null : SingletonBehaviour<PlayerPersistantData>.instance.socialData.player;
			m_cachedPlayer.Name = player == null ? DEFAULT_PLAYER_NAME : player.Name;
			m_cachedPlayer.Score = PlayerPersistantData.GetInstanceOrCreate(string.Empty).highScore;
			m_cachedPlayer.PictureURL = player == null ? string.Empty : player.PictureURL;
			return m_cachedPlayer;
		}
	}

	/// <summary>
	/// Builds a new list on each call from the saved friends plus the local player, sorted by
	/// descending score. For example, scores 50, 120 and 80 come out as 120, 80, 50. List.Sort is
	/// not stable, so ties may come out in any order.
	/// </summary>
	public List<PlayerInfo> LeaderboardList
	{
		get
		{
			List<PlayerInfo> newList = new List<PlayerInfo>();
			var friends = PlayerPersistantData.GetInstanceOrCreate(string.Empty).socialData.friends;
			if (friends != null)
				newList.AddRange(friends);
			newList.Add(this.CachedPlayer);
			newList.Sort((PlayerInfo _p1, PlayerInfo _p2) =>
			             {
				if (_p1.Score > _p2.Score)
					return -1;
				else if (_p1.Score < _p2.Score)
					return 1;
				return 0;
			}
			             );
			return newList;
		}
	}
	#endregion
	#region Callbacks
	/// <summary>
	/// On resume only, and only after Facebook has been initialized, logs the app-activation event.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
		}
		else
		{
			// App resume
			if (m_initialized)
			{
				FB.AppEvents.LogEvent("fb_mobile_activate_app");
			}
		}
	}

	void Awake()
	{
		// Stop game objects from deletion when change scene
		GameObject.DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// A saved player means the user authorized Facebook before, so login is retried with no
	/// callback.
	/// </summary>
	void Start()
	{
		Debug.Log("SocialManager.Start HasAuthorizedFB = " + (HasAuthorizedFB() ? "true" : "false"));
		if (HasAuthorizedFB())
		{
			Debug.Log("Connecting to Facebook automatically.");
			// Automatically try log in
			ConnectFB(null);
		}
	}

	const string DEFAULT_PLAYER_NAME = "Me";

	public void ClearCallbacks()
	{
		m_loginCallback = null;
		m_fetchFriendsInfoCallback = null;
	}

	public void ClearGameCenterCallbacks()
	{
		m_loginGameCenterCallback = null;
	}
	#endregion

	public bool IsConnectedToFB()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// A saved social player counts as proof of an earlier authorization.
	/// PlayerPersistantData.instance is read without a null check, so the singleton must already
	/// exist.
	/// </summary>
	public bool HasAuthorizedFB()
	{
		PlayerInfo player = SingletonBehaviour<PlayerPersistantData>.instance.socialData.player;
		return null != player;
	}

	/// <summary>
	/// Replaces any pending login callback. FB.Init runs only on the first call, and later calls go
	/// straight to OnInit.
	/// </summary>
	public void ConnectFB(Action<bool> callback)
	{
		m_loginCallback = callback;

		if (!m_initialized)
		{
			FB.Init(OnInit, OnHideUnity, null);
		}
		else
		{
			OnInit();
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
	}

	/// <summary>
	/// PublishInstall is sent only on the first initialization. When a token is still alive, an
	/// empty FBResult with no error is passed, so OnLoggedIn takes the same success path as a fresh
	/// login.
	/// </summary>
	private void OnInit()
	{
		// Facebook analytics
		if (!m_initialized)
		{
			FB.PublishInstall(delegate (FBResult result)
			                  {
				if (result.Error != null)
				{
					Debug.Log(result.Error);
				}
				else
				{
					Debug.Log(result.Text);
				}
			}
			                 );
		}
		m_initialized = true;
		Debug.Log("Facebook initialized.");
		if (!FB.IsLoggedIn)
		{
			Debug.Log("Try logging in to Facebook.");
			FB.Login("", OnLoggedIn);
		}
		else
		{
			Debug.Log("Facebook access token still alive.");
			FBResult result = new FBResult(string.Empty, null);
			OnLoggedIn(result);
		}
	}

	/// <summary>
	/// Treats the result as a failure when it has an error or the SDK still reports logged out. The
	/// callback is copied and cleared before it is called, so a ConnectFB made from inside it can
	/// store a new callback without that one being wiped. Success continues with the profile fetch.
	/// </summary>
	void OnLoggedIn(FBResult result)
	{
		if (result.Error != null || !FB.IsLoggedIn)
		{
			Debug.Log("Facebook login error: " + result.Error);
			if (m_loginCallback != null)
			{
				var c = m_loginCallback;
				m_loginCallback = null;
				c(false);
			}
		}
		else if (FB.IsLoggedIn)
		{
			Debug.Log("Logged in to Facebook.");
			if (m_loginCallback != null)
			{
				var c = m_loginCallback;
				m_loginCallback = null;
				c(true);
			}

			FetchFBInfo();
		}
	}

	public void DisconnectFB()
	{
		if (!m_initialized || null == PlayerPersistantData.instance)
			return;

		FB.Logout();
		PlayerPersistantData.instance.socialData.DeletePlayerAccount();
	}

	/// <summary>
	/// Requests the id, name and a 128x128 picture. FBID is stored as a hash of FB.UserId, the same
	/// hashing used for fbid in Parse. The player is saved before UploadPlayerInfo runs, because
	/// the upload reads socialData.player.
	/// </summary>
	public void FetchFBInfo()
	{
		Debug.Log("Query player info from Facebook.");
		FB.API("/me?fields=id,name,picture.height(128).width(128)", HttpMethod.GET, (FBResult result) =>
		       {
			if (result.Error != null)
			{
				Debug.Log(result.Error);
			}
			else
			{
				Debug.Log("Saving player info from Facebook to PlayerPrefs.");
				// DeserializeJSONProfile stores the nested picture URL under "picture_url", which
				// is the key read below.
				var profile = Util.DeserializeJSONProfile(result.Text);
				PlayerPersistantData.instance.socialData.player = new PlayerInfo()
				{
					FBID = HashUtils.GetHashString(FB.UserId),
					Name = profile["name"],
					Score = PlayerPersistantData.instance.highScore,
					Distance = (int)(PlayerPersistantData.instance.distance),
					PictureURL = profile["picture_url"]
				};
				PlayerPersistantData.instance.socialData.Save();
				UploadPlayerInfo();
			}
		}
		                  , null);
	}

	/// <summary>
	/// Answers null immediately when Facebook is not initialized or not logged in. Unless
	/// forceRefresh is set, a recent cache is reused: with an interval of 5, a refresh 3 minutes
	/// ago returns the saved friends, while one 6 minutes ago queries again.
	/// </summary>
	public void FetchFriendsInfo(Action<List<PlayerInfo>> callback = null, bool forceRefresh = false)
	{
		if (!m_initialized || !FB.IsLoggedIn)
		{
			if (callback != null)
				callback(null);
			return;
		}

		if (null != PlayerPersistantData.instance && !forceRefresh)
		{
			double timeSinceRefreshInMinutes = PlayerPersistantData.instance.socialData.TimeSinceLastLeaderboardRefreshInMinutes;
			Debug.Log("Time since last leaderboard refresh = " + timeSinceRefreshInMinutes + " minutes.");
			if (timeSinceRefreshInMinutes < m_leaderboardRefreshIntervalInMinutes)
			{
				Debug.Log("Using cached friends info.");
				var friends = PlayerPersistantData.instance.socialData.friends;
				if (callback != null)
					callback(friends);
				return;
			}
		}

		// Only one fetch is tracked at a time, so a newer call replaces the stored callback and
		// the earlier caller is never answered.
		m_fetchFriendsInfoCallback = callback;
		string query = "/fql?q=" + WWW.EscapeURL(QUERY_FRIENDS_QUERY);

		Debug.Log("Query friends list from Facebook.");
		FB.API(query, HttpMethod.GET, (FBResult result) =>
		       {
			if (result.Error != null)
			{
				Debug.Log(result.Error);
				var c = m_fetchFriendsInfoCallback;
				m_fetchFriendsInfoCallback = null;
				if (c != null)
					c(null);
			}
			else
			{
				Debug.Log(result.Text);
				m_friendIDs = Util.DeserializeJSONFriends(result.Text);
				if (null != m_friendIDs)
				{
					// Friend IDs were hashed the same way as fbid, so they match the stored rows.
					// The query returns at most 50 rows, highest score first.
					var scoreQuery = new ParseQuery<PlayerInfo>().WhereContainedIn("fbid", m_friendIDs).OrderByDescending("score").Limit(50);
					Debug.Log("Fetching player scores from Parse.");
					scoreQuery.FindAsync().ContinueWith((Task<IEnumerable<PlayerInfo>> t) =>
					                                {
						// On failure friends is null. The callback still runs with null and the
						// cache is left as it was.
						var friends = t.IsFaulted ? null : t.Result.ToList();
						Debug.Log(t.IsFaulted ? t.Exception.Message : "Player scores downloaded. There are " + friends.Count + " Players.");
						// The cache and its timestamp are updated on the main thread, only on
						// success and only while a callback is still pending.
						Loom.QueueOnMainThread(() =>
						                       {
							if (m_fetchFriendsInfoCallback != null)
							{
								if (null != PlayerPersistantData.instance && null != friends)
								{
									PlayerPersistantData.instance.socialData.friends = friends;
									PlayerPersistantData.instance.socialData.SetLeaderboardRefreshTimeToNow();
								}

								var c = m_fetchFriendsInfoCallback;
								m_fetchFriendsInfoCallback = null;
								c(friends);
							}
						});
					});
				}
				else
				{
					Debug.Log("Failed to get friends.");
					Loom.QueueOnMainThread(() =>
					                       {
						if (m_fetchFriendsInfoCallback != null)
						{
							var c = m_fetchFriendsInfoCallback;
							m_fetchFriendsInfoCallback = null;
							c(null);
						}
					});
				}
			}
		}
		                  , null);
	}

	/// <summary>
	/// Looks up this player's Parse row by hashed Facebook ID. With no row, a new one is created
	/// from the local values. With a row, nothing happens unless the local high score differs from
	/// the last one uploaded; then the higher value wins. A higher local score is written to the
	/// server and recorded as uploaded, while an equal or higher server score replaces the local
	/// high score and raises HIGHSCORE_UPDATED_EVENT.
	/// </summary>
	public void UploadPlayerInfo()
	{
		if (null == PlayerPersistantData.instance)
			return;

		PlayerInfo playerInfo = PlayerPersistantData.instance.socialData.player;

		string fbid = FB.UserId;
		if (playerInfo == null)
		{
			Debug.Log("SocialManager.UploadPlayerInfo error: PlayerInfo has not been created in SocialData.");
			return;
		}

		// The continuations below use only these copies, or queue work back through Loom, when
		// they touch saved data.
		string fbName = playerInfo.Name;
		string pictureURL = playerInfo.PictureURL;
		string hashedId = HashUtils.GetHashString(fbid);
		int highscore = PlayerPersistantData.instance.highScore;
		int distance = (int)PlayerPersistantData.instance.distance;
		int lastHighscore = PlayerPersistantData.instance.socialData.lastHighscoreUploaded;
		// For example, a high score of 300 with 250 last uploaded goes on to compare against the
		// server, while 300 and 300 sends nothing.
		bool needUpdateHighscore = highscore != lastHighscore;

		ParseQuery<PlayerInfo> query = (new ParseQuery<PlayerInfo>()).WhereEqualTo("fbid", hashedId);

		Debug.Log("Uploading player info. highscore = " + highscore + ", last uploaded = " + lastHighscore);

		query.FindAsync().ContinueWith((Task<IEnumerable<PlayerInfo>> t) =>
		                               {
			if (t.IsFaulted)
			{
				Debug.Log(t.Exception.Message);
				return;
			}
			if (null == t.Result || t.Result.Count() == 0)
			{
				Debug.Log("Cant find existing player, create new object.");
				// Cant find exisitng player, create new obj.
				PlayerInfo newPlayerInfo = new PlayerInfo()
				{
					Name = fbName,
					Score = highscore,
					Distance = distance,
					PictureURL = pictureURL
				};
				// fbid is set by its backend key, so the new row matches the WhereEqualTo query on
				// later uploads.
				newPlayerInfo["fbid"] = hashedId;
				newPlayerInfo.SaveAsync().ContinueWith((Task s) =>
				                                   {
					Debug.Log(s.IsFaulted ? s.Exception.Message : "Score saved successfully.");
				}
				                                  );
			}
			else
			{
				Debug.Log("Found existing player. Need to update highscore? " + (needUpdateHighscore ? "YES" : "NO"));
				if (needUpdateHighscore)
				{
					PlayerInfo myInfo = t.Result.First();
					// Score on server is lower than local game, update is needed.
					if (highscore > myInfo.Score)
					{
						myInfo.Score = highscore;
						myInfo.Distance = distance;
						myInfo.PictureURL = pictureURL;
						myInfo.SaveAsync().ContinueWith((Task s) =>
						                                {
							if (s.IsFaulted)
							{
								Debug.Log(s.Exception.Message);
								return;
							}
							Debug.Log("Score updated successfully.");
							Loom.QueueOnMainThread(() =>
							                       {
								if (PlayerPersistantData.instance != null)
								{
									PlayerPersistantData.instance.socialData.lastHighscoreUploaded = highscore;
									PlayerPersistantData.instance.socialData.Save();
								}

							});
						}
						                               );
					}
					else
					{
						// The server score is equal or higher, so the local saved data is brought
						// in line with it on the main thread.
						Loom.QueueOnMainThread(() =>
						                       {
							if (PlayerPersistantData.instance != null)
							{
								PlayerPersistantData.instance.socialData.lastHighscoreUploaded = myInfo.Score;
								PlayerPersistantData.instance.socialData.Save();
								PlayerPersistantData.instance.highScore = myInfo.Score;
								PlayerPersistantData.instance.Save();
								Debug.Log("Saved existing highscore from server.");
								Messenger.Invoke(HIGHSCORE_UPDATED_EVENT);
							}
						});
					}
				}
			}
		}
			                             );
	}

	/// <summary>
	/// True once at least m_shareRewardIntervalInHours have passed. With 4, 3.5 hours gives false
	/// and 4.0 gives true. It reads PlayerPersistantData.instance without a null check.
	/// </summary>
	public bool CanClaimShareReward()
	{
		double timeSinceLastShare = PlayerPersistantData.instance.socialData.TimeSinceLastShareInHours();
		Debug.Log("TimeSinceLastShareInHours = " + timeSinceLastShare);
		return timeSinceLastShare >= m_shareRewardIntervalInHours;
	}

	/// <summary>
	/// Waits for the download to finish. The callback receives the texture only when there is no
	/// error; on failure the error is logged and the callback is not called.
	/// </summary>
	IEnumerator LoadPictureEnumerator(GameObject target, string url, LoadPictureCallback callback)
	{
		Debug.Log(url);
		WWW www = new WWW(url);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			if (callback != null)
			{
				callback(target, www.texture);
			}
		}
		else
		{
			Debug.LogWarning(www.error);
		}
	}

	public delegate void LoadPictureCallback(GameObject target, Texture texture);
	/// <summary>
	/// Does nothing for a null player or an empty picture URL. Otherwise it starts the download as
	/// a coroutine on this object.
	/// </summary>
	public void LoadPlayerPicture(GameObject target, PlayerInfo playerInfo, LoadPictureCallback callback)
	{
		if (null == playerInfo || string.IsNullOrEmpty(playerInfo.PictureURL))
		{
			return;
		}

		StartCoroutine(LoadPictureEnumerator(target, playerInfo.PictureURL, callback));
	}

	/// <summary>
	/// Replaces any pending Game Center callback. On success, the preference for automatic Game
	/// Center login is saved once. On failure, a miss is recorded. Either way, the stored callback
	/// then fires once with the result.
	/// </summary>
	public void LoginGameCenter(System.Action<bool> callback)
	{
		m_loginGameCenterCallback = callback;
		UnityEngine.Social.localUser.Authenticate((bool success) =>
		                                          {
			if (success)
			{
				Debug.Log("Authentication successful");
				string userInfo = "Username: " + Social.localUser.userName +
								  "\nUser ID: " + Social.localUser.id +
								  "\nIsUnderage: " + Social.localUser.underage;
				Debug.Log(userInfo);

				if (null != PlayerPersistantData.instance && !PlayerPersistantData.instance.socialData.HasPreferredGameCenterForever())
				{
					Debug.Log("Player preferred auto login game center.");
					PlayerPersistantData.instance.socialData.SetPreferGameCenterForever();
					PlayerPersistantData.instance.socialData.Save();
				}
			}
			else
			{
				Debug.Log("Authentication failed");
				if (null != PlayerPersistantData.instance)
				{
					PlayerPersistantData.instance.socialData.MissOutGameCenter();
					PlayerPersistantData.instance.socialData.Save();
				}
			}

			// Callback
			if (m_loginGameCenterCallback != null)
			{
				var c = m_loginGameCenterCallback;
				m_loginGameCenterCallback = null;
				c(success);
			}
		}
		                                         );
	}

	/// <summary>
	/// Convert.ToBoolean accepts "True" or "False" in any case and throws on other text. The parsed
	/// flag is forwarded to SystemUtils.
	/// </summary>
	void OnAndroidShareCallback(string result)
	{
		bool completed = Convert.ToBoolean(result);
		SystemUtils.OnAndroidShareCallback(completed);
	}

	/// <summary>
	/// Helpers that turn Graph API JSON, parsed with MiniJSON, into plain dictionaries, lists and
	/// strings.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Flattens a response shaped like {name, picture:{data:{url}}} into "name" and
		/// "picture_url" entries. Keys missing from the response are also missing from the result.
		/// </summary>
		public static Dictionary<string, string> DeserializeJSONProfile(string response)
		{
			var profile = Json.Deserialize(response) as Dictionary<string, object>;
			object temp;
			var dict = new Dictionary<string, string>();
			if (profile.TryGetValue("name", out temp))
			{
				dict["name"] = (string)(temp);
			}

			if (profile.TryGetValue("picture", out temp))
			{
				dict["picture_url"] = DeserializePictureURLObject(temp);
			}

			return dict;
		}

		/// <summary>
		/// Expects {data:[{uid:...}]} and returns the hashed uid strings in row order, or null when
		/// there is no "data" key.
		/// </summary>
		public static List<string> DeserializeJSONFriends(string response)
		{
			var dict = Json.Deserialize(response) as Dictionary<string, object>;
			object temp;
			if (dict.TryGetValue("data", out temp))
			{
				var rows = (List<object>)temp;
				List<string> friendIDs = new List<string>();
				foreach (Dictionary<string, object> row in rows)
				{
					string fbId = row["uid"] as string;
					string hashedID = HashUtils.GetHashString(fbId);
					friendIDs.Add(hashedID);
				}
				return friendIDs;
			}
			return null;
		}

		public static string DeserializePictureURLString(string response)
		{
			return DeserializePictureURLObject(Json.Deserialize(response));
		}

		/// <summary>
		/// Expects {data:{url}} and returns the url, or null when it is missing.
		/// </summary>
		public static string DeserializePictureURLObject(object pictureObj)
		{
			var picture = ((Dictionary<string, object>)pictureObj)["data"];
			object tempUrl;
			if (((Dictionary<string, object>)picture).TryGetValue("url", out tempUrl))
			{
				return (string)tempUrl;
			}
			return null;
		}

		/// <summary>
		/// Builds a relative Graph path. For example, fbId 42 with width 64 gives
		/// "/42/picture?g&amp;width=64&amp;redirect=false". q always ends with the redirect
		/// parameter, so the query part is always appended.
		/// </summary>
		public static string GetPictureURL(string fbId, int? width = null, int? height = null, string type = null)
		{
			string url = string.Format("/{0}/picture", fbId);
			string q = width != null ? "&width=" + width.ToString() : string.Empty;
			q += height != null ? "&height=" + height.ToString() : string.Empty;
			q += type != null ? "&type=" + type : string.Empty;
			q += "&redirect=false";

			if (q != string.Empty)
			{
				url = url + "?g" + q;
			}
			return url;
		}
	}
}
