using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using Networking;
using UnityEngine;
using ValbeLia.UI;
using Xunit;
using Info = Shared.Character.Info;

// J1 to J5: the start of the game, run from the example's scenes against the server stand-in.
[Collection("Game")]
public class StartTests
{
	/// <summary>
	/// Joined with the head of a message, this counts how many replies of that kind have reached
	/// the client.
	/// </summary>
	const string Received = "<<<<-Server message:";

	[Fact]
	public void J1_LoaderRunsItsCommandsAndLoadsTheMenu()
	{
		using var game = new GameFixture();
		game.Start();
		game.Until(() => game.Screen.Contains("[ScreenFader]"));
		var progress = new HashSet<string>();
		// Percentages are gathered on every poll because the bar may show several values between
		// checks; polling ends once the Connection singleton exists and is active.
		game.Until(() =>
		{
			var bar = Regex.Match(game.Screen, @"ProgressBar: (\d+)%");
			if (bar.Success)
				progress.Add(bar.Groups[1].Value);
			return Connection.Instance && Connection.Instance.isActiveAndEnabled;
		});
		Assert.Contains("LoadingText: Загрузка...", game.Screen);
		// More than three distinct values, including 0 and 100, show that the bar moved in steps
		// rather than jumping straight to the end.
		Assert.True(progress.Count > 3 && progress.Contains("0") && progress.Contains("100"), string.Join(" ", progress));
		var commands = new[] { "LoadPolicy", "LoadShaderVariants", "LoadScene" }.Select(c => game.Log.IndexOf("Loader: Execute " + c)).ToList();
		// IndexOf returns -1 for a missing line, so a first index of zero or more plus a strict
		// order proves that all three commands ran in sequence.
		Assert.True(commands[0] >= 0 && commands[0] < commands[1] && commands[1] < commands[2], string.Join(" ", commands));
		Assert.Equal(SceneManager.Scenes.Menu, SceneManager.ActiveScene);
		Assert.DoesNotContain("[ScreenFader]", game.Screen);
	}

	[Fact]
	public void J2_LogsInWithTheDeviceAccountAndAgainAfterADrop()
	{
		using var game = new GameFixture();
		game.Start();
		game.Until(() => game.Count(Received + "<Character><OpCode>ListResponse") == 2);
		Assert.Contains("[SelectCharacter]", game.Screen);
		Assert.Contains("<- <Login><OpCode>Null</OpCode><AuthMethod>Device</AuthMethod><Version>" + ApplicationManager.AppVersion + "</Version><Account>" + ApplicationManager.DeviceID + "</Account>", game.Log);
		Assert.Equal(ApplicationManager.DeviceID, PlayerPrefs.GetString("Account"));
		Assert.Equal("Player1", LoginState.UserName);
		Assert.True(PlayerPrefs.HasKey("ShowDebug") && PlayerPrefs.HasKey("TimeScale"));

		// Restarting the server on the same port acts as a dropped link; the client must log in
		// again by itself, which the second Login reply, the third list response and exactly two
		// sent logins confirm.
		game.Server.Stop();
		game.Server.Start(game.Port);
		game.Until(() => game.Count(Received + "<Login><OpCode>Login</OpCode>") == 2 && game.Count(Received + "<Character><OpCode>ListResponse") == 3);
		Assert.Equal(2, game.Count("<- <Login>"));
		Assert.Contains("[SelectCharacter]", game.Screen);
	}

	[Fact]
	public void J3_RefusedVersionShowsBothVersionsAndQuits()
	{
		using var game = new GameFixture("2.0");
		game.Start();
		game.Until(() => game.Screen.Contains("Несовместимая версия " + ApplicationManager.AppVersion + ", требуется клиент версии 2.0"));
		Assert.False(EngineHost.QuitRequested);
		Commands.Run("click MessageBox.ButtonOk");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void J4_NewAccountCreatesItsFirstCharacter()
	{
		using var game = new GameFixture();
		// A type shown last on this device: with no characters the first type is offered, and shown.
		PlayerPrefs.SetInt("LastCharacter", (int)Scenes.Playable[2]);
		game.Start();
		game.Until(() => game.Count(Received + "<Character><OpCode>ListResponse") == 2);
		Assert.Contains(CharacterListState.CharacterToDescription[Scenes.Playable[0]].Split('\n')[0], game.Screen);
		var markers = UnityEngine.Object.FindObjectOfType<SelectCharacter>().transform.Find("Markers");
		// Waits until the shown marker's graphic has fully faded in before any click, so the info
		// panel belongs to the first type.
		game.Until(() => markers.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Graphic>().canvasRenderer.GetAlpha() == 1);
		Commands.Run("click SelectCharacter.OnInfoButton");
		game.Until(() => game.Screen.Contains(CharacterListState.Char2Special[Scenes.Playable[0]].Trim()));
		// Next moves through every remaining playable type, so the last type is selected when the
		// select button is pressed.
		foreach (var type in Scenes.Playable.Skip(1))
		{
			Commands.Run("click SelectCharacter.OnNextButton");
			game.Until(() => game.Screen.Contains(CharacterListState.CharacterToDescription[type].Split('\n')[0]));
		}
		Commands.Run("click SelectCharacter._selectButton");
		game.Until(() => game.Screen.Contains("[MainMenu]") && game.Screen.Contains("Name: Player1"));
		Assert.Contains("<- <Character><OpCode>CreateFirst</OpCode><CharacterInfo><CharacterType>" + Scenes.Playable.Last() + "</CharacterType>", game.Log);
		Assert.Equal(Scenes.Playable.Last(), MainState.CharacterInfo.CharacterType);
		Assert.Contains("Level: 1\n", game.Screen);
	}

	[Fact]
	public void J5_NextStartChoosesTheLastCharacterAndShowsTheMenu()
	{
		using var game = new GameFixture();
		game.Start();
		game.Until(() => game.Count(Received + "<Character><OpCode>ListResponse") == 2);
		Commands.Run("click SelectCharacter._selectButton");
		game.Until(() => game.Screen.Contains("Name: Player1"));
		// Single also asserts that this run's device login made exactly one account.
		lock (game.Server.Accounts)
		{
			var account = game.Server.Accounts.Values.Single();
			account.Gold = 1234;
			account.Cristals = 56;
			account.Characters[0].Experience = 150;
			account.Characters[0].Energy = 5;
		}

		// The second start should pick the last character by itself and open the menu with the
		// edited values.
		game.Start();
		game.Until(() => game.Screen.Contains("Name: Player1"));
		// The bar is progress within the current level; were a level to span 100 to 300,
		// experience 150 would show round(100 × 50 / 200) = 25%.
		int level = Info.ExperienceToLevel(150), from = Info.LevelToExperience(level), to = Info.LevelToExperience(level + 1);
		string screen = game.Screen;
		Assert.Contains("Level: " + level + "\n", screen);
		Assert.Contains("Experience: 150/" + to + "\n", screen);
		Assert.Contains("ExperienceBar: " + Mathf.RoundToInt(100f * (150 - from) / (to - from)) + "%", screen);
		Assert.Contains("Energy: 5/20\n", screen);
		Assert.Contains("Gold: 1234\n", screen);
		Assert.Contains("Crystals: 56\n", screen);
		// Across both starts, the log holds exactly one Set request for character 1.
		Assert.Equal(1, game.Count("<- <Character><OpCode>Set</OpCode><CharacterInfo><CharacterID>1</CharacterID>"));

		// Stepping the host by 61 should restore one energy point, raising 5/20 to 6/20.
		EngineHost.Step(61);
		game.Until(() => game.Screen.Contains("Energy: 6/20"));
	}
}
