/*
 * Drives the rating screen, the promo code window, the settings and the moderator menu through
 * Commands clicks on a running GameFixture. Each test then checks three things: the Screen text,
 * the message Log and the server's Account records. Most tests start the client, reach the main
 * menu, and change server accounts before the click that makes the client ask for them. Server
 * state is read or written inside lock (game.Server.Accounts), either directly or through Account
 * and Server. game.Until polls a condition while client and server run, so the asserts after it
 * see a settled screen.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Example;
using Shared;
using UnityEngine;
using ValbeLia.UI;
using Xunit;
using ChestTypes = Inventory.Chests.ChestTypes;

// J18 to J21: the rating, promo codes, settings and the moderator menu, run from the example's scenes
// against the server stand-in.
[Collection("Game")]
public class RatingTests
{
	/// <summary>
	/// Log prefix of messages the client receives; joined with a message's opening tags, it counts
	/// server replies of that kind.
	/// </summary>
	const string Received = "<<<<-Server message:";

	/// <summary>
	/// Finds the single account with this name while holding the accounts lock; Single throws when
	/// none or several match, which fails the test.
	/// </summary>
	static GameServer.Account Account(GameFixture game, string name)
	{
		lock (game.Server.Accounts)
			return game.Server.Accounts.Values.Single(a => a.Name == name);
	}

	[Fact]
	public void J18_RatingShowsTheTopRowsAndThePlayersOwnRowInOrder()
	{
		// The fixture is disposed when the test ends.
		using var game = new GameFixture();
		game.Start();
		game.ToMainMenu();
		lock (game.Server.Accounts)
		{
			// Ten others above the player, 2000 down to 1100; the player is 11th, past the rows in view.
			for (int i = 0; i < 10; i++)
			{
				// The asserts below expect these ten to be listed as Player2 to Player11, in
				// rating order.
				var other = game.Server.GetAccount("other" + i);
				var info = game.Server.CreateCharacter(other, CharacterTypes.Fire);
				// Using i + 2 gives the first and highest other level 2, which the Position 1 row
				// checks below.
				info.Experience = Character.Info.LevelToExperience(i + 2);
				// Ratings run 2000, 1900 and so on down to 1100, all above the player's 1050.
				other.Fighters[info.CharacterID].Raiting = 2000 - 100 * i;
			}
			var player = game.Server.Accounts.Values.Single(a => a.Name == "Player1");
			player.Fighters[player.Characters[0].CharacterID].Raiting = 1050;
			// With fifteen fights the player gets a numbered position; the calibration test shows
			// 3 fights giving none.
			player.Fighters[player.Characters[0].CharacterID].CombatCount = 15;
		}

		Commands.Run("click MenuState.OnRaitingButton");
		// Waits for both the header and the player's 11th row, since the rows only fill after the
		// rating reply.
		game.Until(() => game.Screen.Contains("Header: Рейтинг") && game.Screen.Contains("Position: 11."));
		string screen = game.Screen;
		var names = Regex.Matches(screen, @"UserName: (\w+)").Select(m => m.Groups[1].Value).ToList();
		// Twelve names: ten others, the player's row at position 11, and the same row pinned below
		// the view.
		Assert.Equal(Enumerable.Range(2, 10).Select(i => "Player" + i).Append("Player1").Append("Player1"), names);
		var ratings = Regex.Matches(screen, @"Raiting: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToList();
		// Ratings follow the same twelve rows: 2000 down to 1100, then 1050 twice.
		Assert.Equal(Enumerable.Range(0, 10).Select(i => 2000 - 100 * i).Append(1050).Append(1050), ratings);
		Assert.Contains("Position: 1.\n  UserName: Player2\n  Level: 2 ур.\n", screen);
		// The whole screen, pinned row included, comes from a single rating request.
		Assert.Equal(1, game.Count("<- <RaitingMsg><OpCode>Request</OpCode>"));
	}

	// A new account's first character with its fights, and others' fighters rated 1000 above it; then
	// the rating.
	static void OpenRating(GameFixture game, int others, int combatCount)
	{
		// combatCount decides whether the player's row shows calibration fights or a numbered
		// position.
		game.Start();
		game.ToMainMenu();
		lock (game.Server.Accounts)
		{
			for (int i = 0; i < others; i++)
			{
				var other = game.Server.GetAccount("other" + i);
				// Each other account gets one Air character rated 1000.
				other.Fighters[game.Server.CreateCharacter(other, CharacterTypes.Air).CharacterID].Raiting = 1000;
			}
			var player = game.Server.Accounts.Values.Single(a => a.Name == "Player1");
			player.Fighters[player.Characters[0].CharacterID].CombatCount = combatCount;
		}
		Commands.Run("click MenuState.OnRaitingButton");
	}

	[Fact]
	public void J18_CalibratingPlayerRowShowsItsFightsInsteadOfAPosition()
	{
		using var game = new GameFixture();
		OpenRating(game, 12, 3);
		// With 3 fights the row shows 3 of 10 calibration fights and a dash in place of a
		// position.
		game.Until(() => game.Screen.Contains("Calibration: К.Р. - 3/10"));
		Assert.Contains("NoPosition: -", game.Screen);
	}

	[Fact]
	public void J18_TenRowsFitInViewWithoutScrolling()
	{
		using var game = new GameFixture();
		// Nine others plus the player make ten rows.
		OpenRating(game, 9, 0);
		game.Until(() => game.Screen.Contains("Position: 10."));
		// One more frame so the scroll view lays out before its scrollbar is read.
		EngineHost.Step(1);
		// The scrollbar is expected to stay at 1 after layout, since all ten rows fit.
		Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<UnityEngine.UI.Scrollbar>().value);
		// The player's own row is in view, so it is not pinned below as well.
		Assert.Single(Regex.Matches(game.Screen, "UserName: Player1\n"));
	}

	// The settings, opened from the main menu, then their promo code button.
	static void OpenPromoCode(GameFixture game)
	{
		// Waits for the settings screen, shown by its Sounds line, before pressing the promo code
		// button on it.
		Commands.Run("click SettingsButton");
		game.Until(() => game.Screen.Contains("Sounds: "));
		Commands.Run("click PromoCodeButton");
	}

	[Fact]
	public void J19_PromoCodeCreditsAGoodCodeOnceAndRefusesAWrongOne()
	{
		using var game = new GameFixture();
		game.Start();
		game.ToMainMenu();
		OpenPromoCode(game);
		// An empty Code line means the input is shown, so the code has not yet been used on this
		// device.
		game.Until(() => game.Screen.Contains("  Code: \n"));

		// A code the server does not know is refused with the error text and credits nothing.
		Commands.Run("type PromoCodeState._codeInputField NOSUCHCODE");
		Commands.Run("click PromoCodeState._okButton");
		game.Until(() => game.Screen.Contains("Error: Неверный код!"));
		Commands.Run("type PromoCodeState._codeInputField welcome");
		Commands.Run("click PromoCodeState._okButton");
		game.Until(() => game.Screen.Contains("Reward: 100"));
		// Credited once: the server account holds exactly 100 above the start amount.
		Assert.Equal(GameServer.Server.StartCristals + 100, Server(game, () => Account(game, "Player1").Cristals));
		// The top bar follows once the server's funds reach the client.
		game.Until(() => game.Screen.Contains("Crystals: " + (GameServer.Server.StartCristals + 100) + "\n"));
		// Client-side flag in PlayerPrefs that hides the input on later starts.
		Assert.Equal("True", PlayerPrefs.GetString("PromoCodeOwned"));
		Commands.Run("click PromoCodeReward.OnClose");
		game.Until(() => !game.Screen.Contains("Reward: 100"));

		// The next start: the client knows the code is used.
		game.Start();
		// Starting again keeps PlayerPrefs, so the flag set by the redeem survives.
		game.Until(() => game.Screen.Contains("Name: Player1"));
		OpenPromoCode(game);
		// No Until here: the used-code text is on screen as soon as the window opens, with no
		// server round trip.
		Assert.Contains("Text: Вы уже использовали промокод", game.Screen);
		Assert.DoesNotContain("  Code: ", game.Screen);

		// The app's data cleared on the same device: the same account, and the server refuses the code again.
		PlayerPrefs.DeleteKey("PromoCodeOwned");
		// With the flag gone the input shows again, so only the server can refuse the second
		// redeem.
		Commands.Run("click PromoCodeButton");
		game.Until(() => game.Screen.Contains("  Code: \n"));
		Commands.Run("type PromoCodeState._codeInputField WELCOME");
		Commands.Run("click PromoCodeState._okButton");
		game.Until(() => game.Screen.Contains("Error: Неверный код!"));
		// Crystals are unchanged by the refused second attempt.
		Assert.Equal(GameServer.Server.StartCristals + 100, Server(game, () => Account(game, "Player1").Cristals));
	}

	[Fact]
	public void J19_MalformedPromoCodeIsRefusedBeforeSending()
	{
		using var game = new GameFixture();
		game.Start();
		game.ToMainMenu();
		OpenPromoCode(game);
		game.Until(() => game.Screen.Contains("  Code: \n"));

		// Lengths 2 and 14 fall outside 3 to 12, and the semicolon is not an allowed character.
		foreach (var (code, error) in new[] { ("AB", "Содержит менее 3 символов!"), ("WELCOMEWELCOME", "Содержит более 12 символов!"), ("WEL;COME", "Содержит недопустимые символы!") })
		{
			Commands.Run("type PromoCodeState._codeInputField " + code);
			Commands.Run("click PromoCodeState._okButton");
			// Checked right after the click with no wait, since the check is made on the client.
			Assert.Contains("Error: " + error, game.Screen);
		}
		// After one frame for any send to reach the log, no PromoCode message is found at all.
		EngineHost.Step(1);
		Assert.Equal(0, game.Count("<PromoCode>"));
	}

	[Fact]
	public void J20_SettingsPersistAcrossARestartAndApply()
	{
		using var game = new GameFixture();
		game.Start();
		game.ToMainMenu();
		Commands.Run("click SettingsButton");
		// Defaults on a first start: sounds and music on.
		game.Until(() => game.Screen.Contains("Sounds: on"));
		Assert.Contains("Music: on", game.Screen);
		// Sound state is read from AudioManager's private flag, music from the camera's
		// AudioSource.
		Assert.True(SoundsOn() && Camera.main.GetComponent<AudioSource>().enabled);

		Commands.Run("click SettingsState.SoundsToggle");
		Commands.Run("click SettingsState.MusicToggle");
		Commands.Run("click SettingsState.AntialiasingToggle");
		// Setting the slider to 2 applies that quality level at once.
		Commands.Run("click SettingsState.QualitySlider 2");
		Assert.False(SoundsOn());
		Assert.False(Camera.main.GetComponent<AudioSource>().enabled);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Commands.Run("click PolicyButton");
		Assert.Contains("OpenURL: http://www.studio-site.example", game.Log);
		Commands.Run("click PromoCodeButton");
		game.Until(() => game.Screen.Contains("  Code: \n"));

		// Restart: each setting below must come back from storage and be applied again, not only
		// shown.
		game.Start();
		game.Until(() => game.Screen.Contains("Name: Player1"));
		Assert.False(SoundsOn());
		Assert.False(Camera.main.GetComponent<AudioSource>().enabled);
		Commands.Run("click SettingsButton");
		game.Until(() => game.Screen.Contains("Sounds: off"));
		Assert.Contains("Music: off", game.Screen);
		// The single antialiasing toggle pressed earlier leaves it on after the restart.
		Assert.Contains("Antialiasing: on", game.Screen);
		// Sounds are stored as 0 for off.
		Assert.Equal(0, PlayerPrefs.GetInt("Sounds"));
	}

	[Fact]
	public void J21_ModeratorMenuGrantsInTheEditorOnly()
	{
		using (var device = new GameFixture())
		{
			device.Start();
			device.ToMainMenu();
			// Outside the editor the button is disabled, and the click helper throws with this
			// message instead of clicking.
			Assert.Equal("ModeratorButton is disabled", Assert.Throws<ArgumentException>(() => Commands.Run("click ModeratorButton")).Message);
		}

		// The editor: a device of its own, with its own PlayerPrefs and account.
		using var game = new GameFixture();
		game.Start();
		// Set after Start but before the menu is reached, so the main menu shows the button
		// enabled.
		EngineHost.IsEditor = true;
		game.ToMainMenu();
		Commands.Run("click ModeratorButton");
		game.Until(() => game.Screen.Contains("TimeLine: off"));
		Commands.Run("click GodMenu.OnCristalsButton");
		// Each grant is confirmed by its message before the next click.
		game.Until(() => game.Screen.Contains("Message: Получено 500 рубинов."));
		Commands.Run("click GodMenu.OnGoldButton");
		game.Until(() => game.Screen.Contains("Message: Получено 10000 золота."));
		Commands.Run("click GodMenu.OnChestButton Golden");
		game.Until(() => game.Screen.Contains("Message: Получен Golden сундук."));
		// Start funds plus grants: 1000 + 10000 = 11000 gold and 600 + 500 = 1100 crystals.
		game.Until(() => game.Screen.Contains("Gold: 11000") && game.Screen.Contains("Crystals: 1100"));
		var account = Account(game, "Player1");
		lock (game.Server.Accounts)
		{
			Assert.Equal(11000, account.Gold);
			Assert.Equal(1100, account.Cristals);
			Assert.Contains(ChestTypes.Golden, account.Chests.ChestList);
		}
		var fighter = account.Fighters[account.Characters[0].CharacterID];
		Commands.Run("click GodMenu.OnRatingReset");
		// Reset gives 1000 and the increase adds 10; both are seen first on the client's fighter.
		game.Until(() => MainState.Fighter.Raiting == 1000);
		Commands.Run("click GodMenu.OnRatingIncrease");
		game.Until(() => MainState.Fighter.Raiting == 1010);
		// The server's record matches the client's 1010.
		Assert.Equal(1010, Server(game, () => fighter.Raiting));

		// Reset and experience go through the attributes' messages (CharacterAttributes), answered with the character.
		int sets = game.Count(Received + "<Character><OpCode>Set");
		Commands.Run("click GodMenu.OnLevelUpButton");
		// Experience above zero on the server shows the level-up reached it.
		game.Until(() => Server(game, () => account.Characters[0].Experience) > 0);
		Commands.Run("click GodMenu.OnChracterResetButton");
		game.Until(() => game.Count(Received + "<Character><OpCode>Set") >= sets + 2);
	}

	/// <summary>
	/// Runs read under the accounts lock and returns its result, so a server value can be polled in
	/// Until or compared in an assert.
	/// </summary>
	static T Server<T>(GameFixture game, Func<T> read)
	{
		lock (game.Server.Accounts)
			return read();
	}

	static bool SoundsOn()
	{
		// GetField returns null when the field is missing, so a renamed field shows up here as a
		// NullReferenceException.
		return (bool)typeof(AudioManager).GetField("_isSoundsOn", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}
}
