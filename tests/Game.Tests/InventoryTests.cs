/*
 * Drives the client's inventory screens against the in-process server. OpenInventory starts the
 * game, lets an optional setup change the single account under the server's lock, selects the
 * character, then clicks through the menu and the attributes screen to the inventory. Click sends
 * one UI click and steps the player loop until the screen text meets a condition, then returns
 * that screen. Answered compares how many of a message the client sent with how many it received
 * back, so a test can wait for the replies to catch up. OnServer reads or changes the account
 * under the same lock, and Shown pulls a number from a "Name: n" screen line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using GameServer;
using Inventory;
using ValbeLia.UI;
using ValbeLia.UI.Inventory;
using Xunit;

// J10 to J14: the inventory, reached from the main menu through the attributes screen, against the
// server stand-in.
[Collection("Game")]
public class InventoryTests
{
	/// <summary>
	/// Log prefix of each message the client received.
	/// </summary>
	const string Received = "<<<<-Server message:";

	// A new account's first character, then Menu → Attributes → the inventory on its first tab, the
	// chests. setup changes the new account before its character is made.
	static void OpenInventory(GameFixture game, Action<Account> setup = null)
	{
		game.Start();
		// By the second ListResponse the server holds exactly one account, which Single() below
		// requires.
		game.Until(() => game.Count(Received + "<Character><OpCode>ListResponse") == 2);
		lock (game.Server.Accounts)
			setup?.Invoke(game.Server.Accounts.Values.Single());
		Commands.Run("click SelectCharacter._selectButton");
		game.Until(() => game.Screen.Contains("Name: Player1"));
		Commands.Run("click MenuState.OnCharacterButton");
		game.Until(() => game.Screen.Contains("Stamina: "));
		Commands.Run("click AttributesState.OnInventoryButton");
		// The chests tab is showing when the first chest's timer is on screen and the potions'
		// Health stock line is not.
		game.Until(() => game.Screen.Contains("Chest1: 3ч.") && !game.Screen.Contains("Health: 3"));
	}

	// Clicks, then runs the player loop until the screen shows what the click leads to.
	static string Click(GameFixture game, string target, Func<string, bool> until)
	{
		Commands.Run("click " + target);
		game.Until(() => until(game.Screen));
		return game.Screen;
	}

	static string Click(GameFixture game, string target, string shown)
	{
		return Click(game, target, s => s.Contains(shown));
	}

	// Every message of that kind the client sent has had its reply. A tab asks for its stock each time
	// it opens, and the client checks a price against the spheres it was last sent.
	static bool Answered(GameFixture game, string message)
	{
		return game.Count("Client send:->>>> <" + message + ">") == game.Count(Received + "<" + message + ">");
	}

	static T OnServer<T>(GameFixture game, Func<Account, T> read)
	{
		lock (game.Server.Accounts)
			return read(game.Server.Accounts.Values.Single());
	}

	/// <summary>
	/// Returns 0 when no such line is shown, e.g. a chest reward without crystals.
	/// </summary>
	static int Shown(string screen, string name)
	{
		var match = Regex.Match(screen, name + @": (\d+)\n");
		return match.Success ? int.Parse(match.Groups[1].Value) : 0;
	}

	[Fact]
	public void J10_OutfitUpgradeIsPaidThenFinishedWithCrystalsOrShortenedByAVideo()
	{
		using var game = new GameFixture();
		OpenInventory(game, a =>
		{
			a.Gold = 100000;
			// Adds 100 of each sphere type in stock, taking stone from 100 to 200, which is what
			// the cost check further down subtracts from.
			a.Spheres.Add(new Chests.Reward { SphereTypes = a.Spheres.Stock.Select(s => s.Type).ToList(), SphereCounts = a.Spheres.Stock.Select(s => 100).ToList() });
			// A single weapon slot at level 5: the screen then shows four items of class E and one
			// of class D.
			a.Outfit.SlotArray = new[] { new Outfit.Slot { Type = Outfit.SlotType.Weapon, Level = 5 } };
		});
		Assert.Equal(4, Regex.Matches(game.Screen, "ItemLevel: E\n").Count);
		Assert.Single(Regex.Matches(game.Screen, "ItemLevel: D\n"));

		var cost = Outfit.Slot.GetUpgradeCost(Outfit.SlotType.Head, 0);
		// Slot 0 is the head, whose level-0 cost was taken above; the panel is read only once the
		// spheres reply has also arrived.
		string screen = Click(game, "InventoryState.OnSlotButton 0", s => s.Contains("Caption: Улучшить") && Answered(game, "SpheresMsg"));
		Assert.Contains("Header: Мастерство разума\n  Class: E\n  Progress: 0%\n  NextClass: D\n", screen);
		Assert.Contains("SpheresCost2: " + cost.Spheres[Spheres.SphereType.Stone] + "\n", screen);
		Assert.Contains("GoldCost: " + cost.Gold + "\n  UpgradeTime: Время улучшения: 1м.\n", screen);
		// Paying takes the gold cost off the shown gold and starts the slot's timer.
		Click(game, "InventoryInfoPanel.UseButton", s => s.Contains("Gold: " + (100000 - cost.Gold) + "\n") && s.Contains("Timer: 5"));
		// The server took the stone cost from the 200 stones.
		Assert.Equal(200 - cost.Spheres[Spheres.SphereType.Stone], OnServer(game, a => a.Spheres.GetValue(Spheres.SphereType.Stone)));

		// Crystals finish it at once.
		Click(game, "InventoryState.OnSlotButton 0", "Caption: Завершить\n  Price: 1\n");
		Click(game, "InventoryInfoPanel.CostButton", s => s.Contains("Crystals: 599\n") && !s.Contains("Timer:"));
		Assert.Equal(1, OnServer(game, a => a.Outfit.GetLevel(Outfit.SlotType.Head)));

		// From level 5 the upgrade takes an hour; a video takes half an hour off.
		int gold = 100000 - cost.Gold - Outfit.Slot.GetUpgradeCost(Outfit.SlotType.Weapon, 5).Gold;
		Click(game, "InventoryState.OnSlotButton 4", "Caption: Улучшить");
		Click(game, "InventoryInfoPanel.UseButton", s => s.Contains("Timer: 59м.") && s.Contains("Gold: " + gold + "\n"));
		// The finish price follows the time left: 10 with 59 minutes left, and 5 once a video cuts
		// it to 29.
		Click(game, "InventoryState.OnSlotButton 4", "Price: 10\n  Caption: Смотреть\n");
		// Waits for the video button to become interactable before clicking it.
		game.Until(() => InventoryInfoPanel.instance.VideoButton.interactable);
		Click(game, "InventoryInfoPanel.VideoButton", "Timer: 29м.");
		// Waits until the server got the weapon's TimerReward and every inventory request has had
		// its reply.
		game.Until(() => game.Count("<- <Inventory><OpCode>TimerReward</OpCode><SlotType>Weapon</SlotType>") == 1 && Answered(game, "Inventory"));
		var left = OnServer(game, a => { a.Outfit.CheckUpgradeStarted(Outfit.SlotType.Weapon, out var end); return end - DateTime.UtcNow; });
		// About 29 to 30 minutes are left on the server after the video.
		Assert.InRange(left.TotalMinutes, 29, 30);
		Click(game, "InventoryState.OnSlotButton 4", "Price: 5\n");
	}

	[Fact]
	public void OutfitTimerEndRaisesTheSlotLevel()
	{
		using var game = new GameFixture();
		OpenInventory(game, a =>
		{
			// A head upgrade that ends eight seconds from now.
			a.Outfit.StartUpgrade(Outfit.SlotType.Head);
			a.Outfit.SlotArray[0].EndUpgradeTime = DateTime.UtcNow.AddSeconds(8);
		});
		// Requests counted before the timer ends, so exactly one new request can be awaited.
		int requests = game.Count("Client send:->>>> <Inventory><OpCode>Request");
		Assert.Contains("Timer: ", game.Screen);

		// The slot's timer ends, then the client asks for the outfit again.
		game.Until(() => !game.Screen.Contains("Timer: ") && game.Count("Client send:->>>> <Inventory><OpCode>Request") == requests + 1
			&& Answered(game, "Inventory"));
		Assert.Equal(1, InventoryState.PlayerOutfit.GetLevel(Outfit.SlotType.Head));
		Assert.Equal(1, OnServer(game, a => a.Outfit.GetLevel(Outfit.SlotType.Head)));
		// One raised level shows class E at 20% progress.
		Click(game, "InventoryState.OnSlotButton 0", "Header: Мастерство разума\n  Class: E\n  Progress: 20%\n");
	}

	[Fact]
	public void AShortfallIsRefusedAndNothingChanges()
	{
		using var game = new GameFixture();
		OpenInventory(game, a => { a.Gold = 100000; a.Cristals = 0; });

		// The gold went elsewhere after the client was told: the server refuses, the client takes back
		// its timer and asks for the spheres again.
		Click(game, "InventoryState.OnSlotButton 0", s => s.Contains("Caption: Улучшить") && Answered(game, "SpheresMsg"));
		// Gold drops to 100 on the server after the client has shown the panel, so the client
		// still thinks it can pay.
		OnServer(game, a => a.Gold = 100);
		int spheres = game.Count("<- <SpheresMsg><OpCode>Request");
		// The client first deducts the stone cost itself: 100 shown drops to 40.
		Click(game, "InventoryInfoPanel.UseButton", "Stone: 40\n");
		// After the refusal the server gets one more spheres request, the client shows 100 stones
		// again and its timer is gone.
		game.Until(() => game.Count("<- <SpheresMsg><OpCode>Request") == spheres + 1 && game.Screen.Contains("Stone: 100\n") && !game.Screen.Contains("Timer:"));
		Assert.False(OnServer(game, a => a.Outfit.CheckUpgradeStarted(Outfit.SlotType.Head, out _)));
		Assert.Equal(100, OnServer(game, a => a.Gold));
		Assert.Equal(100, OnServer(game, a => a.Spheres.GetValue(Spheres.SphereType.Stone)));

		// Too few crystals to finish: the client asks to buy what is missing and sends nothing.
		OnServer(game, a => a.Gold = 100000);
		Click(game, "InventoryState.OnSlotButton 1", "Caption: Улучшить");
		// Torso upgrade started with enough gold.
		Click(game, "InventoryInfoPanel.UseButton", s => s.Contains("Timer: 5") && s.Contains("Gold: " + (100000 - Outfit.Slot.GetUpgradeCost(Outfit.SlotType.Torso, 0).Gold) + "\n"));
		Click(game, "InventoryState.OnSlotButton 1", "Price: 1\n");
		// With no crystals, finishing for 1 opens the purchase dialog for the 1 missing; no
		// UseCristals reaches the server and the torso upgrade keeps running.
		Click(game, "InventoryInfoPanel.CostButton", "[BuyResourcesMessage]\n  Amount: 1\n");
		Assert.Equal(0, game.Count("<- <Inventory><OpCode>UseCristals"));
		Assert.True(OnServer(game, a => a.Outfit.CheckUpgradeStarted(Outfit.SlotType.Torso, out _)));
	}

	[Fact]
	public void J11_PotionsShowTheirStockAndUsingOneLowersIt()
	{
		using var game = new GameFixture();
		OpenInventory(game);
		// The potions tab shows three of each kind.
		Click(game, "InventoryState.NextTab", "Health: 3\n  Energy: 3\n  Agility: 3\n");

		string screen = Click(game, "PotionsState.OnCellButton 0", "Name: Зелье здоровья");
		Assert.Contains("Description: Эффект: Восполняет 10% ед. здоровья\n    Используется во время боя\n", screen);
		// The health potion's panel has no use caption; the agility elixir's panel below does.
		Assert.DoesNotContain("Caption: Выпить", screen);
		screen = Click(game, "PotionsState.OnCellButton 2", "Name: Эликсир ловкости");
		Assert.Contains("Description: Эффект: Увеличивает ловкость на 10%\n    Время действия: 1ч.\n  Caption: Выпить\n", screen);

		// Drinking one agility elixir lowers its stock from 3 to 2 and starts a timer just under
		// an hour.
		Click(game, "PotionsState.UseButton", "Agility: 2\n  AgilityTimer: 59м.");
		game.Until(() => Answered(game, "PotionsMsg"));
		Assert.Equal(2, OnServer(game, a => a.Potions.Stock[Potions.PotionType.Agility].Count));
		Assert.True(OnServer(game, a => a.Potions.Stock[Potions.PotionType.Agility].ActiveUntil > DateTime.UtcNow.AddMinutes(59)));
	}

	[Fact]
	public void J12_RunesArePutOnPulledOffSplitAndTheStockExpanded()
	{
		using var game = new GameFixture();
		OpenInventory(game);
		// An empty rune slot of the avatar opens the runes.
		Click(game, "InventoryState.OnSlotButton 5", _ => RunesState.Instance.isActiveAndEnabled);

		Click(game, "RunesState.OnRuneButton 0", "Caption: Надеть\n  Caption: Расщепить\n  Name: Руна ущерба (E)\n  Bonus1: Сила 3%\n");
		int strength = MainState.Fighter.Attributes.StrengthBase;
		// Putting the rune on adds 3% of base strength, rounded, e.g. base 40 gives 1.2, so 1.
		Click(game, "RunesState.UseButton", _ => MainState.Fighter.Attributes.StrengthBonus == (int)Math.Round(strength * 0.03f));
		Assert.True(RunesState.PlayerRunes.Stock[0].Used);
		Click(game, "RunesState.OnRuneButton 0", "Caption: Снять\n");
		// Pulling it off returns the bonus to 0 and the server marks the rune unused.
		Click(game, "RunesState.PullOffButton", _ => MainState.Fighter.Attributes.StrengthBonus == 0);
		Assert.False(OnServer(game, a => a.Runes.Stock[0].Used));

		Click(game, "RunesState.OnRuneButton 1", "Name: Руна жизни (D)");
		var split = Runes.RuneClass2SplitParams[Runes.Classes.D];
		// The split offer shows the class D range from Runes.RuneClass2SplitParams.
		Click(game, "RunesState.SplitButton", "Reward: " + split.MinCount + "-" + split.MaxCount + "\n");
		int before = OnServer(game, a => a.Spheres.Stock.Sum(s => s.Count));
		string screen = Click(game, "RuneSplitConfirmation.OnSplitButton", "SpheresReward: ");
		int reward = Shown(screen, "SpheresReward");
		// The reward lies in MinCount to MaxCount − 1, e.g. a shown range of 10-20 allows 10 to
		// 19.
		Assert.InRange(reward, split.MinCount, split.MaxCount - 1);
		Assert.Equal(before + reward, OnServer(game, a => a.Spheres.Stock.Sum(s => s.Count)));
		// The split rune is gone, leaving one of the two.
		Assert.Single(OnServer(game, a => a.Runes.Stock));
		Click(game, "RuneSplitReward.OnOkButton", s => !s.Contains("SpheresReward"));

		// The first cell past the stock offers the expansion for its price.
		Click(game, "RunesState.OnRuneButton 3", "Caption: Открыть\n  Price: 1000\n");
		// The expansion costs 1000 and leaves 0 gold, so the account started with exactly 1000;
		// the server's stock size then becomes 4.
		Click(game, "Expand", "Gold: 0\n");
		game.Until(() => OnServer(game, a => a.Runes.StockSize) == 4);
		Assert.Equal(0, OnServer(game, a => a.Gold));
	}

	[Fact]
	public void J13_ChestOpensOnItsTimerShortenedByAVideoOrAtOnceWithCrystals()
	{
		using var game = new GameFixture();
		OpenInventory(game);
		// A new account has two chests, of 3 and 6 hours, and two empty slots.
		Assert.Contains("Chest1: 3ч.\n  Chest2: 6ч.\n  Chest3:  \n  Chest4:  \n", game.Screen);

		string screen = Click(game, "ChestsState.OnChestButton 0", "Caption: Взломать");
		Assert.Contains("Name: Маленький сундук\n  GoldRange: 200-500\n", screen);
		// Opening starts the first chest's timer, shown at 2h 59m.
		Click(game, "ChestsState.OpenButton", "Chest1: 2ч. 59м.");
		game.Until(() => Answered(game, "ChestsMsg"));
		Assert.True(OnServer(game, a => a.Chests.IsOpening && a.Chests.OpenId == 0));

		Click(game, "ChestsState.OnChestButton 0", "Price: 30\n");
		game.Until(() => InventoryInfoPanel.instance.VideoButton.interactable);
		// A video takes 30 minutes off the chest timer.
		Click(game, "InventoryInfoPanel.VideoButton", "Chest1: 2ч. 29м.");
		game.Until(() => game.Count("<- <ChestsMsg><OpCode>TimerReward") == 1 && Answered(game, "ChestsMsg"));
		// 149 to 150 minutes are left on the server.
		Assert.InRange(OnServer(game, a => a.Chests.TimeToOpen).TotalMinutes, 149, 150);

		// Opening at once now costs 25 crystals.
		Click(game, "ChestsState.OnChestButton 0", "Price: 25\n");
		int gold = OnServer(game, a => a.Gold), cristals = OnServer(game, a => a.Cristals);
		screen = Click(game, "ChestsState.CristallButton", "Caption: Ок\n");
		int rewardGold = Shown(screen, "GoldReward"), rewardCristals = Shown(screen, "CrystalsReward");
		Assert.InRange(rewardGold, 200, 500);
		Assert.Equal(gold + rewardGold, OnServer(game, a => a.Gold));
		// Crystals: 25 paid, plus any crystals in the reward.
		Assert.Equal(cristals - 25 + rewardCristals, OnServer(game, a => a.Cristals));
		Assert.Contains("Gold: " + (gold + rewardGold) + "\n", screen);
		// OK empties the first slot; the 6-hour chest stays in the second.
		Click(game, "ChestUnboxing.ButtonOk", "Chest1:  \n  Chest2: 6ч.\n");
		Assert.Equal(Chests.ChestTypes.None, OnServer(game, a => a.Chests.ChestList[0]));
	}

	[Fact]
	public void J14_SpheresShowEachCountNameAndDescription()
	{
		using var game = new GameFixture();
		// Adds 23 stones to the 100 each sphere type starts with.
		OpenInventory(game, a => a.Spheres.Add(new Chests.Reward { SphereTypes = new List<Spheres.SphereType> { Spheres.SphereType.Stone }, SphereCounts = new List<int> { 23 } }));
		// The first NextTab leads to potions, the second to spheres.
		Click(game, "InventoryState.NextTab", "Health: 3");
		Click(game, "InventoryState.NextTab", "Fire: 100\n  Air: 100\n  Lightning: 100\n  Water: 100\n  Forest: 100\n  Stone: 123\n");

		// The spheres' cells are clicked by their type name.
		string screen = Click(game, "SpheresState.OnCellButton Stone", "Name: Сфера камня\n");
		Assert.Contains("Description: Данный предмет необходим,\n    для улучшения мастерства\n", screen);
	}
}
