using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class ShopTests : GameTest
{
	static string Text(object _owner, string _field)
	{
		object label = Scenes.Get(_owner, _field);
		return label is UILocalize ? ((UILocalize)label).GetComponent<UILabel>().text : ((UILabel)label).text;
	}

	static ShopItemUI Row(int _index)
	{
		return GameObject.Find("Items").transform.GetChild(_index).GetComponent<ShopItemUI>();
	}

	static UIButton UpgradeButton(int _index)
	{
		return (UIButton)Scenes.Get(Row(_index), "m_upgradeButton");
	}

	[Fact]
	public void CharacterInfoShowsProgressAndFillsXpBarOneLevelPerBar()
	{
		Boot();
		// The snapshot (level 0, no score) is from before the run; the run took the player to level 1.
		PlayerPersistantData data = PlayerPersistantData.instance;
		data.level = 1;
		data.totalScore = 2000;
		data.highScore = 900;
		data.lastScore = 700;
		data.currency = 42;
		Load(Scenes.CHARACTER_INFO);

		ShopCharacterInfo info = Object.FindObjectOfType<ShopCharacterInfo>();
		UIProgressBar bar = (UIProgressBar)Scenes.Get(info, "m_xpBar");
		// No run score this session: the saved last score is shown.
		Assert.Equal("700", Text(info, "m_currentScore"));
		Assert.Equal("900", Text(info, "m_highScore"));
		Assert.Equal("42", Text(info, "m_mango"));
		Assert.Equal("1", Text(info, "m_playerLevel"));
		Assert.Equal(0f, bar.value);

		PlayerScore score = PlayerScore.instance;
		score.distance = 150.6f;
		score.dribbleBonus = 5;
		score.kickOffBonus = 7;
		score.levelBonus = 0.02f;
		// The bar fills to the full level 0 first, then starts again at level 1.
		StepUntil(() => bar.value > 0.9f, 60);
		Assert.Equal("165", Text(info, "m_currentScore"));
		Assert.Equal("150", Text(info, "m_distance"));
		Assert.Equal("7", Text(info, "m_kickOffBonus"));
		Assert.Equal("5", Text(info, "m_dribbleBonus"));
		Assert.Equal("0.02", Text(info, "m_levelBonus"));
		Assert.Equal("1", Text(info, "m_playerLevel"));
		StepUntil(() => "2" == Text(info, "m_playerLevel"), 10);
		Assert.Equal(0f, bar.value);

		// Then up to 20 of level 1's 35 xp, and the snapshot catches up.
		StepUntil(() => 2000 == data.prevData.totalScore, 40);
		Assert.Equal(20f / 35f, bar.value, 3);
		Assert.Equal("57%", Text(info, "m_xpPercent"));
		Assert.Equal(1, data.prevData.level);
		NoEngineErrors();
	}

	[Fact]
	public void ShopListsSavedTiersAndUpgradePaysSavesAndCheers()
	{
		Boot();
		PlayerPersistantData data = PlayerPersistantData.instance;
		data.itemUpgrades[1] = 3;
		data.currency = 1500;
		Load(Scenes.CHARACTER_INFO);

		ShopItem[] items = ShopItemManager.instance.items;
		Assert.Equal(new[] { ItemData.ItemType.GLIDER, ItemData.ItemType.MAGNET, ItemData.ItemType.SHOES, ItemData.ItemType.SOCKS, ItemData.ItemType.VEST }, items.Select(i => i.itemType));
		Assert.Equal(new[] { 1, 3, 1, 1, 1 }, items.Select(i => i.tier));
		ShopItemUI magnet = Row(1);
		Assert.Same(items[1], magnet.itemData);
		Assert.Equal("Magnet Lv.3", Text(magnet, "m_itemName"));
		Assert.Equal("Pull in nearby mangoes for 12 seconds.", Text(magnet, "m_description"));
		Assert.Equal("1200", Text(magnet, "m_priceTag"));

		Click(UpgradeButton(1));
		Engine.Step();
		Assert.Equal(300, data.currency);
		Assert.Equal(4, items[1].tier);
		Assert.Equal("Magnet Lv.4", Text(magnet, "m_itemName"));
		Assert.Equal("2400", Text(magnet, "m_priceTag"));
		Assert.Equal("1,4,1,1,1", PlayerPrefs.GetString("item_upgrades"));
		Assert.True(GameObject.Find("Character").GetComponent<Animation>().IsPlaying("Yeah"));
		Assert.Equal("300", ((UILabel)Scenes.Get(Object.FindObjectOfType<ShopMangoUI>(), "m_mango")).text);
		// 2400 is out of reach, the glider's 300 is just affordable.
		Assert.False(UpgradeButton(1).isEnabled);
		Assert.True(UpgradeButton(0).isEnabled);

		Click(GameObject.Find("BuyMango").GetComponent<UIButton>());
		Engine.Step();
		Assert.NotNull(Object.FindObjectOfType<MangoPopup>());
		NoEngineErrors();
	}

	[Fact]
	public void PurchaseNeedsThePriceAndStopsAtTierSeven()
	{
		Boot();
		PlayerPersistantData data = PlayerPersistantData.instance;
		data.itemUpgrades[0] = 7;
		data.itemUpgrades[4] = 6;
		data.currency = 9599;
		Load(Scenes.CHARACTER_INFO);
		ShopItemManager shop = ShopItemManager.instance;
		ShopItem glider = shop.items[0], vest = shop.items[4];

		// Full: the row shows the complete mark, the button is off, a purchase does nothing.
		Assert.True(((Transform)Scenes.Get(Row(0), "m_upgradeCompleteRoot")).gameObject.activeSelf);
		Assert.False(((Transform)Scenes.Get(Row(0), "m_upgradeRoot")).gameObject.activeSelf);
		Assert.False(UpgradeButton(0).isEnabled);
		shop.MakePurchase(glider);
		Assert.Equal(7, glider.tier);
		Assert.Equal(9599, data.currency);

		// One mango short of the 9600 price: the button is off and nothing is paid.
		Assert.Equal(9600, vest.price);
		Assert.False(UpgradeButton(4).isEnabled);
		shop.MakePurchase(vest);
		Assert.Equal(6, vest.tier);
		Assert.Equal(9599, data.currency);
		NoEngineErrors();
	}
}
