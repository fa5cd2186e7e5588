using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;

/// <summary>
/// The game's start, doing Unity's part: puts the accounts of Accounts.txt into the Facebook and
/// Parse stand-ins, loads the boot scene and runs 30 frames a second. Keys: A/D/W/S move, P pause,
/// Enter presses the open popup's confirm button (or Play), Esc the back key, Tab prints the screen
/// and a digit presses that button of its list, Y/N answer the share sheet, F sends the app to the
/// background and back, Q quits. Piped input is read one character a frame without waiting (any
/// other character is an idle frame); an Enter typed while a scene boots or loads waits for it.
/// --frames N stops after N frames, --log shows the engine's log.
/// </summary>
public static class Program
{
	public static int Main(string[] _args)
	{
		int frames = int.MaxValue;
		int index = Array.IndexOf(_args, "--frames");
		if (index >= 0 && index + 1 < _args.Length) { frames = int.Parse(_args[index + 1]); }
		Engine.mute = Array.IndexOf(_args, "--log") < 0;
		bool piped = Console.IsInputRedirected;

		Engine.prefsPath = Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt");
		AddAccounts(Path.Combine(AppContext.BaseDirectory, "Accounts.txt"));
		Scenes.Register();
		Application.LoadLevel(Scenes.BOOT);

		Stopwatch clock = Stopwatch.StartNew();
		KeyCode held = KeyCode.None;
		bool enter = false;
		int errors = 0;
		for (int frame = 1; frame <= frames; frame++)
		{
			if (KeyCode.None != held) { Engine.SetKey(held, false); held = KeyCode.None; }
			if (!enter)
			{
				char c = ReadKey(piped);
				enter = '\n' == c;
				held = Key(c);
				if ('q' == c) { break; }
				if ('p' == c) { Press(UnityEngine.Object.FindObjectOfType<PauseButton>()); }
				if ('\t' == c) { PrintScreen(); }
				int pick = (c - '0' + 9) % 10;
				if (char.IsDigit(c) && pick < s_listed.Count) { Press(s_listed[pick]); }
				if (('y' == c || 'n' == c) && null != SocialManager.instance) { SocialManager.instance.SendMessage("OnAndroidShareCallback", 'y' == c ? "True" : "False"); }
				if ('f' == c) { SendToBackgroundAndBack(); }
				if (KeyCode.None != held) { Engine.SetKey(held, true); }
			}
			if (enter) { Engine.SetKey(held = KeyCode.Return, true); }

			string scene = Application.loadedLevelName;
			Engine.Step();
			bool loaded = scene != Application.loadedLevelName;

			// Like a tap: the key is down during the frame, the click comes at its end. A scene
			// that is booting or has just loaded takes no click yet.
			if (enter && !loaded && Scenes.BOOT != scene) { enter = false; Press(ConfirmButton()); }
			for (; errors < Engine.exceptions.Count; errors++) { Console.WriteLine("! " + Engine.exceptions[errors].Message); }
			if (0 == frame % 30) { Console.WriteLine(Status(frame)); }
			if (!piped)
			{
				int wait = (int)(frame * Engine.frameTime * 1000f - clock.ElapsedMilliseconds);
				if (wait > 0) { Thread.Sleep(wait); }
			}
		}
		// Quitting destroys the scene, as Unity does (the achievements save in OnDestroy).
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if (null != go && null == go.transform.parent) { UnityEngine.Object.DestroyImmediate(go); }
		}
		PlayerPrefs.Save();
		return 0;
	}

	static char ReadKey(bool _piped)
	{
		if (_piped)
		{
			int c = Console.In.Read();
			return c < 0 ? '\0' : char.ToLowerInvariant((char)c);
		}
		if (!Console.KeyAvailable) { return '\0'; }
		ConsoleKeyInfo key = Console.ReadKey(true);
		if (ConsoleKey.Enter == key.Key) { return '\n'; }
		if (ConsoleKey.Tab == key.Key) { return '\t'; }
		return ConsoleKey.Escape == key.Key ? '\x1b' : char.ToLowerInvariant(key.KeyChar);
	}

	static KeyCode Key(char _c)
	{
		switch (_c)
		{
		case 'a': return KeyCode.A;
		case 'd': return KeyCode.D;
		case 'w': return KeyCode.W;
		case 's': return KeyCode.S;
		case '\x1b': return KeyCode.Escape;
		}
		return KeyCode.None;
	}

	/// <summary>
	/// As a tap in NGUI: pressed, released, then clicked.
	/// </summary>
	static void Press(Component _button)
	{
		if (null == _button) { return; }
		_button.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		_button.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		_button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The buttons of the last printed screen: the digit n presses the nth (0 the tenth).
	/// </summary>
	static readonly List<UIButton> s_listed = new List<UIButton>();

	/// <summary>
	/// Prints the text of each active label (a line for the labels of one parent), then numbers the
	/// active enabled buttons, those of the open popups first.
	/// </summary>
	static void PrintScreen()
	{
		Transform parent = null;
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (!label.gameObject.activeInHierarchy || string.IsNullOrEmpty(label.text)) { continue; }
			Console.Write((parent == label.transform.parent ? " | " : "\n  ") + label.text);
			parent = label.transform.parent;
		}
		Console.WriteLine();
		s_listed.Clear();
		// Child popups (made after their parents) first.
		Popup[] popups = UnityEngine.Object.FindObjectsOfType<Popup>();
		for (int i = popups.Length - 1; i >= 0; i--) { List(popups[i].GetComponentsInChildren<UIButton>()); }
		List(UnityEngine.Object.FindObjectsOfType<UIButton>());
		for (int i = 0; i < s_listed.Count; i++) { Console.WriteLine("  " + (i + 1) % 10 + " " + PlaceOf(s_listed[i].transform)); }
	}

	/// <summary>
	/// A button's place on the screen, e.g. Glider/Upgrade/Button (clones and the UI root unnamed).
	/// </summary>
	static string PlaceOf(Transform _t)
	{
		string name = _t.name.Replace("(Clone)", string.Empty);
		return null == _t.parent || "UI Root" == _t.parent.name ? name : PlaceOf(_t.parent) + "/" + name;
	}

	static void List(UIButton[] _buttons)
	{
		foreach (UIButton button in _buttons)
		{
			if (button.gameObject.activeInHierarchy && button.isEnabled && !s_listed.Contains(button)) { s_listed.Add(button); }
		}
	}

	/// <summary>
	/// What a phone sends when the game goes to the background and comes back.
	/// </summary>
	static void SendToBackgroundAndBack()
	{
		Engine.Send("OnApplicationFocus", false);
		Engine.Send("OnApplicationPause", true);
		Engine.Send("OnApplicationPause", false);
		Engine.Send("OnApplicationFocus", true);
	}

	/// <summary>
	/// Puts the accounts a host would have into the stand-ins: the first line is the Facebook user
	/// the example logs in as, each other line a friend who has played, with the high score saved
	/// on the server. Every picture is the blank Avatar.png.
	/// </summary>
	public static void AddAccounts(string _path)
	{
		string picture = Path.Combine(AppContext.BaseDirectory, "Avatar.png");
		foreach (string line in File.ReadAllLines(_path))
		{
			if (line.StartsWith("#") || 0 == line.Trim().Length) { continue; }
			string[] fields = line.Split('\t');
			if (null == Facebook.FB.loginAs)
			{
				Facebook.FB.AddUser(fields[0], fields[1], picture);
				Facebook.FB.loginAs = fields[0];
			}
			else
			{
				AddFriend(Facebook.FB.loginAs, fields[0], fields[1], int.Parse(fields[2]), picture);
			}
		}
	}

	/// <summary>
	/// A Facebook friend of _of who has played: their high score saved on the server.
	/// </summary>
	public static void AddFriend(string _of, string _id, string _name, int _score, string _picture)
	{
		Facebook.FB.AddUser(_id, _name, _picture);
		Facebook.FB.AddFriendship(_of, _id);
		SaveScore(_id, _name, _score, _picture);
	}

	/// <summary>
	/// A player's row on the server, under their hashed Facebook id as the game stores it.
	/// </summary>
	public static void SaveScore(string _id, string _name, int _score, string _picture)
	{
		new PlayerInfo { FBID = HashUtils.GetHashString(_id), Name = _name, Score = _score, PictureURL = _picture }.SaveAsync().Wait();
	}

	/// <summary>
	/// The confirm button (or the only button) of the open popup whose child popups are closed,
	/// else the scene's Play button.
	/// </summary>
	static UIButton ConfirmButton()
	{
		foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
		{
			if (Array.Exists(popup.children, _child => _child.gameObject.activeInHierarchy)) { continue; }
			foreach (string field in new string[] { "m_confirmButton", "m_cancelButton", "m_denyButton" })
			{
				UIButton button = Scenes.Get(popup, field) as UIButton;
				if (null != button && button.gameObject.activeInHierarchy) { return button; }
			}
		}
		GameObject play = GameObject.Find("Play");
		return null == play ? null : play.GetComponent<UIButton>();
	}

	static string Status(int _frame)
	{
		GamePlayAttribute data = GamePlayAttribute.instance;
		PlayerScore score = PlayerScore.instance;
		PlayerPersistantData info = PlayerPersistantData.instance;
		bool run = null != data && null != score;
		return string.Format("{0,6:0.0}s {1,-13} state={2,-6} distance={3,5} score={4,5} mangoes={5,3} lives={6} currency={7}",
			_frame * Engine.frameTime, Application.loadedLevelName, run ? data.gameState.ToString() : "-",
			run ? ((int)score.distance).ToString() : "-", run ? score.currentScore.ToString() : "-",
			run ? data.mango.ToString() : "-", run ? data.life.ToString() : "-", null == info ? "-" : info.currency.ToString()) + Steering();
	}

	/// <summary>
	/// During a run: the player's lane, the time scales (Unity's and the speed-up's), the item
	/// running, the nearest obstacle and the nearest other object (an item, a friend's ball) ahead.
	/// </summary>
	static string Steering()
	{
		Player player = null == GameController.instance ? null : GameController.instance.player;
		if (null == player || null == GamePlayAttribute.instance) { return string.Empty; }
		string item = "-";
		foreach (ItemBehaviour effect in UnityEngine.Object.FindObjectsOfType<ItemBehaviour>())
		{
			if ((bool)Scenes.Get(effect, "m_effectOn")) { item = effect.GetType().Name.Replace("ItemBehaviour", string.Empty); }
		}
		Vector3 at = player.transform.position;
		return string.Format("\n        lane={0} timeScale={1:0.00} speedUp={2:0.00} item={3} obstacle={4} ahead={5}", Lane.GetLane(at.x),
			Time.timeScale, GamePlayAttribute.instance.timeScale, item, Ahead(at, _o => _o is Obstacle), Ahead(at, _o => !(_o is Obstacle || _o is Coin)));
	}

	/// <summary>
	/// The nearest shown object of a kind ahead of _at: its name, lane and distance.
	/// </summary>
	static string Ahead(Vector3 _at, Func<LevelObject, bool> _kind)
	{
		LevelObject nearest = null;
		foreach (LevelObject o in UnityEngine.Object.FindObjectsOfType<LevelObject>())
		{
			float z = o.transform.position.z - _at.z;
			if (o.gameObject.activeInHierarchy && !o.isHidden && _kind(o) && z > 0f && (null == nearest || z < nearest.transform.position.z - _at.z)) { nearest = o; }
		}
		if (null == nearest) { return "-"; }
		Vector3 p = nearest.transform.position;
		return string.Format("{0}({1},{2:0}m)", nearest.name.Replace("(Clone)", string.Empty), Lane.GetLane(p.x), p.z - _at.z);
	}
}
