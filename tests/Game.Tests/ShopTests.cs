/*
 * Runs the gold shop, the crystal shop and the gold mine through Commands clicks on a GameFixture.
 * Each test compares the screen text, the message log and the server's account, which it reads or
 * changes under lock (game.Server.Accounts). Each test uses one new account that reaches the main
 * menu with 1000 gold and 600 crystals. Some tests restart the client with game.Start so it loads
 * funds from the server again. A gold purchase shows on screen at the click, before the server
 * replies; the tests then wait for the reply and check that the server agrees or that the screen
 * is rolled back.
 */
using System;
using System.Linq;
using System.Threading;
using Example;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// J15 to J17: the gold shop, the crystal shop and the gold mine, run from the example's scenes
// against the server stand-in.
[Collection("Game")]
public class ShopTests
{
	/// <summary>
	/// Log prefix of messages the client receives.
	/// </summary>
	const string Received = "<<<<-Server message:";

	// A new account's first start goes on to the main menu with its first character.
	static Account ToMenu(GameFixture game)
	{
		// A fresh server holds one account, so Single returns the new player's.
		game.ToMainMenu();
		lock (game.Server.Accounts)
			return game.Server.Accounts.Values.Single();
	}

	[Fact]
	public void J15_GoldShopBuysGoldForCrystalsAndLeadsToTheCrystalShopWhenShort()
	{
		using var game = new GameFixture();
		game.Start();
		var account = ToMenu(game);
		Commands.Run("click ShopButton");
		// The shop button only shows a tooltip.
		Assert.Contains("[Tooltip]\n  Text: Магазин будет доступен\n    в ближайшее время\n", game.Screen);

		Commands.Run("click GoldShopButton");
		game.Until(() => game.Screen.Contains("Header: Tiny\n  Count: 1000\n  Action: Купить\n  Price: 10\n"));
		// Tiny gives 1000 gold for 10 crystals, shown at once as 1000 + 1000 = 2000 gold and 600 -
		// 10 = 590 crystals.
		Commands.Run("click GoldShopState._costButton");
		Assert.Contains("Gold: 2000\n  Crystals: 590\n", game.Screen);
		// Waits for the server's success and the menu links before reading the account.
		game.Until(() => game.Log.Contains("-> <GoldShopMsg><OpCode>Response</OpCode><HeapType>Tiny</HeapType><Success>true</Success>") && Scenes.MenuLinks.isActiveAndEnabled);
		lock (game.Server.Accounts)
		{
			Assert.Equal(2000, account.Gold);
			Assert.Equal(590, account.Cristals);
			// Five crystals, below the price of 10, which the restart below loads.
			account.Cristals = 5;
		}

		game.Start();
		game.Until(() => game.Screen.Contains("Crystals: 5\n"));
		Commands.Run("click GoldShopButton");
		game.Until(() => game.Screen.Contains("Price: 10\n"));
		Commands.Run("click GoldShopState._costButton");
		// Short of crystals, a buy prompt appears instead of a request; confirming it opens the
		// crystal shop.
		game.Until(() => game.Screen.Contains("[BuyResourcesMessage]\n  Amount: 5\n"));
		Commands.Run("click BuyResourcesMessage.OnConfirmButton");
		game.Until(() => game.Screen.Contains("Header: Tiny\n  Count: 100\n  Action: Цена\n  Price: 75p.\n"));
		// Only the first purchase reached the server.
		Assert.Equal(1, game.Count("<- <GoldShopMsg>"));
	}

	[Fact]
	public void GoldShopShortfallIsRefusedWithNothingChargedAndRolledBack()
	{
		using var game = new GameFixture();
		game.Start();
		// Frame time: the reply must come while the closing shop still listens.
		EngineHost.UseRealTime = false;
		var account = ToMenu(game);
		// The server has 5 crystals while the client, not restarted, still shows 600.
		lock (game.Server.Accounts)
			account.Cristals = 5;

		Commands.Run("click GoldShopButton");
		game.Until(() => game.Screen.Contains("Price: 10\n"));
		Commands.Run("click GoldShopState._costButton");
		Assert.Contains("Gold: 2000\n  Crystals: 590\n", game.Screen);
		// Waits up to ten seconds of real time for the server's answer to be logged.
		SpinWait.SpinUntil(() => game.Log.Contains("-> <GoldShopMsg>"), 10000);
		// Refused: the screen goes back to 1000 gold and 600 crystals.
		game.Until(() => game.Screen.Contains("Gold: 1000\n  Crystals: 600\n"));
		// The refusal carries no Success element.
		Assert.Contains("-> <GoldShopMsg><OpCode>Response</OpCode><HeapType>Tiny</HeapType></GoldShopMsg>", game.Log);
		Assert.Equal(1, game.Count("Failed bought gold Heap type: Tiny"));
		lock (game.Server.Accounts)
		{
			Assert.Equal(1000, account.Gold);
			// Nothing was charged on the server.
			Assert.Equal(5, account.Cristals);
		}
	}

	[Fact]
	public void J16_CrystalShopStoreAnswersUnpaidAndAPendingReceiptIsRefused()
	{
		using var game = new GameFixture();
		game.Start();
		var account = ToMenu(game);
		Commands.Run("click CristallShopButton");
		game.Until(() => game.Screen.Contains("Price: 75p.\n"));
		Commands.Run("click CristallShopState._costButton");
		// The store reports the purchase as unpaid, and no crystals are added.
		game.Until(() => game.Screen.Contains("Message: Покупка не состоялась: оплата не прошла.\n"));
		Assert.Contains("Store: purchase of crystal1 is not paid.", game.Log);
		Commands.Run("click MessageBox.ButtonOk");

		// A purchase the store completes later is kept until the server answers; it is sent on the
		// next Character{Set}.
		UnityPurchasing.RaisePurchase("crystal2", "T-1", "receipt-1");
		// The transaction is kept in PlayerPrefs until the server answers.
		Assert.Equal("T-1", PlayerPrefs.GetString("transactionID"));
		game.Until(() => game.Screen.Contains("Номер операции: T-1 Причина: магазин не подтвердил оплату"));
		int request = game.Log.IndexOf("<- <CristallShopMsg><OpCode>Request</OpCode><HeapType>Small</HeapType><Success>false</Success><TransactionID>T-1</TransactionID><Receipt>receipt-1</Receipt>");
		// The request is sent after the last character Set the client received.
		Assert.True(request > game.Log.LastIndexOf(Received + "<Character><OpCode>Set"));
		// The saved transaction is removed once the server has refused it.
		Assert.False(PlayerPrefs.HasKey("transactionID"));
		Assert.Contains("Crystals: 600\n", game.Screen);
		lock (game.Server.Accounts)
			Assert.Equal(600, account.Cristals);
	}

	[Fact]
	public void J17_GoldMineShowsItsGoldTakesItAndUpgrades()
	{
		using var game = new GameFixture();
		game.Start();
		var account = ToMenu(game);
		lock (game.Server.Accounts)
			account.MineTime -= TimeSpan.FromHours(2);

		Commands.Run("click MineButton");
		game.Until(() => game.Screen.Contains("Info: Зоолота накоплено - 200\n    Максимум - 500\n"));
		Commands.Run("click TakeGold");
		Assert.DoesNotContain("Info:", game.Screen);
		Commands.Run("click MineButton");
		game.Until(() => game.Screen.Contains("Info: Зоолота накоплено - 0\n    Максимум - 500\n"));
		Commands.Run("click Upgrade");
		Assert.DoesNotContain("Info:", game.Screen);
		Commands.Run("click MineButton");
		game.Until(() => game.Screen.Contains("Info: Зоолота накоплено - 0\n    Максимум - 1000\n"));
		// The taken gold is not on screen yet, which still shows 1000.
		Assert.Contains("Gold: 1000\n", game.Screen);

		// The taken gold comes with the funds the server sends next.
		game.Start();
		// After the restart: 1000 + 200 = 1200.
		game.Until(() => game.Screen.Contains("Gold: 1200\n"));
	}
}
