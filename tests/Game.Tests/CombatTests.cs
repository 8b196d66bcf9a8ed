/*
 * Drives the game client through its engine host against the in-process server that GameFixture
 * starts. Each test builds a fresh fixture, clicks UI targets with Commands.Run and spins the
 * player loop with game.Until until the rendered screen text or the message log shows the expected
 * state. Menu and Arena bring the game to the main menu or to the player's first turn. Move picks
 * the first castable ability and ends the turn, and Play steps the clock until the next player
 * turn or the results. Assertions compare screen and log against the client's Encounter fighters
 * and the server's single account, which is read under a lock on its Accounts dictionary.
 * CombatRules.SearchTime is a static that each test sets before a search to control how long
 * matchmaking waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CombatSystem;
using Example;
using GameServer;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using ValbeLia.UI;
using ValbeLia.UI.Combat;
using Xunit;

// J22 and J23: matchmaking and the fight, run from the main menu against the server stand-in, then
// the rules of the combat sequencer.
[Collection("Game")]
public class CombatTests
{
	/// <summary>
	/// Prefix the client writes to the log before each message it receives; counting this prefix
	/// plus a message root tells how many of that message have arrived.
	/// </summary>
	const string Received = "<<<<-Server message:";
	/// <summary>
	/// Ability casts the client received; one move played out gives two of them, the player's cast
	/// and the opponent's answer.
	/// </summary>
	const string Cast = Received + "<CombatCallback><OpCode>AbilityCast";
	/// <summary>
	/// Result titles the summary screen shows for each reward type, matched against its Title line
	/// in J23.
	/// </summary>
	static readonly Dictionary<Effect.Reward.RewardType, string> Titles = new Dictionary<Effect.Reward.RewardType, string>
	{
		{ Effect.Reward.RewardType.Victory, "Победа" }, { Effect.Reward.RewardType.Defeat, "Поражение" }, { Effect.Reward.RewardType.Draw, "Ничья" }
	};

	[Fact]
	public void J22_ArenaSearchShowsItsTimerAndCancelBringsTheMenuBack()
	{
		using var game = Menu();
		// A one-minute search keeps a match from being found while the timer is read and the
		// search is cancelled.
		CombatRules.SearchTime = TimeSpan.FromMinutes(1);
		Commands.Run("click MenuState.OnArenaClick");
		// Waits for the server's Arena reply before checking that the menu links are hidden.
		game.Until(() => game.Count(Received + "<MatchMaking><OpCode>Arena") == 1);
		Assert.False(Scenes.MenuLinks.gameObject.activeInHierarchy);
		// Two seconds of engine time should make the search timer read 2; Until keeps stepping
		// frames in real time until that line appears.
		EngineHost.Step(2);
		game.Until(() => game.Screen.Contains("  Timer: 2\n"));

		Commands.Run("click MatchmakingTimer.cancelButton");
		game.Until(() => game.Count(Received + "<MatchMaking><OpCode>Cancel") == 1);
		game.Until(() => Scenes.MenuLinks.gameObject.activeInHierarchy);
		Assert.Contains("[MainMenu]", game.Screen);
		Assert.DoesNotContain("Timer:", game.Screen);
		// The count has no direction prefix, so it covers both sent and received Combat Start
		// messages: none may exist after a cancel.
		Assert.Equal(0, game.Count("<Combat><OpCode>Start"));

		// The next search starts the timer anew.
		Commands.Run("click MenuState.OnArenaClick");
		// The second Arena reply makes the count 2, and one engine second then shows Timer 1, so
		// the timer restarted from zero rather than continuing from the cancelled search.
		game.Until(() => game.Count(Received + "<MatchMaking><OpCode>Arena") == 2);
		EngineHost.Step(1);
		game.Until(() => game.Screen.Contains("  Timer: 1\n"));
	}

	[Fact]
	public void J23_FightFromTheMenuToItsResultsAndBack()
	{
		using var game = Menu();
		// Nine earlier fights on the account's fighter at index 1; the summary later shows 10/10,
		// and the server's count must reach 10.
		lock (game.Server.Accounts)
			game.Server.Accounts.Values.Single().Fighters[1].CombatCount = 9;
		// A zero search time lets the match start at once.
		CombatRules.SearchTime = TimeSpan.Zero;
		Commands.Run("click MenuState.OnArenaClick");
		game.Until(() => game.Screen.Contains("PlayerName: Player1") && game.Screen.Contains("EnemyName: "));
		Assert.Contains("[LoadCombat]", game.Screen);
		Assert.Contains("PlayerRating: <size=50>-</size>", game.Screen);
		Assert.Contains("  PlayerBR: 400\n", game.Screen);
		// The EnemyBR line is the opponent's Attributes.TotalWeight formatted with "0", so it is
		// rounded to a whole number.
		Assert.Contains("  EnemyBR: " + Opponent().Attributes.TotalWeight.ToString("0") + "\n", game.Screen);
		// Five engine seconds let the loading screen pass; PlayersTurn then waits for the
		// abilities button to become interactable.
		EngineHost.Step(5);
		game.Until(PlayersTurn);
		Assert.Contains(SceneManager.ActiveScene, new[] { SceneManager.Scenes.ForestArena_02, SceneManager.Scenes.FireArena, SceneManager.Scenes.FrozenArena });
		Assert.DoesNotContain("[MainMenu]", game.Screen);
		// TurnTimer gives int.MaxValue while no timer is shown, so the wait below holds until a
		// countdown appears and has dropped by at least 3, e.g. from 30 to 27.
		int timer = TurnTimer(game.Screen);
		EngineHost.Step(3);
		game.Until(() => TurnTimer(game.Screen) <= timer - 3);

		// A move; the opponent answers; both bars show the effects the server sent.
		var screens = new List<string>();
		var ability = Move(game);
		// The move names only the selected ability, targets character UID 2 and is sent for turn
		// 1.
		Assert.Contains("Client send:->>>> <Combat><OpCode>MakeMove</OpCode><Abilities><string>" + ability + "</string></Abilities><TargetCharacterUID>2</TargetCharacterUID><TurnNumber>1</TurnNumber>", game.Log);
		Play(game, screens);
		Assert.Equal(2, game.Count(Cast));
		// Percent rounds a health or energy part to a whole percent, e.g. 0.876 gives 88%, so the
		// bar text can be matched against the fighter's value.
		Assert.Contains("  EnemyHealth: " + Percent(Opponent().HealthPart) + "\n", game.Screen);
		Assert.Contains("  PlayerEnergy: " + Percent(Player().EnergyPart) + "\n", game.Screen);
		// A started combo shows its first step; the persistent effects have their slots.
		Assert.Equal(Player().PersistentEffects.Any(pe => pe is PersistentEffect.Combo),
			Scenes.UI.GetComponentsInChildren<ComboItem>().Any(item => item.Icon.color == Color.white));
		EngineHost.Step(1);
		game.Until(() => true);
		// Hidden persistent effects get no slot, so each grid's cloned slots equal the fighter's
		// visible effects.
		Assert.Equal(Player().PersistentEffects.Count(pe => !pe.Hidden), Slots("PlayerEffectGrid"));
		Assert.Equal(Opponent().PersistentEffects.Count(pe => !pe.Hidden), Slots("EnemyEffectGrid"));

		// A potion heals once the player is hurt; a pause resyncs the fight; then the fight goes on.
		bool drank = false, resynced = false;
		// Each pass makes one move and plays it out. A pass where the player is hurt and has not
		// yet drunk uses a potion first; otherwise, once, the app is paused to force a resync. The
		// loop ends when a chest or summary screen appears.
		while (!Results(game.Screen))
		{
			if (!drank && Player().Health < Player().Attributes.MaxHealth)
			{
				float health = Player().Health;
				Commands.Run("click AbilityMenu._potionsButton");
				Commands.Run("click AbilityMenu._healthPotionButton");
				game.Until(() => Player().Health > health);
				Assert.Contains("<CombatCallback><OpCode>AbilityCast</OpCode><AbilityName>PotionHealth</AbilityName>", game.Log);
				// The health bar animates, so the clock steps a quarter second on each check until
				// the bar text matches the fighter's new health part.
				game.Until(() => { EngineHost.Step(0.25f); return game.Screen.Contains("  PlayerHealth: " + Percent(Player().HealthPart) + "\n"); });
				Assert.Contains("  Potions: 1\n", game.Screen);
				drank = true;
			}
			else if (!resynced)
			{
				int turns = game.Count(Received + "<CombatCallback><OpCode>StartTurn");
				// After ApplicationPause(false) the client must send SyncRequire, and in answer a
				// second Combat Start and one more StartTurn arrive.
				EngineHost.ApplicationPause(false);
				game.Until(() => game.Count(Received + "<CombatCallback><OpCode>StartTurn") == turns + 1);
				Assert.Equal(2, game.Count(Received + "<Combat><OpCode>Start"));
				Assert.Contains("Client send:->>>> <Combat><OpCode>SyncRequire", game.Log);
				// Waits until the callback queue is drained, it is the player's turn and the fader
				// is gone, so the next Move clicks live buttons.
				game.Until(() => { EngineHost.Step(0.25f); return CombatSceneManager.CombatCallbackQue.Count == 0 && PlayersTurn() && !game.Screen.Contains("[ScreenFader]"); });
				resynced = true;
			}
			Move(game);
			Play(game, screens);
		}
		Assert.True(drank && resynced);
		// At least one screen captured during play showed a numeric floating text in the world UI.
		Assert.Contains(screens, s => Regex.IsMatch(s, @"\[WorldUI\]\n  FloatingText\(Clone\): \d+\n"));

		// The results: a won chest first, then the summary; OK leads back to the menu with the reward.
		var type = Opponent().Health > 0 ? Effect.Reward.RewardType.Defeat : Player().Health > 0 ? Effect.Reward.RewardType.Victory : Effect.Reward.RewardType.Draw;
		var reward = CombatRules.Rewards[type];
		// A won chest has its own screen first; NextButton moves on to the summary.
		if (game.Screen.Contains("ChestTitle: "))
		{
			Assert.Contains("  ChestName: Деревянный сундук\n", game.Screen);
			Commands.Run("click NextButton");
		}
		string results = game.Screen;
		Assert.Contains("  Title: " + Titles[type] + "\n", results);
		// Ten fights: the nine set on the server plus this one.
		Assert.Contains("  RatingValue: К.Р. - 10/10\n", results);
		Assert.Contains("  Gold: +" + reward.Gold + "\n", results);
		Assert.Contains("  Experience: +" + reward.Experience + "\n", results);

		Commands.Run("click OkButton");
		Assert.Contains("Show rait us dialog.", game.Log);
		// The menu's gold is the server's start gold plus the reward's gold.
		game.Until(() => game.Screen.Contains("[MainMenu]") && game.Screen.Contains("Gold: " + (Server.StartGold + reward.Gold) + "\n"));
		Assert.Contains("Experience: " + reward.Experience + "/", game.Screen);
		Assert.Equal(SceneManager.Scenes.Menu, SceneManager.ActiveScene);
		lock (game.Server.Accounts)
			Assert.Equal(10, game.Server.Accounts.Values.Single().Fighters[1].CombatCount);

		// The next fight loads its arena again.
		Commands.Run("click MenuState.OnArenaClick");
		game.Until(() => game.Screen.Contains("[LoadCombat]"));
		EngineHost.Step(5);
		game.Until(PlayersTurn);
	}

	[Fact]
	public void TheSequencerPlaysOneCallbackAtATimeWithItsEffectsAlreadyApplied()
	{
		using var game = Arena();
		// Records each sequenced callback with the engine time, the frame and the enemy's health
		// at the moment the sequencer plays it.
		var played = new List<(Message.CombatCallback message, float time, int frame, float enemyHealth)>();
		var enemy = Encounter.CurrentEncounter.Fighters[1];
		CombatSceneManager.CombatCallbackSequencedEvent += message => played.Add((message, Time.time, Time.frameCount, enemy.Health));
		float before = enemy.Health;
		Move(game);
		game.Until(() => game.Count(Cast) == 2);
		EngineHost.Step(1);
		// After one engine second exactly one callback has played, the sequencer is still
		// executing it and more are queued, so the callbacks wait their turn.
		game.Until(() => played.Count > 0);
		Assert.Single(played);
		Assert.True(CombatSceneManager.IsEventExecuting);
		Assert.NotEmpty(CombatSceneManager.CombatCallbackQue);

		Play(game, null);
		// Each callback played on a frame of its own.
		Assert.True(played.Select(p => p.frame).Distinct().Count() == played.Count);
		var cast = played[0];
		Assert.Equal(Message.CombatCallback.OperationCodes.AbilityCast, cast.message.OpCode);
		// The next callback waits out the cast's duration, given in milliseconds, with 0.3 s of
		// slack for the quarter-second steps.
		Assert.True(played[1].time - cast.time >= Ability.AbilityNameToAbility[cast.message.AbilityName].CastDuration / 1000f - 0.3f);
		// The enemy's health at play time already includes the cast's health changes aimed at the
		// enemy, summed and clamped to 0..max; e.g. 100 before and −12.5 gives 87.5, compared to 3
		// decimals.
		float damage = cast.message.Effects.OfType<Effect.HealthChange>().Where(e => e.TargetUID == enemy.CombatSpecificCharacterUID).Sum(e => e.Value);
		Assert.Equal(Mathf.Clamp(before + damage, 0, enemy.Attributes.MaxHealth), cast.enemyHealth, 3);
	}

	[Fact]
	public void AMoveAfterItsTurnHasEndedIsDropped()
	{
		using var game = Arena();
		Commands.Run("click AbilityMenu._abilitiesButton");
		Commands.Run("click AbilityButton(Clone) 1");
		Commands.Run("click AbilityDescription.UseButton");
		Assert.NotNull(AbilityMenu.SelectedAbility);
		// Turn time is in milliseconds; stepping past it plus 2 s ends the turn with the ability
		// still selected but not sent.
		EngineHost.Step(Encounter.TurnTime / 1000f + 2);
		game.Until(() => !PlayersTurn());
		// The expired selection is cleared, and no MakeMove went out in either direction.
		Assert.Null(AbilityMenu.SelectedAbility);
		Assert.Equal(0, game.Count("<Combat><OpCode>MakeMove"));
	}

	// A new account's first character in the main menu.
	static GameFixture Menu()
	{
		var game = new GameFixture();
		game.Start();
		game.ToMainMenu();
		return game;
	}

	// From the main menu to the player's first turn in the arena.
	static GameFixture Arena()
	{
		var game = Menu();
		CombatRules.SearchTime = TimeSpan.Zero;
		Commands.Run("click MenuState.OnArenaClick");
		game.Until(() => game.Screen.Contains("[LoadCombat]"));
		EngineHost.Step(5);
		game.Until(PlayersTurn);
		return game;
	}

	// Opens the abilities, takes the first one the fighter can cast and moves; returns when the
	// server's answer has come.
	static string Move(GameFixture game)
	{
		Commands.Run("click AbilityMenu._abilitiesButton");
		EngineHost.Step(0.01f);
		// Only active ability toggles are listed, so FindIndex + 1 is the 1-based number the click
		// takes; e.g. the first interactable toggle at index 2 gives "AbilityButton(Clone) 3".
		var toggles = UnityEngine.Object.FindObjectsOfType<Toggle>().Where(t => t.name == "AbilityButton(Clone)" && t.isActiveAndEnabled).ToList();
		Commands.Run("click AbilityButton(Clone) " + (toggles.FindIndex(t => t.interactable) + 1));
		Commands.Run("click AbilityDescription.UseButton");
		string ability = AbilityMenu.SelectedAbility;
		// Counts casts before ending the turn, so the wait ends on the first new cast.
		int casts = game.Count(Cast);
		Commands.Run("click AbilityMenu._endTurnButton");
		game.Until(() => game.Count(Cast) > casts);
		return ability;
	}

	// Plays the callbacks, the clock a quarter second a frame, until the player's next turn or the
	// results.
	static void Play(GameFixture game, List<string> screens)
	{
		game.Until(() =>
		{
			EngineHost.Step(0.25f);
			screens?.Add(game.Screen);
			// Allows 60 real seconds, since one turn can hold several callbacks with their
			// durations.
			return PlayersTurn() || Results(game.Screen);
		}, 60);
	}

	static Encounter.Fighter Player() { return Encounter.CurrentEncounter.Fighters[0]; }

	static Encounter.Fighter Opponent() { return Encounter.CurrentEncounter.Fighters[1]; }

	static bool PlayersTurn()
	{
		// It is the player's turn when the abilities button exists and is interactable; outside
		// combat Find returns null and this is false.
		var button = GameObject.Find("AbilitiesButton");
		return button != null && button.GetComponent<Button>().interactable;
	}

	static bool Results(string screen)
	{
		// A chest screen or a summary title both mean the fight is over.
		return screen.Contains("ChestTitle: ") || screen.Contains("  Title: ");
	}

	static int TurnTimer(string screen)
	{
		var timer = Regex.Match(screen, @"TurnTimer: (\d+)");
		// Gives int.MaxValue when no turn timer is shown.
		return timer.Success ? int.Parse(timer.Groups[1].Value) : int.MaxValue;
	}

	static string Percent(float part)
	{
		return Mathf.RoundToInt(part * 100) + "%";
	}

	// The persistent effects shown in a status panel's grid: the slots cloned from its template.
	static int Slots(string grid)
	{
		// Only clones count; the template slot itself is left out.
		return GameObject.Find(grid).GetComponentsInChildren<PersistentEffectSlot>().Count(s => s.name.EndsWith("(Clone)"));
	}
}
