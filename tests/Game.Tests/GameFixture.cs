using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Example;
using GameServer;
using Networking;
using UnityEngine;
using ValbeLia.UI;
using Xunit;

// The engine and the game keep static state: the tests that run the game run one at a time.
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection { }

// The game-server stand-in in-process on a free loopback port, and the game started as the example
// starts it, on one device (one PlayerPrefs file); its player loop is stepped in real time.
public sealed class GameFixture : IDisposable
{
	public readonly Server Server = new Server();
	public readonly int Port;
	// What the client and the server print; the client logs each message it sends (->>>>) and receives
	// (<<<<-), the server each one it receives (<-) and sends (->).
	readonly StringWriter _log = new StringWriter();
	// Its writes lock it, so Log reads under the same lock.
	readonly TextWriter _out;
	readonly TextWriter _console = Console.Out, _errors = Console.Error;
	readonly string _prefs = Path.GetTempFileName();

	public GameFixture(string requiredVersion = null)
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		var socket = new TcpListener(IPAddress.Loopback, 0);
		socket.Start();
		Port = ((IPEndPoint)socket.LocalEndpoint).Port;
		socket.Stop();
		Server.Start(Port, requiredVersion);
		EngineHost.PlayerPrefsPath = _prefs;
		Console.SetOut(_out = TextWriter.Synchronized(_log));
		Console.SetError(Console.Out);
	}

	public string Log { get { lock (_out) return _log.ToString(); } }

	public string Screen { get { return Commands.Show(); } }

	public int Count(string text) { return Regex.Matches(Log, Regex.Escape(text)).Count; }

	// A start of the game; a later call is the next start on the same device. The scripts' static
	// state that a start changes goes back to what a new process starts with.
	public void Start()
	{
		EngineHost.Reset();
		Connection.Client = new WebSocketClient();
		LoginState.CharacterAutochoice = true;
		LoginState.UserName = null;
		MainState.CharacterInfo = null;
		MainState.IsCharacterSelectionRequested = false;
		SceneManager.IsFadeOutEnabled = true;
		CharacterListState.CharacterInfoList = null;
		typeof(SelectCharacter).GetField("isCharacterListReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		AttributesState.SetVisibleState(false);
		AttributesOldState.CharacterAttributes = null;
		foreach (var field in new[] { "_RaitingData", "_PlayerRaiting" })
			typeof(RaitingState).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(RaitingState).GetField("_LastRequestTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
		typeof(RaitingState).GetField("_CombatCount", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 100);
		foreach (var field in new[] { "_isSoundsOn", "_isMusicOn" })
			typeof(SettingsState).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(AudioManager).GetField("_isSoundsOn", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
		QualitySettings.SetQualityLevel(0);
		typeof(PurchaseManager).GetField("OnPurchaseConsumable", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		CombatSystem.Encounter.CurrentEncounter = null;
		CombatSceneManager.CombatCallbackQue.Clear();
		CombatSceneManager.IsEventExecuting = false;
		foreach (var handler in new[] { "CombatCallbackSequencedEvent", "EndTurnSequencedEvent" })
			typeof(CombatSceneManager).GetField(handler, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		CameraFollower.FollowedTransforms.Clear();
		foreach (var selected in new[] { "_selectedAbility", "_selectedPotion" })
			typeof(ValbeLia.UI.Combat.AbilityMenu).GetField(selected, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		ValbeLia.UI.Inventory.InventoryState.PlayerOutfit = null;
		ValbeLia.UI.Inventory.InventoryState.SetVisibleState(false);
		ValbeLia.UI.Inventory.RunesState.PlayerRunes = null;
		ValbeLia.UI.Inventory.ChestsState.PlayerChests = null;
		ValbeLia.UI.Inventory.SpheresState.PlayerSpheres = null;
		typeof(ValbeLia.UI.Inventory.InventoryInfoPanel).GetField("isInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		NetworkingSettings.ServerPort = (NetworkingSettings.NetworkPort)Port;
		ApplicationManager.DebugMode = true;
		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
	}

	// A new account's first start: it picks the first character offered and comes to the main menu.
	public void ToMainMenu()
	{
		Until(() => Count("<<<<-Server message:<Character><OpCode>ListResponse") == 2);
		Commands.Run("click SelectCharacter._selectButton");
		Until(() => Screen.Contains("Name: Player1"));
	}

	public void Until(Func<bool> condition, float seconds = 20)
	{
		var end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "Timed out. The screen:\n" + Screen);
			EngineHost.Step();
			Thread.Sleep(5);
		}
	}

	public void Dispose()
	{
		Server.Stop();
		EngineHost.Reset();
		Console.SetOut(_console);
		Console.SetError(_errors);
		File.Delete(_prefs);
	}
}
