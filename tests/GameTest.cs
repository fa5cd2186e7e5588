using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine with the example's scenes, prefs in a file of its own, empty
/// Facebook and Parse stand-ins.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_prefsPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	protected GameTest()
	{
		Engine.Reset();
		Engine.mute = true;
		Engine.gameCenterAnswer = false;
		Engine.prefsPath = m_prefsPath;
		Facebook.FB.Reset();
		Parse.ParseServer.Reset();
		Scenes.Register();
	}

	public void Dispose()
	{
		// Lets Parse and Loom work queued by this test finish before the next one starts.
		System.Threading.Thread.Sleep(20);
		Engine.Step(2);
		Engine.Reset();
		File.Delete(m_prefsPath);
	}

	/// <summary>Loads a scene as the game does and runs frames until it is the loaded level.</summary>
	protected void Load(string _scene, int _frames = 3)
	{
		Application.LoadLevel(_scene);
		Engine.Step(_frames);
		Assert.Equal(_scene, Application.loadedLevelName);
	}

	/// <summary>Boots the game to the start screen, as the example does, and runs its first frame.</summary>
	protected void Boot()
	{
		Application.LoadLevel(Scenes.BOOT);
		StepUntil(() => Application.loadedLevelName == Scenes.START_SCREEN, 30);
		Engine.Step();
	}

	/// <summary>Boots, then loads GamePlay and runs until the run is under way.</summary>
	protected void StartRun()
	{
		Boot();
		Load(Scenes.GAMEPLAY);
		StepUntil(() => GameController.instance.player.enabled, 10);
	}

	protected static void StepUntil(Func<bool> _done, int _maxFrames)
	{
		for (int i = 0; i < _maxFrames && !_done(); i++)
		{
			Engine.Step();
			// Off-thread Parse work reaches the main thread through Loom.
			System.Threading.Thread.Sleep(0);
		}
		Assert.True(_done(), "condition not reached within " + _maxFrames + " frames");
	}

	/// <summary>An inspector field of a component, as the scene set it.</summary>
	protected static T Field<T>(object _target, string _field)
	{
		return (T)Scenes.Get(_target, _field);
	}

	/// <summary>Taps a button as NGUI does: pressed, released, then clicked.</summary>
	protected static void Click(UIButton _button)
	{
		_button.SendMessage("OnPress", true);
		_button.SendMessage("OnPress", false);
		_button.SendMessage("OnClick");
	}

	/// <summary>The active button of that name in the loaded scenes and open popups.</summary>
	protected static UIButton Button(string _name)
	{
		return Array.Find(UnityEngine.Object.FindObjectsOfType<UIButton>(), _b => _b.name == _name && _b.gameObject.activeInHierarchy);
	}

	/// <summary>Runs the action with the engine's log on and returns what it printed.</summary>
	protected static string Log(Action _action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Engine.mute = false;
		try { _action(); }
		finally { Engine.mute = true; Console.SetOut(console); }
		return log.ToString();
	}

	protected static void NoEngineErrors()
	{
		Assert.Empty(Engine.exceptions);
	}
}
