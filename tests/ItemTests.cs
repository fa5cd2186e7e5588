/*
 * Drives whole runs through the engine host and checks the five power-up items: where the next
 * item is scheduled, the pickup, the power meter and music, the countdown warning three seconds
 * before the end, and each item's own effect. Run starts a game at 5 frames a second and hooks the
 * item manager's pickup, almost-stop and stop events into fields that record the item and the
 * times. The tests then compare those times with the item's effectDuration. Pickup builds on Run
 * by placing an item three units ahead, and WaitForStop steps until the stop event. Each test ends
 * with NoEngineErrors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using ZenvaVio;

public class ItemTests : GameTest
{
	/// <summary>
	/// These fields are set by the handlers that Run attaches. xUnit makes a new instance for each
	/// test, so they start out null and zero.
	/// </summary>
	private ItemData m_picked;
	private float m_pickTime, m_warnTime, m_stopTime;

	private Player player { get { return GameController.instance.player; } }
	private static Achievement[] Achievements { get { return AchievementManager.instance.achievements; } }

	/// <summary>Starts a run and records the item events; 5 fps keeps the long runs short.</summary>
	private ItemManager Run()
	{
		StartRun();
		Engine.frameTime = 0.2f;
		ItemManager items = ItemManager.instance;
		items.onPlayerPickupItem += _d => { m_picked = _d; m_pickTime = Time.time; };
		items.onEffectAlmostStop += (_d, _t) => m_warnTime = Time.time;
		items.onEffectStop += _d => m_stopTime = Time.time;
		return items;
	}

	/// <summary>Places an item of the type just ahead of the player, as OnCoinPlace does, and runs into it.</summary>
	private ItemData Pickup(ItemData.ItemType _type)
	{
		Run().CreateItem(_type, player.transform.position + new Vector3(0f, 0f, 3f));
		StepUntil(() => null != m_picked, 10);
		return m_picked;
	}

	private void WaitForStop()
	{
		// The bound is the duration in frames plus two; for example, a 10 s effect at 0.2 s a
		// frame gives 50 + 2 = 52 steps.
		StepUntil(() => m_stopTime > 0f, (int)(m_picked.effectDuration / Engine.frameTime) + 2);
	}

	[Fact]
	public void ItemAheadIsPickedUpRunsItsDurationAndTheNextIsScheduled()
	{
		ItemManager items = Run();
		// Obstacles are not what this test is about.
		player.isInvincible = true;
		// This is read before any step, so it is the scheduled position of the first item.
		float first = (float)Scenes.Get(items, "m_nextItemPosition");
		Assert.InRange(first, 300f, 400f);

		Item item = null;
		// The ?? keeps the last item seen, so item stays set even if m_currentItem is null again
		// by the time m_picked is seen.
		StepUntil(() => { item = (Item)Scenes.Get(items, "m_currentItem") ?? item; return null != m_picked; }, 400);
		Assert.Same(item.data, m_picked);
		Assert.True(item.transform.position.z >= first);
		Assert.Equal(Singleton<UpgradeDb>.instance.GetUpgradeInfo(m_picked.itemType).durations[0], m_picked.effectDuration);
		PowerMeter meter = Object.FindObjectOfType<PowerMeter>();
		Assert.True(meter.gameObject.activeSelf);
		// The icon names are indexed by the item type's enum value, so this order must follow
		// ItemData.ItemType.
		Assert.Equal(new[] { "icon_glider", "icon_magnet", "icon_nikiairshoe", "icon_rainbowsock", "icon_shieldvest" }[(int)m_picked.itemType],
			((UISprite)Scenes.Get(meter, "m_icon")).spriteName);
		Assert.True(SoundPlayer.IsBgmPlaying("BGM_POWER_UP"));
		// The example's GET_X_ITEM counts magnets: 1 of 5.
		Assert.Equal(ItemData.ItemType.MAGNET == m_picked.itemType ? 0.2f : 0f, Achievements.First(_a => _a.id == "GET_X_ITEM").progress);

		Assert.Contains("[Sound] sfx UI_COUNTDOWN", Log(() => StepUntil(() => m_warnTime > 0f, 100)));
		// The warning must come three seconds before the end. The window allows 0.01 below for
		// float error and 0.21 above for the event landing up to one 0.2 s frame late.
		Assert.InRange(m_warnTime - m_pickTime, m_picked.effectDuration - 3f - 0.01f, m_picked.effectDuration - 3f + 0.21f);
		Assert.True(((CountDownUI)Scenes.Get(meter, "m_countDown")).gameObject.activeSelf);
		Assert.Contains("[Sound] stop UI_COUNTDOWN", Log(WaitForStop));
		Assert.InRange(m_stopTime - m_pickTime, m_picked.effectDuration - 0.01f, m_picked.effectDuration + 0.21f);
		Assert.False(meter.gameObject.activeSelf);
		Assert.True(SoundPlayer.IsBgmPlaying("BGM_GAME"));
		// The next item is again scheduled 300 to 400 ahead, this time measured from where the
		// player is once the effect has ended.
		Assert.InRange((float)Scenes.Get(items, "m_nextItemPosition") - player.transform.position.z, 300f, 400f);
		NoEngineErrors();
	}

	[Fact]
	public void MissedItemPutsTheNextOne300To400OnFromIt()
	{
		ItemManager items = Run();
		player.isInvincible = true;
		// In the next lane, so the player runs past it.
		Item item = items.CreateItem(ItemData.ItemType.VEST, player.transform.position + new Vector3(Lane.WIDTH, 0f, 150f));
		// The item turning inactive is how the test sees that it has been passed; the bound of 400
		// frames is 80 s at 5 fps.
		StepUntil(() => !item.gameObject.activeSelf, 400);
		// The distance is measured from the missed item, not from the player.
		Assert.InRange(Field<float>(items, "m_nextItemPosition") - item.transform.position.z, 300f, 400f);
		NoEngineErrors();
	}

	[Fact]
	public void ItemsInARowDifferInType()
	{
		ItemManager items = Run();
		ItemData.ItemType prev = ItemData.ItemType.NONE;
		for (int i = 0; i < 10; i++)
		{
			// Each is stashed, as a pickup or a miss does, before the next is drawn.
			Item item = items.CreateRandomItem(player.transform.position + new Vector3(0f, 0f, 100f));
			Assert.NotEqual(prev, item.data.itemType);
			prev = item.data.itemType;
			items.Stash(item);
		}
		NoEngineErrors();
	}

	[Fact]
	public void GliderFliesUpWithFlyingCoinsThenLands()
	{
		int flying = 0, landing = 0;
		// The delegates are kept in variables so that the same instances can be passed to
		// Unregister at the end.
		System.Action fly = () => flying++, land = () => landing++;
		Messenger.Register(GamePlayMessage.PLAYER_FLYING, fly);
		Messenger.Register(GamePlayMessage.PLAYER_LANDING, land);
		Pickup(ItemData.ItemType.GLIDER);
		Assert.True(player.isFlying);
		Assert.Equal(1, flying);
		GamePlayAttribute gameData = GamePlayAttribute.instance;
		// This is exact equality: the glide must settle precisely at ascendHeight.
		StepUntil(() => player.transform.position.y == gameData.ascendHeight, 10);
		// Coins from the flying configurations (6 up) come while gliding, and the glide counts.
		StepUntil(() => Object.FindObjectsOfType<Coin>().Any(_c => !_c.isHidden && _c.transform.position.y > gameData.ascendHeight), 20);
		Assert.True(Achievements.First(_a => _a.id == "GLIDING").progress > 0f);

		WaitForStop();
		Assert.False(player.isFlying);
		Assert.Equal(1, landing);
		StepUntil(() => player.transform.position.y == 0f, 10);
		Messenger.Unregister(GamePlayMessage.PLAYER_FLYING, fly);
		Messenger.Unregister(GamePlayMessage.PLAYER_LANDING, land);
		NoEngineErrors();
	}

	[Fact]
	public void MagnetPullsNearbyCoinsToThePlayer()
	{
		Pickup(ItemData.ItemType.MAGNET);
		Engine.Step();
		Coin coin = Object.FindObjectsOfType<Coin>().First(_c => _c.GetComponent<Homing>().enabled);
		Assert.Same(player.transform, coin.GetComponent<Homing>().target);
		Vector3 pos = coin.transform.position;
		float distance = (pos - player.transform.position).magnitude;
		Engine.Step();
		Assert.NotEqual(pos, coin.transform.position);
		Assert.True((coin.transform.position - player.transform.position).magnitude < distance);
		NoEngineErrors();
	}

	[Fact]
	public void ShoesAllowASecondJumpInTheAir()
	{
		Pickup(ItemData.ItemType.SHOES);
		GamePlayAttribute gameData = GamePlayAttribute.instance;
		// One jump tops out at jumpSpeed^2 / (2 gravity) = 0.9.
		float apex = gameData.jumpSpeed * gameData.jumpSpeed / (2f * gameData.gravity);
		Assert.True(gameData.canDoubleJump);
		Assert.True(JumpTwice() > apex + 0.5f);
		WaitForStop();
		Assert.False(gameData.canDoubleJump);
		// After the effect the second press must add nothing, and 0.05 is slack over the computed
		// apex.
		Assert.True(JumpTwice() < apex + 0.05f);
		NoEngineErrors();
	}

	/// <summary>W, then W again 0.2 s later in the air; returns the highest point.</summary>
	private float JumpTwice()
	{
		// The jump runs at 30 fps, so 40 frames last about 1.33 s and frame 6 comes 0.2 s after
		// frame 0.
		Engine.frameTime = 1f / 30f;
		float top = 0f;
		for (int i = 0; i < 40; i++)
		{
			// The key is true only on frames 0 and 6, so W is released in between and the second
			// press is a new key-down.
			Engine.SetKey(KeyCode.W, i == 0 || i == 6);
			Engine.Step();
			top = Mathf.Max(top, player.transform.position.y);
		}
		// This is restored so that the frame count in WaitForStop, which divides by frameTime,
		// stays right.
		Engine.frameTime = 0.2f;
		return top;
	}

	[Fact]
	public void SocksMultiplyTheDistance()
	{
		Pickup(ItemData.ItemType.SOCKS);
		GamePlayAttribute gameData = GamePlayAttribute.instance;
		Assert.Equal(2f, gameData.distanceMultiplier);
		TweenColor flash = Object.FindObjectOfType<DistanceCounter>().GetComponent<TweenColor>();
		Assert.True(flash.enabled);
		float z = player.transform.position.z, distance = PlayerScore.instance.distance;
		Engine.Step();
		// Checked to 3 decimal places, the distance gained in one step must be twice the z the
		// player moved.
		Assert.Equal(2f * (player.transform.position.z - z), PlayerScore.instance.distance - distance, 3);
		WaitForStop();
		Assert.Equal(1f, gameData.distanceMultiplier);
		Assert.False(flash.enabled);
		NoEngineErrors();
	}

	[Fact]
	public void VestSmashesObstaclesForFifteen()
	{
		Run();
		// Waits for an obstacle in the player's lane 5 to 20 ahead, then puts a vest before it.
		StepUntil(() => Object.FindObjectsOfType<Obstacle>().Any(_o => !_o.isHidden && 0f == _o.transform.position.x
			&& _o.transform.position.z - player.transform.position.z > 5f && _o.transform.position.z - player.transform.position.z < 20f), 100);
		ItemManager.instance.CreateItem(ItemData.ItemType.VEST, player.transform.position + new Vector3(0f, 0f, 3f));
		Obstacle hit = null;
		ObstacleManager.instance.onPlayerHitObstacle += (_o, _p) => hit = _o;
		string log = Log(() => StepUntil(() => null != hit, 40));
		Assert.Equal(Obstacle.CollisionResult.OBJECT_DESTROYED, hit.collisionResult);
		// Life is still 1, so the smash cost nothing.
		Assert.Equal(1, GamePlayAttribute.instance.life);
		// Smashed for 15 extra, with the sound of its size.
		Assert.Contains("[Sound] sfx ENV_SMASH_OBJ_" + (Obstacle.ObjectSize.LARGE == hit.size ? "BIG" : "SMALL"), log);
		Engine.Step();
		Assert.Equal(15, PlayerScore.instance.extra);
		ScoreBonusUI bonus = Object.FindObjectOfType<ScoreBonusUI>();
		Assert.Equal("+15", Field<UILabel>(bonus, "m_bonusText").text);
		WaitForStop();
		Assert.False(player.isInvincible);
		// Once its time is up the bonus slides out, and the next one shows again.
		StepUntil(() => 0f == bonus.GetComponent<Timer>().counter, 200);
		Engine.Step();
		// A second +15 is added straight to the extra score, and the label must show it again.
		PlayerScore.instance.extra += 15;
		Engine.Step();
		Assert.True(bonus.gameObject.activeInHierarchy);
		Assert.Equal("+15", Field<UILabel>(bonus, "m_bonusText").text);
		NoEngineErrors();
	}
}
