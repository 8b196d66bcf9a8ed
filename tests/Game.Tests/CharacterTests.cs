/*
 * xUnit tests in the shared "Game" collection that drive the running client through a GameFixture
 * and check what it shows. Each test reaches the attributes screen through OpenAttributes, then
 * presses controls by name with Commands.Run and waits with game.Until for text to appear in
 * game.Screen. Server-side account state is changed or read directly on game.Server.Accounts under
 * a lock on that collection. Sent requests are checked by searching game.Log or counting them with
 * game.Count.
 */
using System.Linq;
using CombatSystem;
using Example;
using ValbeLia.UI;
using Xunit;
using Info = Shared.Character.Info;

// J6 to J9: the character list, attributes, abilities and combos, reached from the main menu.
[Collection("Game")]
public class CharacterTests
{
	/// <summary>
	/// Start of a logged character Create request; tests search game.Log for it with the character
	/// type appended, and count it with game.Count.
	/// </summary>
	const string Create = "<- <Character><OpCode>Create</OpCode>";

	// A new account creates its first character (the first one offered) and opens the attributes screen.
	static void OpenAttributes(GameFixture game)
	{
		game.Start();
		game.ToMainMenu();
		Commands.Run("click MenuState.OnCharacterButton");
		// A "Stamina: " line on screen is how every test here recognises the attributes screen.
		game.Until(() => game.Screen.Contains("Stamina: "));
	}

	static void OpenCharacterList(GameFixture game)
	{
		Commands.Run("click AttributesState.OnChangeCharacter");
		// The list opens on the current character, whose Select line reads "Выбран"; another owned
		// character reads "Выбрать" instead, as the J6 test checks after stepping back.
		game.Until(() => game.Screen.Contains("Select: Выбран\n"));
	}

	static string Description(Shared.CharacterTypes type)
	{
		// Only the first line of the type's description is matched, prefixed as the screen labels
		// it.
		return "Description: " + CharacterListState.CharacterToDescription[type].Split('\n')[0];
	}

	[Fact]
	public void J6_CharacterListBuysACharacterAndSwitchesBack()
	{
		using var game = new GameFixture();
		OpenAttributes(game);
		OpenCharacterList(game);
		// The list first shows Playable[0], the character OpenAttributes created.
		Assert.Contains(Description(Scenes.Playable[0]), game.Screen);
		Commands.Run("click CharacterListState.OnNextButton");
		game.Until(() => game.Screen.Contains(Description(Scenes.Playable[1])));
		// Playable[1] is not owned yet, so its page shows the price and no Select line.
		Assert.Contains("Price: " + Shared.Character.NewCharacterCost + "\n", game.Screen);
		Assert.DoesNotContain("Select: ", game.Screen);

		Commands.Run("click CharacterListState._buyButton");
		// After the purchase the new character becomes current and the list closes, as the missing
		// Description line shows; the balance must be 600 minus the cost.
		game.Until(() => MainState.CharacterInfo.CharacterType == Scenes.Playable[1]);
		game.Until(() => game.Screen.Contains("Crystals: " + (600 - Shared.Character.NewCharacterCost) + "\n") && !game.Screen.Contains("Description: "));
		Assert.Contains(Create + "<CharacterInfo><CharacterType>" + Scenes.Playable[1] + "</CharacterType>", game.Log);
		Assert.Contains("Level: 1\n", game.Screen);

		// The account's first character gets 150 experience on the server; once it is selected
		// again the screen must show level 2 and 150 out of the level-3 threshold.
		lock (game.Server.Accounts)
			game.Server.Accounts.Values.Single().Characters[0].Experience = 150;
		Commands.Run("click MenuState.OnCharacterButton");
		game.Until(() => game.Screen.Contains("Stamina: "));
		OpenCharacterList(game);
		Assert.Contains(Description(Scenes.Playable[1]), game.Screen);
		// Stepping back reaches Playable[0], owned but not current.
		Commands.Run("click CharacterListState.OnPrevButton");
		game.Until(() => game.Screen.Contains("Select: Выбрать\n"));
		Commands.Run("click CharacterListState._selectButton");
		game.Until(() => game.Screen.Contains("Level: 2\n") && !game.Screen.Contains("Description: "));
		Assert.Equal(Scenes.Playable[0], MainState.CharacterInfo.CharacterType);
		Assert.Contains("Experience: 150/" + Info.LevelToExperience(3) + "\n", game.Screen);
		// One Create in the whole run: selecting an owned character must not send one.
		Assert.Equal(1, game.Count(Create));
	}

	[Fact]
	public void J6_TooFewCrystalsOpensBuyResourcesAndSendsNothing()
	{
		using var game = new GameFixture();
		OpenAttributes(game);
		// The balance drops to 100 before the list opens, so the client already knows it.
		lock (game.Server.Accounts)
			game.Server.Accounts.Values.Single().Cristals = 100;
		OpenCharacterList(game);
		game.Until(() => game.Screen.Contains("Crystals: 100\n"));
		Commands.Run("click CharacterListState.OnNextButton");
		game.Until(() => game.Screen.Contains(Description(Scenes.Playable[1])));

		Commands.Run("click CharacterListState._buyButton");
		// The client catches the shortfall itself: it opens a BuyResourcesMessage for the cost
		// minus 100 and sends no Create.
		game.Until(() => game.Screen.Contains("[BuyResourcesMessage]\n  Amount: " + (Shared.Character.NewCharacterCost - 100) + "\n"));
		Assert.Equal(0, game.Count(Create));
	}

	[Fact]
	public void J6_ServerRefusesAPurchaseItCannotPayFor()
	{
		using var game = new GameFixture();
		OpenAttributes(game);
		OpenCharacterList(game);
		Commands.Run("click CharacterListState.OnNextButton");
		game.Until(() => game.Screen.Contains(Description(Scenes.Playable[1])));
		// Here the balance drops only after the list is shown, so the client still holds the old
		// balance and sends the Create, which the server must refuse.
		lock (game.Server.Accounts)
			game.Server.Accounts.Values.Single().Cristals = 100;

		Commands.Run("click CharacterListState._buyButton");
		game.Until(() => game.Screen.Contains("Требуется еще " + (Shared.Character.NewCharacterCost - 100) + " Рубинов."));
		Assert.Equal(1, game.Count(Create));
		lock (game.Server.Accounts)
			Assert.Single(game.Server.Accounts.Values.Single().Characters);
	}

	[Fact]
	public void J7_AttributesShowResetGainExperienceAndAddPoints()
	{
		using var game = new GameFixture();
		OpenAttributes(game);
		var type = Scenes.Playable[0];
		// Expected values come from the same Shared formulas for the first playable type at level
		// 1.
		var start = Shared.Character.CreateFighterAttributes(type);
		start.SetFighterAttributes(start.GetAttributesByLevel(1, "Player1"));
		Assert.Contains("Strength: " + start.Strength + "\n", game.Screen);
		Assert.Contains("Intellect: " + start.Intellect + "\n", game.Screen);
		Assert.Contains("Health: " + start.MaxHealth.ToString("0") + "\n", game.Screen);
		Assert.Contains("Experience: 0/" + Info.LevelToExperience(2) + "\n", game.Screen);

		// The experience button raises the level to 2; the Experience line then counts from the
		// level-2 threshold, reading 0 out of LevelToExperience(3) minus LevelToExperience(2).
		Commands.Run("click AttributesState.OnExpButton");
		game.Until(() => game.Screen.Contains("Level: 2\n"));
		Assert.Contains("Experience: 0/" + (Info.LevelToExperience(3) - Info.LevelToExperience(2)) + "\n", game.Screen);
		Commands.Run("click AttributesState.OnResetButton");
		var reset = Shared.Character.CreateFighterAttributes(type);
		reset.SetFighterAttributes(new Shared.Character.Attributes { Stamina = 100, Strength = 100, Intellect = 100, Agility = 100 });
		game.Until(() => game.Screen.Contains("Strength: 100\n"));
		Assert.Contains("Health: " + reset.MaxHealth.ToString("0") + "\n", game.Screen);
		Assert.Contains("Energy: " + reset.MaxEnergy.ToString("0") + "\n", game.Screen);

		Commands.Run("click AttributesOld");
		game.Until(() => game.Screen.Contains("FreePoints: Свободно очков: 10\n"));
		Assert.Contains("Stamina: 100\n", game.Screen);
		// These checks have no Until, so each add click must update the screen before Commands.Run
		// returns; two clicks show "100 + 2" and leave 8 of 10 points.
		Commands.Run("click AttributesOldState.OnAddAttribute Stamina");
		Commands.Run("click AttributesOldState.OnAddAttribute Stamina");
		Assert.Contains("Stamina: 100 + 2\n", game.Screen);
		Assert.Contains("FreePoints: Свободно очков: 8\n", game.Screen);
		Commands.Run("click AttributesOldState.OnApplyButton");
		// Applying folds the pending points in: Stamina shows 102, free points stay at 8, and the
		// server's fighter at index 1 holds 102.
		game.Until(() => game.Screen.Contains("Stamina: 102\n"));
		Assert.Contains("FreePoints: Свободно очков: 8\n", game.Screen);
		lock (game.Server.Accounts)
			Assert.Equal(102, game.Server.Accounts.Values.Single().Fighters[1].Attributes.Stamina);
	}

	[Fact]
	public void J8_AbilitiesShowTheTableEntries()
	{
		using var game = new GameFixture();
		OpenAttributes(game);
		Commands.Run("click AttributesState.OnAbilitiesButton");
		var fighter = MainState.Fighter;
		var first = Ability.AbilityNameToAbility[fighter.Abilities[0]];
		game.Until(() => game.Screen.Contains("Header: " + first.Title + "\n"));
		// The casts require the first ability's first target effect to be melee damage and its
		// second a persistent effect; any other order fails with an invalid cast.
		var damage = (CompoundEffect.MeleeDamage)first.TargetCompoundEffects[0];
		Assert.Contains("Description: " + first.ArtDescription + "\n", game.Screen);
		Assert.Contains("Damage: Урон - " + damage.GetDamage(fighter).ToString("0") + "\n", game.Screen);
		Assert.Contains("Energy: Энергия - " + damage.GetEnergy(fighter).ToString("0") + "\n", game.Screen);
		Assert.Contains("Debuff1: " + ((CompoundEffect.CompoundPersistentEffect)first.TargetCompoundEffects[1]).GetText(fighter), game.Screen);

		// Slider position 8 pages to the ability at index 8, which shows an Energy line from its
		// first caster effect and no Damage line.
		Commands.Run("click Slider.set_value 8");
		var meditation = Ability.AbilityNameToAbility[fighter.Abilities[8]];
		game.Until(() => game.Screen.Contains("Header: " + meditation.Title + "\n"));
		Assert.Contains("Energy: " + meditation.CasterCompoundEffects[0].GetText(fighter) + "\n", game.Screen);
		Assert.DoesNotContain("Damage: ", game.Screen);

		Commands.Run("click AbilitiesState.OnBackButton");
		game.Until(() => game.Screen.Contains("Stamina: ") && !game.Screen.Contains("Header: "));
		// A second visit starts the screen anew.
		Commands.Run("click AttributesState.OnAbilitiesButton");
		game.Until(() => game.Screen.Contains("Header: " + first.Title + "\n"));
	}

	[Fact]
	public void J9_CombosBrowseAndUpgradeOpensTheTransactionDialog()
	{
		using var game = new GameFixture();
		OpenAttributes(game);
		Commands.Run("click AttributesState.OnComboButton");
		var fighter = MainState.Fighter;
		// Combos are gathered in ability order from every persistent caster effect holding a
		// Combo, so slider positions 0 and 1 match combos[0] and combos[1].
		var combos = fighter.Abilities.SelectMany(a => Ability.AbilityNameToAbility[a].CasterCompoundEffects)
			.OfType<CompoundEffect.CompoundPersistentEffect>().Select(e => e.PersistentEffect).OfType<PersistentEffect.Combo>().ToList();
		game.Until(() => game.Screen.Contains("Effects: " + combos[0].TargetCompoundEffects[0].GetText(fighter)));
		Commands.Run("click Slider.set_value 1");
		game.Until(() => game.Screen.Contains("Effects: " + combos[1].TargetCompoundEffects[0].GetText(fighter)));

		Commands.Run("click ComboState.OnUpgradeButton");
		// Upgrading opens the transaction dialog priced at 100; cancelling must close it and
		// return to the combo page.
		game.Until(() => game.Screen.Contains("Price: за 100\n"));
		Assert.Contains("Action: купить Комбо\n", game.Screen);
		Commands.Run("click TransactionState.OnCancelButton");
		game.Until(() => game.Screen.Contains("Effects: ") && !game.Screen.Contains("Price: "));
	}
}
