/*
 * Tests the Facebook login, the Parse leaderboard rows, friend-fetch caching, score upload, share
 * rewards, the Game Center preference and passing friends during a run. Me and Friend register the
 * user and scored friends, Login and Fetch go through SocialManager, and Deliver steps frames
 * until Parse's background answers reach the main thread. Picture files go in a fresh temp folder
 * per test instance, which Dispose removes. Age rewrites a saved timestamp and reloads the social
 * data, and the caching and share-interval tests rely on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook;
using Parse;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using ZenvaVio;

/// <summary>
/// Facebook, the Parse leaderboard, sharing, Game Center and the friends' kick-off balls, through the
/// scenes' buttons and SocialManager as SytemInit makes it. Parse answers off the main thread and Loom hands it back.
/// </summary>
public class SocialTests : GameTest, IDisposable
{
	/// <summary>
	/// A unique folder, made when the test instance is built, so picture files never collide
	/// between tests.
	/// </summary>
	readonly string m_pics = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "social-" + Guid.NewGuid().ToString("N"))).FullName;

	void IDisposable.Dispose()
	{
		// The base cleanup runs before the folder is deleted.
		Dispose();
		Directory.Delete(m_pics, true);
	}

#region Helpers
	/// <summary>A picture file for a player: WWW reads file paths.</summary>
	string Pic(string _id)
	{
		string path = Path.Combine(m_pics, _id);
		File.WriteAllBytes(path, new byte[] { 1 });
		return path;
	}

	static PlayerInfo ServerRow(string _id)
	{
		// Looks up the server row by hashed id and blocks on the query; the result is null if
		// there is no row.
		return new ParseQuery<PlayerInfo>().WhereEqualTo("fbid", HashUtils.GetHashString(_id)).FindAsync().Result.FirstOrDefault();
	}

	/// <summary>A Facebook friend of "me" who has played: a saved score on the server.</summary>
	void Friend(string _id, string _name, int _score)
	{
		Program.AddFriend("me", _id, _name, _score, Pic(_id));
	}

	/// <summary>The Facebook user who logs in.</summary>
	void Me()
	{
		FB.AddUser("me", "Max", Pic("me"));
		FB.loginAs = "me";
	}

	void Login()
	{
		Me();
		bool ok = false;
		// The callback must run before ConnectFB returns, since ok is asserted right after.
		SocialManager.instance.ConnectFB(r => ok = r);
		Assert.True(ok);
	}

	/// <summary>Steps frames, a millisecond apart, until Parse's answer has come through Loom.</summary>
	static void Deliver(Func<bool> _done)
	{
		// Up to 1000 frames, each with a 1 ms sleep, so Parse gets a second or more to answer.
		StepUntil(() => { System.Threading.Thread.Sleep(1); return _done(); }, 1000);
	}

	static List<string> Fetch()
	{
		List<PlayerInfo> got = null;
		SocialManager.instance.FetchFriendsInfo(l => got = l);
		Deliver(() => null != got);
		// Throws if the callback gave null, so it suits only fetches that should succeed.
		return got.Select(p => p.Name).ToList();
	}

	/// <summary>Moves a saved timestamp into the past and reloads the social data.</summary>
	static void Age(string _key, double _hours)
	{
		// Writes the time _hours ago in DateTime.ToBinary form; for example, 4/60 means four
		// minutes ago.
		PlayerPrefs.SetString(_key, DateTime.Now.AddHours(-_hours).ToBinary().ToString());
		PlayerPersistantData.instance.socialData.Load();
	}

	static bool Checked(UIButton _button)
	{
		// A button counts as checked when its first child's sprite is enabled.
		return _button.transform.GetChild(0).GetComponent<UISprite>().enabled;
	}

	static string TexName(UITexture _texture)
	{
		// Returns "-" for no texture, else the file name, which is the id Pic wrote.
		return null == _texture.mainTexture ? "-" : Path.GetFileName(_texture.mainTexture.name);
	}

	/// <summary>Presses a share button and runs the frame in which the share sheet opens; returns what it was given.</summary>
	static string OpenShare(UIButton _button, out ShareSNS _sheet)
	{
		Click(_button);
		_sheet = GameObject.Find("SharePopup(Clone)").GetComponent<ShareSNS>();
		// Keeps one frame's log and returns the text after the 8-character "[Share] " prefix;
		// throws if no such line appears.
		return Log(() => Engine.Step()).Split('\n').First(l => l.StartsWith("[Share] ")).Substring(8);
	}

	/// <summary>The share sheet's answer, as the host sends it; returns the mangoes it earned.</summary>
	static int Answer(bool _completed)
	{
		int before = PlayerPersistantData.instance.currency;
		// The result is sent as the string True or False, then a frame is stepped so the reward is
		// paid.
		SocialManager.instance.SendMessage("OnAndroidShareCallback", _completed ? "True" : "False");
		Engine.Step();
		return PlayerPersistantData.instance.currency - before;
	}

	/// <summary>Each row: rank, name, score, medal, picture; * marks the local player.</summary>
	static string Rows()
	{
		return string.Join("|", UnityEngine.Object.FindObjectOfType<LeaderboardView>().GetComponentsInChildren<LeaderboardItem>().Select(i =>
		{
			UISprite medal = Field<UISprite>(i, "m_medal");
			// The medal's sprite name is cut after its first 17 characters, leaving names such as
			// gold. A * marks a row whose background is (1, 0.8, 0, 1).
			return Field<UILabel>(i, "m_index").text + " " + Field<UILabel>(i, "m_name").text + " " + Field<UILabel>(i, "m_score").text
				+ " " + (medal.enabled ? medal.spriteName.Substring(17) : "-") + " " + TexName(Field<UITexture>(i, "m_picture"))
				+ (Field<UISprite>(i, "m_colorBg").color == new Color(1f, 0.8f, 0f, 1f) ? "*" : "");
		}));
	}
#endregion

	[Fact]
	public void SettingsConnectsFacebookStoresAndUploadsTheProfileThenDisconnects()
	{
		Boot();
		// The high score becomes the score in the uploaded server row.
		PlayerPersistantData.instance.highScore = 120;
		Me();
		Click(Button("Settings"));
		Engine.Step();
		UIButton fb = Button("Facebook");
		GameObject popup = fb.transform.parent.gameObject;
		Assert.False(Checked(fb));

		// One click logs in, stores the hashed id in prefs and uploads the row.
		Click(fb);
		Assert.True(FB.IsLoggedIn);
		Assert.True(Checked(fb));
		Assert.True(fb.isEnabled);
		PlayerInfo player = PlayerPersistantData.instance.socialData.player;
		Assert.Equal(new[] { HashUtils.GetHashString("me"), "Max", Pic("me") }, new[] { player.FBID, player.Name, player.PictureURL });
		Assert.Equal(player.FBID, PlayerPrefs.GetString("player.fbid"));
		PlayerInfo row = null;
		// The row exists only once Parse's save has come back.
		Deliver(() => null != (row = ServerRow("me")));
		Assert.Equal(new object[] { "Max", 120, Pic("me") }, new object[] { row.Name, row.Score, row.PictureURL });

		// A second click logs out and clears the player and the stored id.
		Click(fb);
		Assert.False(FB.IsLoggedIn);
		Assert.False(Checked(fb));
		Assert.Null(PlayerPersistantData.instance.socialData.player);
		Assert.False(SocialManager.instance.HasAuthorizedFB());
		Assert.Equal("", PlayerPrefs.GetString("player.fbid"));

		Click(Button("Close"));
		Engine.Step();
		// The popup is destroyed a frame after Close; == null on a destroyed object is true.
		Assert.True(popup == null);
		NoEngineErrors();
	}

	[Fact]
	public void GameCenterNoCountsAMissThreeHideItForGoodAndYesIsKeptForever()
	{
		Boot();
		PlayerPersistantData.SocialData data = PlayerPersistantData.instance.socialData;
		Click(Button("Settings"));
		Engine.Step();
		SNSSettings settings = UnityEngine.Object.FindObjectOfType<SNSSettings>();
		UIButton gc = Field<UIButton>(settings, "m_gameCenterButton");
		// Each No lowers prefer_gc by one, to 2, 1 and then 0. After a reload, 0 counts as missed
		// for good and the button hides.
		for (int i = 3; i > 0; i--)
		{
			Assert.False(data.HasMissedOutGameCenterForever());
			settings.OnGameCenterButtonPressed();
			Assert.Equal(i - 1, PlayerPrefs.GetInt("prefer_gc"));
			Assert.True(gc.isEnabled);
			Assert.False(Checked(gc));
		}
		data.Load();
		Assert.True(data.HasMissedOutGameCenterForever());
		Assert.False(gc.gameObject.activeSelf);

		// A yes stores int.MaxValue as the lasting preference.
		Engine.gameCenterAnswer = true;
		settings.OnGameCenterButtonPressed();
		Assert.True(data.HasPreferredGameCenterForever());
		Assert.Equal(int.MaxValue, PlayerPrefs.GetInt("prefer_gc"));
		Assert.True(Checked(gc));
		Assert.True(gc.isEnabled);
		NoEngineErrors();
	}

	[Fact]
	public void LeaderboardConnectsThenListsEachPlayerOnceByScoreWithRanksMedalsAndPictures()
	{
		Boot();
		Engine.Step();
		// Before login only the local row shows: rank 01, gold, no picture.
		Assert.Equal("01. Me 0 gold -*", Rows());
		PlayerPersistantData.instance.highScore = 150;
		Friend("a", "Ann", 100);
		Friend("b", "Bob", 300);
		Friend("c", "Cid", 200);
		// The top friend's score is saved a second time, yet the friend shows only once.
		Program.SaveScore("b", "Bob", 300, Pic("b"));
		Me();
		UIButton connect = Button("Connect");
		GameObject panel = connect.transform.parent.gameObject;

		Click(connect);
		// Rows are sorted by score with two-digit ranks, and medals go to the top three; the local
		// row takes its name from the login.
		string expected = "01. Bob 300 gold b|02. Cid 200 silver c|03. Max 150 bronze me*|04. Ann 100 - a";
		Deliver(() => Rows() == expected);
		Assert.True(panel == null);
		NoEngineErrors();
	}

	[Fact]
	public void LeaderboardWithoutAConnectButtonStillConnects()
	{
		Boot();
		Friend("a", "Ann", 100);
		Me();
		LeaderboardView view = UnityEngine.Object.FindObjectOfType<LeaderboardView>();
		// With no connect button set, the handler must still log in, fill the rows, remove the
		// panel and upload the player.
		Scenes.Set(view, "m_connectButton", null);
		view.OnFBConnectButton();
		Deliver(() => Rows() == "01. Ann 100 gold a|02. Max 0 silver me*");
		Assert.True(Field<UIWidget>(view, "m_connectPanel") == null);
		Assert.NotNull(ServerRow("me"));
		NoEngineErrors();
	}

	[Fact]
	public void FriendsComeByScoreAndStayCachedForFiveMinutes()
	{
		Boot();
		Friend("a", "Ann", 100);
		Friend("b", "Bob", 300);
		Login();
		Assert.Equal(new[] { "Bob", "Ann" }, Fetch());
		Friend("c", "Cid", 200);
		Assert.Equal(new[] { "Bob", "Ann" }, Fetch());
		// Four minutes old keeps the cached list; six minutes is past five, so the next fetch asks
		// again and adds the new friend in score order.
		Age("last_leaderboard_refresh_time", 4 / 60.0);
		Assert.Equal(new[] { "Bob", "Ann" }, Fetch());
		Age("last_leaderboard_refresh_time", 6 / 60.0);
		Assert.Equal(new[] { "Bob", "Cid", "Ann" }, Fetch());
		NoEngineErrors();
	}

	[Fact]
	public void AFetchThatFacebookOrParseFailsAnswersNullAndTheNextOneAsksAgain()
	{
		Boot();
		Friend("a", "Ann", 100);
		Login();
		Deliver(() => null != ServerRow("me"));
		int nulls = 0;
		// A Facebook API error makes the fetch answer null.
		FB.apiError = "The network is down";
		SocialManager.instance.FetchFriendsInfo(l => nulls += null == l ? 1 : 0);
		Deliver(() => 1 == nulls);
		FB.apiError = null;
		// A Parse failure also answers null and stores no friends; the next fetch asks again and
		// succeeds.
		ParseServer.failNextFind = true;
		SocialManager.instance.FetchFriendsInfo(l => nulls += null == l ? 1 : 0);
		Deliver(() => 2 == nulls);
		Assert.Null(PlayerPersistantData.instance.socialData.friends);
		Assert.Equal(new[] { "Ann" }, Fetch());
		NoEngineErrors();
	}

	[Fact]
	public void UploadRaisesTheServerScoreOrTakesAHigherServerScoreBack()
	{
		Boot();
		PlayerPersistantData data = PlayerPersistantData.instance;
		data.highScore = 100;
		Login();
		Deliver(() => null != ServerRow("me"));
		Assert.Equal(100, ServerRow("me").Score);

		data.highScore = 250;
		// A save that fails is not taken as uploaded, so the next upload tries again.
		ParseServer.failNextSave = true;
		SocialManager.instance.UploadPlayerInfo();
		// Waits until the failing save has been used, then a short sleep and two frames let its
		// result come back before checking.
		Deliver(() => !ParseServer.failNextSave);
		System.Threading.Thread.Sleep(20);
		Engine.Step(2);
		Assert.Equal(-1, data.socialData.lastHighscoreUploaded);
		SocialManager.instance.UploadPlayerInfo();
		Deliver(() => 250 == data.socialData.lastHighscoreUploaded);
		Assert.Equal(250, ServerRow("me").Score);

		// Another device has uploaded more.
		PlayerInfo row = ServerRow("me");
		row.Score = 400;
		row.SaveAsync().Wait();
		data.highScore = 300;
		int updates = 0;
		Action onUpdate = () => updates++;
		Messenger.Register(SocialManager.HIGHSCORE_UPDATED_EVENT, onUpdate);
		SocialManager.instance.UploadPlayerInfo();
		Deliver(() => 0 < updates);
		Messenger.Unregister(SocialManager.HIGHSCORE_UPDATED_EVENT, onUpdate);
		// The higher server score wins: highScore, the highscore pref and lastHighscoreUploaded
		// all become 400, with one update event.
		Assert.Equal(new[] { 400, 400, 400, 1 }, new[] { data.highScore, PlayerPrefs.GetInt("highscore"), data.socialData.lastHighscoreUploaded, updates });
		Assert.Equal(400, ServerRow("me").Score);
		NoEngineErrors();
	}

	[Fact]
	public void FriendShareSendsScoreAndLinkAndACompletedOnePaysWithAPopup()
	{
		Boot();
		PlayerPersistantData data = PlayerPersistantData.instance;
		data.highScore = 1234;
		Load(Scenes.CHARACTER_INFO);
		ShareRewardButton reward = UnityEngine.Object.FindObjectOfType<ShareRewardButton>();
		UILabel rewardLabel = Field<UILabel>(reward, "m_shareRewardLabel");
		Assert.Equal("Share and get 500 mangoes", rewardLabel.text);
		Assert.True(rewardLabel.gameObject.activeSelf);

		ShareSNS sheet;
		string message = OpenShare(Button("Share"), out sheet);
		string[] texts = { "", "_2", "_3", "_4", "_5" };
		// The message is one of five localized variants, formatted with the high score and the
		// share link.
		Assert.Contains(message, texts.Select(k => string.Format(Localization.instance.Get("MSG_SNS_SHARE_FRIEND" + k), 1234, "http://short.example/game2014")));
		Assert.True(data.socialData.didShareSNS);
		// A cancelled share pays nothing, clears the share flag and closes the sheet.
		Assert.Equal(0, Answer(false));
		Assert.False(data.socialData.didShareSNS);
		Assert.True(sheet == null);

		OpenShare(Button("ShareReward"), out sheet);
		// A completed share pays 500 and opens a reward popup closed with OK.
		Assert.Equal(500, Answer(true));
		Assert.Equal(500, PlayerPrefs.GetInt("mango"));
		Assert.False(PlayerPrefUtils.GetBool("did_share_sns", true));
		Assert.True(sheet == null);
		Assert.False(rewardLabel.gameObject.activeSelf);
		Assert.True(Field<UILabel>(reward, "m_shareLabel").gameObject.activeSelf);
		UIButton ok = Button("OK");
		GameObject popup = ok.transform.parent.gameObject;
		Click(ok);
		Engine.Step();
		Assert.True(popup == null);
		NoEngineErrors();
	}

	[Fact]
	public void FriendShareRewardIsPaidAtMostOncePerFourHours()
	{
		Boot();
		Load(Scenes.CHARACTER_INFO);
		UIButton share = Button("Share");
		ShareSNS sheet;
		int[] paid = new int[4];
		for (int i = 0; i < paid.Length; i++)
		{
			// The first share pays and the second, straight after, does not. At 3.9 hours the
			// third still does not; at 4.1 hours the fourth pays again.
			if (i > 1) { Age("last_share_time", i == 2 ? 3.9 : 4.1); }
			OpenShare(share, out sheet);
			paid[i] = Answer(true);
		}
		Assert.Equal(new[] { 500, 0, 0, 500 }, paid);
		NoEngineErrors();
	}

	[Fact]
	public void PassingFriendsMovesUpARankAFrameAndTheirBallPaysTheKickOffBonus()
	{
		Boot();
		Friend("a", "Ann", 3);
		Friend("c", "Cid", 6);
		Friend("b", "Bob", 500);
		Login();
		Fetch();
		Load(Scenes.GAMEPLAY, 1);
		FriendAvatar avatar = UnityEngine.Object.FindObjectOfType<FriendAvatar>();
		NotificationMessage note = UnityEngine.Object.FindObjectOfType<NotificationMessage>();
		KickOffBonusManager bonus = KickOffBonusManager.instance;
		UITexture picture = Field<UITexture>(avatar, "m_avatarTexture");
		// The first target is the lowest friend, whose picture is a.
		StepUntil(() => TexName(picture) == "a", 10);
		Assert.Equal(3, bonus.playerRank);
		Assert.True(avatar.gameObject.activeSelf);

		// A smash bonus takes the score past Ann and Cid at once.
		PlayerScore.instance.extra = 10;
		Engine.Step();
		Assert.Equal("Cid", bonus.targetInfo.Name);
		Engine.Step();
		Assert.Equal(new object[] { 1, "Bob" }, new object[] { bonus.playerRank, bonus.targetInfo.Name });
		StepUntil(() => TexName(picture) == "b", 5);

		KickOffBall ball = Field<KickOffBall>(bonus, "m_ball");
		Transform player = GameController.instance.player.transform;
		// A slower device: fewer frames to the ball's coin spot and through its 2 s.
		Engine.frameTime = 0.1f;
		StepUntil(() => ball.gameObject.activeSelf, 60);
		Assert.True(ball.transform.position.z > player.position.z);
		// The ball carries the picture of a passed friend.
		Assert.Equal("a", Path.GetFileName(Field<Renderer>(ball, "m_fbPicture").sharedMaterial.mainTexture.name));
		// Stands in for running up to the ball's coin spot.
		ball.transform.position = player.position;
		Engine.Step();
		// Touching the ball pays a kick-off bonus of 20.
		Assert.Equal(20, PlayerScore.instance.kickOffBonus);
		// 18 frames after the pickup the ball is still shown, and it hides within 4 more, around
		// the 2 s mark.
		Engine.Step(18);
		Assert.True(ball.gameObject.activeSelf);
		StepUntil(() => !ball.gameObject.activeSelf, 4);

		// Losing the last life gives RETRY, and both the notice and the avatar show the gap to the
		// top friend's 500.
		GamePlayAttribute.instance.life = 0;
		Engine.Step(2);
		Assert.Equal(GamePlayAttribute.GameState.RETRY, GamePlayAttribute.instance.gameState);
		int gap = 500 - PlayerScore.instance.currentScore;
		Assert.Equal("Only " + gap + " points to pass Bob!", Field<UILabel>(note, "m_messages").text);
		Assert.Equal(gap.ToString(), Field<UILabel>(avatar, "m_friendScore").text);
		NoEngineErrors();
	}
}
