using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;

/// <summary>
/// The game's start, doing Unity's part: loads the boot scene and runs 30 frames a second. Keys:
/// A/D/W/S move, P pause, Enter presses the open popup's confirm button (or Play), Esc the back
/// key, Q quits. Piped input is read one character a frame without waiting (any other character
/// is an idle frame); an Enter typed while a scene boots or loads waits for it. --frames N stops
/// after N frames, --log shows the engine's log.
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

	static void Press(Component _button)
	{
		if (null != _button) { _button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }
	}

	/// <summary>
	/// The confirm button (or the only button) of the open popup whose child popup is closed,
	/// else the scene's Play button.
	/// </summary>
	static UIButton ConfirmButton()
	{
		foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
		{
			if (null != popup.activeChild && popup.activeChild.gameObject.activeInHierarchy) { continue; }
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
			run ? data.mango.ToString() : "-", run ? data.life.ToString() : "-", null == info ? "-" : info.currency.ToString());
	}
}
