/*
 * Checks that PlayerPersistantData and its SocialData come back after a restart with the same
 * prefs file, and what each reset or delete clears. BootAndSave fills every progress field and the
 * social player, friends, flags and timestamps, then saves. Restart resets the engine, keeps
 * m_prefsPath, registers the scenes again and boots. Any value read after a restart therefore came
 * from the prefs file.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class SavedProgressTests : GameTest
{
	/// <summary>Quits and starts the game again with the same prefs file.</summary>
	void Restart()
	{
		Engine.Reset();
		// The path is set after Reset and before Boot, so the new boot loads the file the previous
		// one wrote.
		Engine.prefsPath = m_prefsPath;
		Scenes.Register();
		Boot();
	}

	/// <summary>Boots, then saves progress and social data as the game does.</summary>
	PlayerPersistantData BootAndSave()
	{
		Boot();
		PlayerPersistantData data = PlayerPersistantData.instance;
		data.currency = 1234;
		data.highScore = 5678;
		data.distance = 432.5f;
		data.level = 3;
		data.totalScore = 98765;
		data.lastScore = 321;
		// Only slots 2 and 4 change; the others keep the default of 1.
		data.itemUpgrades[2] = 5;
		data.itemUpgrades[4] = 7;
		data.Save();

		PlayerPersistantData.SocialData social = data.socialData;
		social.player = new PlayerInfo { FBID = "me-hash", Name = "Ann", PictureURL = "http://pic/ann", Score = 5678 };
		social.friends = new List<PlayerInfo> {
			new PlayerInfo { FBID = "bob-hash", Name = "Bob", PictureURL = "http://pic/bob", Score = 40 },
			new PlayerInfo { FBID = "cy-hash", Name = "Cy", PictureURL = "http://pic/cy", Score = 7 } };
		social.lastHighscoreUploaded = 5000;
		social.SetFlagForShareSNS(true);
		social.SetPreferGameCenterForever();
		social.SetShareTimeToNow();
		social.SetLeaderboardRefreshTimeToNow();
		return data;
	}

	[Fact]
	public void SavedProgressAndSocialDataComeBackAfterRestart()
	{
		BootAndSave();
		Restart();

		PlayerPersistantData data = PlayerPersistantData.instance;
		Assert.Equal(1234, data.currency);
		Assert.Equal(5678, data.highScore);
		Assert.Equal(432.5f, data.distance);
		Assert.Equal(3, data.level);
		Assert.Equal(98765, data.totalScore);
		Assert.Equal(321, data.lastScore);
		// The untouched slots come back at their default of 1.
		Assert.Equal(new[] { 1, 1, 5, 1, 7 }, data.itemUpgrades);
		// The snapshot starts equal to the loaded data.
		Assert.Equal(3, data.prevData.level);
		Assert.Equal(98765, data.prevData.totalScore);

		PlayerPersistantData.SocialData social = data.socialData;
		Assert.Equal("me-hash", social.player.FBID);
		Assert.Equal("Ann", social.player.Name);
		Assert.Equal("http://pic/ann", social.player.PictureURL);
		Assert.Equal(5678, social.player.Score);
		Assert.Equal(new[] { "Bob", "Cy" }, social.friends.ConvertAll(f => f.Name));
		Assert.Equal("cy-hash", social.friends[1].FBID);
		Assert.Equal(40, social.friends[0].Score);
		Assert.Equal(5000, social.lastHighscoreUploaded);
		Assert.True(social.didShareSNS);
		Assert.True(social.HasPreferredGameCenterForever());
		Assert.True(social.TimeSinceLastShareInHours() < 1);
		Assert.True(social.TimeSinceLastLeaderboardRefreshInMinutes < 1);
		NoEngineErrors();
	}

	[Fact]
	public void ResetAndDeletePlayerAccountClearWhatTheySay()
	{
		PlayerPersistantData data = BootAndSave();
		PlayerPersistantData.SocialData social = data.socialData;
		social.Save();

		// Reset clears the progress in memory and writes nothing.
		data.Reset();
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { data.currency, data.highScore, data.level, data.totalScore, data.lastScore });
		Assert.Equal(0f, data.distance);
		Assert.Equal(new[] { 1, 1, 1, 1, 1 }, data.itemUpgrades);

		// Deleting the account forgets player, friends, upload and refresh, stored and in memory.
		social.DeletePlayerAccount();
		Assert.Null(social.player);
		Assert.Null(social.friends);
		Assert.Equal(-1, social.lastHighscoreUploaded);
		Assert.True(social.TimeSinceLastLeaderboardRefreshInMinutes > 1e6);
		Restart();
		data = PlayerPersistantData.instance;
		social = data.socialData;
		// Progress after the restart is the saved one, because Reset wrote nothing.
		Assert.Equal(1234, data.currency);
		Assert.Equal(new[] { 1, 1, 5, 1, 7 }, data.itemUpgrades);
		Assert.Null(social.player);
		Assert.Null(social.friends);
		Assert.Equal(-1, social.lastHighscoreUploaded);
		Assert.True(social.TimeSinceLastLeaderboardRefreshInMinutes > 1e6);
		// Share time, the share flag and the Game Center preference are kept.
		Assert.True(social.TimeSinceLastShareInHours() < 1);
		Assert.True(social.didShareSNS);
		Assert.True(social.HasPreferredGameCenterForever());

		// The social Reset deletes those too, but leaves memory as it is.
		social.Reset();
		// Until a restart reloads from prefs, the share flag in memory is still set.
		Assert.True(social.didShareSNS);
		Restart();
		social = PlayerPersistantData.instance.socialData;
		Assert.False(social.didShareSNS);
		Assert.False(social.HasPreferredGameCenterForever());
		Assert.False(social.HasMissedOutGameCenterForever());
		Assert.True(social.TimeSinceLastShareInHours() > 1e6);
		NoEngineErrors();
	}
}
