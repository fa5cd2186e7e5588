using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook;
using Parse;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using ZenvaVio;

/// <summary>
/// Facebook, the Parse leaderboard, sharing, Game Center and the friends' kick-off balls, through
/// SocialManager as SytemInit makes it. Parse answers off the main thread and Loom hands it back.
/// </summary>
public class SocialTests : GameTest, IDisposable
{
	static readonly Color s_playerColor = new Color(1f, 0f, 0f, 1f);
	readonly string m_pics = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "social-" + Guid.NewGuid().ToString("N"))).FullName;

	void IDisposable.Dispose()
	{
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

	static void Row(string _id, string _name, int _score, string _pic)
	{
		new PlayerInfo { FBID = HashUtils.GetHashString(_id), Name = _name, Score = _score, PictureURL = _pic }.SaveAsync().Wait();
	}

	static PlayerInfo ServerRow(string _id)
	{
		return new ParseQuery<PlayerInfo>().WhereEqualTo("fbid", HashUtils.GetHashString(_id)).FindAsync().Result.FirstOrDefault();
	}

	/// <summary>A Facebook friend of "me" who has played: a saved score on the server.</summary>
	void Friend(string _id, string _name, int _score)
	{
		FB.AddUser(_id, _name, Pic(_id));
		FB.AddFriendship("me", _id);
		Row(_id, _name, _score, Pic(_id));
	}

	void Login()
	{
		FB.AddUser("me", "Max", Pic("me"));
		FB.loginAs = "me";
		bool ok = false;
		SocialManager.instance.ConnectFB(r => ok = r);
		Assert.True(ok);
	}

	/// <summary>Steps frames, a millisecond apart, until Parse's answer has come through Loom.</summary>
	static void Deliver(Func<bool> _done)
	{
		StepUntil(() => { System.Threading.Thread.Sleep(1); return _done(); }, 1000);
	}

	static List<string> Fetch()
	{
		List<PlayerInfo> got = null;
		SocialManager.instance.FetchFriendsInfo(l => got = l);
		Deliver(() => null != got);
		return got.Select(p => p.Name).ToList();
	}

	/// <summary>Moves a saved timestamp into the past and reloads the social data.</summary>
	static void Age(string _key, double _hours)
	{
		PlayerPrefs.SetString(_key, DateTime.Now.AddHours(-_hours).ToBinary().ToString());
		PlayerPersistantData.instance.socialData.Load();
	}

	/// <summary>A new object under _parent (a prefab's child when _parent is a prefab).</summary>
	static T Child<T>(Transform _parent, string _name) where T : Component
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent;
		return go.AddComponent<T>();
	}

	static UIButton Wire(Component _at, MonoBehaviour _target, string _method = "OnPressed")
	{
		UIButton button = _at.gameObject.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(_target, _method));
		return button;
	}

	static string TexName(UITexture _texture)
	{
		return null == _texture.mainTexture ? "-" : Path.GetFileName(_texture.mainTexture.name);
	}

	/// <summary>A button whose first child is its checkmark, as SNSSettings expects.</summary>
	static UIButton CheckButton(Transform _parent, string _name, SNSSettings _settings, string _method)
	{
		UIButton button = Wire(Child<UIWidget>(_parent, _name), _settings, _method);
		Child<UISprite>(button.transform, "Check");
		return button;
	}

	static bool Checked(UIButton _button)
	{
		return _button.transform.GetChild(0).GetComponent<UISprite>().enabled;
	}

	static SNSSettings Settings(out UIButton _facebook, out UIButton _gameCenter)
	{
		SNSSettings settings = null;
		UIButton fb = null, gc = null;
		Engine.Build(() =>
		{
			settings = new GameObject("SNSSettings").AddComponent<SNSSettings>();
			fb = CheckButton(settings.transform, "Facebook", settings, "OnFacebookButtonPressed");
			gc = CheckButton(settings.transform, "GameCenter", settings, "OnGameCenterButtonPressed");
			Scenes.Set(settings, "m_facebookButton", fb, "m_gameCenterButton", gc);
		});
		_facebook = fb;
		_gameCenter = gc;
		return settings;
	}

	static Popup PopupPrefab(string _name)
	{
		Popup popup = Engine.Prefab(_name).AddComponent<Popup>();
		return Scenes.Set(popup, "m_cancelButton", Child<UIButton>(popup.transform, "Close"));
	}

	/// <summary>ShareButton, ShareRewardButton and SNSButton on one screen; the share popup shares with friends.</summary>
	static UIButton[] ShareScreen(out ShareRewardButton _reward)
	{
		Popup share = PopupPrefab("SharePopup");
		share.gameObject.AddComponent<UIPanel>();
		Scenes.Set(share.gameObject.AddComponent<ShareSNS>(), "m_rewardPopupPrefab", PopupPrefab("ShareReward"),
			"m_messageType", Enum.Parse(typeof(ShareSNS).GetNestedType("MessageType", BindingFlags.NonPublic), "SHARE_FRIEND"));
		Popup sns = PopupPrefab("SNSPopup");
		UIButton[] buttons = new UIButton[3];
		ShareRewardButton reward = null;
		Engine.Build(() =>
		{
			Transform ui = new GameObject("UI").transform;
			ShareButton button = Scenes.Set(Child<ShareButton>(ui, "Share"), "m_sharePopupPrefab", share);
			buttons[0] = Wire(button, button);
			reward = Child<ShareRewardButton>(ui, "ShareReward");
			Transform t = reward.transform;
			UILabel label = Child<UILabel>(t, "RewardLabel");
			label.gameObject.AddComponent<UILocalize>().key = "LBL_SHARE_REWARD";
			Scenes.Set(reward, "m_localize", label.GetComponent<UILocalize>(), "m_shareLabel", Child<UILabel>(t, "Label"),
				"m_shareRewardLabel", label, "m_shareRewardIcon", Child<UISprite>(t, "Icon"), "m_sharePopupPrefab", share);
			buttons[1] = Wire(reward, reward);
			SNSButton snsButton = Scenes.Set(Child<SNSButton>(ui, "SNS"), "m_popupPrefab", sns);
			buttons[2] = Wire(snsButton, snsButton);
		});
		_reward = reward;
		return buttons;
	}

	/// <summary>Presses a share button and runs the frame in which the share sheet opens; returns what it was given.</summary>
	static string OpenShare(UIButton _button, out ShareSNS _sheet)
	{
		Click(_button);
		_sheet = GameObject.Find("SharePopup(Clone)").GetComponent<ShareSNS>();
		return Log(() => Engine.Step()).Split('\n').First(l => l.StartsWith("[Share] ")).Substring(8);
	}

	/// <summary>The share sheet's answer, as the host sends it; returns the mangoes it earned.</summary>
	static int Answer(bool _completed)
	{
		int before = PlayerPersistantData.instance.currency;
		SocialManager.instance.SendMessage("OnAndroidShareCallback", _completed ? "True" : "False");
		Engine.Step();
		return PlayerPersistantData.instance.currency - before;
	}

	/// <summary>Each row: rank, name, score, medal, picture; * marks the local player.</summary>
	static string Rows(UIGrid _grid)
	{
		return string.Join("|", _grid.GetComponentsInChildren<LeaderboardItem>().Select(i =>
		{
			UISprite medal = Field<UISprite>(i, "m_medal");
			return Field<UILabel>(i, "m_index").text + " " + Field<UILabel>(i, "m_name").text + " " + Field<UILabel>(i, "m_score").text
				+ " " + (medal.enabled ? medal.spriteName.Substring(17) : "-") + " " + TexName(Field<UITexture>(i, "m_picture"))
				+ (Field<UISprite>(i, "m_colorBg").color == s_playerColor ? "*" : "");
		}));
	}
#endregion

	[Fact]
	public void SNSSettingsConnectsFacebookStoresAndUploadsTheProfileThenDisconnects()
	{
		Boot();
		PlayerPersistantData.instance.highScore = 120;
		FB.AddUser("me", "Ann", Pic("me"));
		FB.loginAs = "me";
		UIButton fb, gc;
		Settings(out fb, out gc);
		Engine.Step();
		Assert.False(Checked(fb));

		Click(fb);
		Assert.True(FB.IsLoggedIn);
		Assert.True(Checked(fb));
		Assert.True(fb.isEnabled);
		PlayerInfo player = PlayerPersistantData.instance.socialData.player;
		Assert.Equal(new[] { HashUtils.GetHashString("me"), "Ann", Pic("me") }, new[] { player.FBID, player.Name, player.PictureURL });
		Assert.Equal(player.FBID, PlayerPrefs.GetString("player.fbid"));
		PlayerInfo row = null;
		Deliver(() => null != (row = ServerRow("me")));
		Assert.Equal(new object[] { "Ann", 120, Pic("me") }, new object[] { row.Name, row.Score, row.PictureURL });

		Click(fb);
		Assert.False(FB.IsLoggedIn);
		Assert.False(Checked(fb));
		Assert.Null(PlayerPersistantData.instance.socialData.player);
		Assert.False(SocialManager.instance.HasAuthorizedFB());
		Assert.Equal("", PlayerPrefs.GetString("player.fbid"));
		NoEngineErrors();
	}

	[Fact]
	public void GameCenterNoCountsAMissThreeHideItForGoodAndYesIsKeptForever()
	{
		Boot();
		PlayerPersistantData.SocialData data = PlayerPersistantData.instance.socialData;
		UIButton fb, gc;
		SNSSettings settings = Settings(out fb, out gc);
		Engine.Step();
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
		PlayerPersistantData.instance.highScore = 150;
		Friend("a", "Ann", 100);
		Friend("b", "Bob", 300);
		Friend("c", "Cid", 200);
		Row("b", "Bob", 300, Pic("b"));
		FB.AddUser("me", "Max", Pic("me"));
		FB.loginAs = "me";
		LeaderboardItem item = Engine.Prefab("LeaderboardItem").AddComponent<LeaderboardItem>();
		Transform t = item.transform;
		Scenes.Set(item, "m_name", Child<UILabel>(t, "Name"), "m_index", Child<UILabel>(t, "Index"), "m_medal", Child<UISprite>(t, "Medal"),
			"m_score", Child<UILabel>(t, "Score"), "m_picture", Child<UITexture>(t, "Picture"), "m_colorBg", Child<UISprite>(t, "Bg"),
			"m_normalColor", Color.white, "m_playerColor", s_playerColor);
		UIGrid grid = null;
		UIWidget panel = null;
		UIButton connect = null;
		Engine.Build(() =>
		{
			LeaderboardView view = new GameObject("Leaderboard").AddComponent<LeaderboardView>();
			UIScrollView scroll = Child<UIScrollView>(view.transform, "ScrollView");
			grid = Child<UIGrid>(scroll.transform, "Grid");
			grid.cellHeight = 100f;
			panel = Child<UIWidget>(view.transform, "ConnectPanel");
			connect = Wire(Child<UIWidget>(panel.transform, "Connect"), view, "OnFBConnectButton");
			Scenes.Set(view, "m_itemPrefab", item, "m_itemRoot", grid, "m_scrollViewPanel", scroll, "m_connectPanel", panel, "m_connectButton", connect);
		});
		Engine.Step(2);
		Assert.Equal("01. Me 150 gold -*", Rows(grid));

		Click(connect);
		string expected = "01. Bob 300 gold b|02. Cid 200 silver c|03. Max 150 bronze me*|04. Ann 100 - a";
		Deliver(() => Rows(grid) == expected);
		Assert.True(panel == null);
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
		Age("last_leaderboard_refresh_time", 4 / 60.0);
		Assert.Equal(new[] { "Bob", "Ann" }, Fetch());
		Age("last_leaderboard_refresh_time", 6 / 60.0);
		Assert.Equal(new[] { "Bob", "Cid", "Ann" }, Fetch());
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
		ShareRewardButton reward;
		UIButton[] buttons = ShareScreen(out reward);
		Engine.Step();
		UILabel rewardLabel = Field<UILabel>(reward, "m_shareRewardLabel");
		Assert.Equal("Share and get 500 mangoes", rewardLabel.text);
		Assert.True(rewardLabel.gameObject.activeSelf);

		ShareSNS sheet;
		string message = OpenShare(buttons[0], out sheet);
		string[] texts = { "", "_2", "_3", "_4", "_5" };
		Assert.Contains(message, texts.Select(k => string.Format(Localization.instance.Get("MSG_SNS_SHARE_FRIEND" + k), 1234, "http://short.example/game2014")));
		Assert.True(data.socialData.didShareSNS);
		Assert.Equal(0, Answer(false));
		Assert.False(data.socialData.didShareSNS);
		Assert.True(sheet == null);

		OpenShare(buttons[1], out sheet);
		Assert.Equal(500, Answer(true));
		Assert.Equal(500, PlayerPrefs.GetInt("mango"));
		Assert.False(PlayerPrefUtils.GetBool("did_share_sns", true));
		Assert.True(sheet == null);
		Assert.False(rewardLabel.gameObject.activeSelf);
		Assert.True(Field<UILabel>(reward, "m_shareLabel").gameObject.activeSelf);
		GameObject popup = GameObject.Find("ShareReward(Clone)");
		Click(popup.transform.GetChild(0).GetComponent<UIButton>());
		Engine.Step();
		Assert.True(popup == null);

		Click(buttons[2]);
		popup = GameObject.Find("SNSPopup(Clone)");
		Click(popup.transform.GetChild(0).GetComponent<UIButton>());
		Engine.Step();
		Assert.True(popup == null);
		NoEngineErrors();
	}

	[Fact]
	public void FriendShareRewardIsPaidAtMostOncePerFourHours()
	{
		Boot();
		ShareRewardButton reward;
		UIButton share = ShareScreen(out reward)[0];
		ShareSNS sheet;
		int[] paid = new int[4];
		for (int i = 0; i < paid.Length; i++)
		{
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
		Assert.Equal("a", Path.GetFileName(Field<Renderer>(ball, "m_fbPicture").sharedMaterial.mainTexture.name));
		// Stands in for running up to the ball's coin spot.
		ball.transform.position = player.position;
		Engine.Step();
		Assert.Equal(20, PlayerScore.instance.kickOffBonus);
		Engine.Step(18);
		Assert.True(ball.gameObject.activeSelf);
		StepUntil(() => !ball.gameObject.activeSelf, 4);

		GamePlayAttribute.instance.life = 0;
		Engine.Step(2);
		Assert.Equal(GamePlayAttribute.GameState.RETRY, GamePlayAttribute.instance.gameState);
		int gap = 500 - PlayerScore.instance.currentScore;
		Assert.Equal("Only " + gap + " points to pass Bob!", Field<UILabel>(note, "m_messages").text);
		Assert.Equal(gap.ToString(), Field<UILabel>(avatar, "m_friendScore").text);
		NoEngineErrors();
	}
}
