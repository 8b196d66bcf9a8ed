/*
 * Checks that game messages survive their XML form. Each test builds a message and passes it to
 * Pass, which feeds the message's XML to a fresh MessageEventSystem with sender "server" and
 * catches the object its typed event raises. Pass then requires the caught object's XML to equal
 * the sent XML, and the test checks a few typed fields. RulesTests.Fighter supplies the fighters,
 * and no engine or server is started here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem;
using Networking;
using Shared;
using Xunit;

// J24: the messages that carry rules data go through the game's own XML and event dispatch.
public class MessageTests
{
	// Sends the message's XML through MessageEventSystem and returns what its typed event got;
	// written back to XML it must equal what was sent, so no field is lost on the way (lists are
	// sent non-null, as XmlSerializer reads a missing list back as an empty one).
	static T Pass<T>(T sent, Action<MessageEventSystem, Action<T>> subscribe) where T : Message
	{
		var events = new MessageEventSystem();
		T received = null;
		subscribe(events, m => received = m);
		events.InvokeEventFromXML(sent.XML, "server");
		// The sender id passed to InvokeEventFromXML is set on the received message.
		Assert.Equal("server", received.SenderID);
		// Equal XML means every serialized field made the round trip.
		Assert.Equal(sent.XML, received.XML);
		return received;
	}

	[Fact]
	public void CharacterCarriesInfoAndFighter()
	{
		var fighter = RulesTests.Fighter(CharacterTypes.Water, 7, "Neo");
		fighter.Abilities = new List<string> { "WaterAttack1", "WaterBuff1" };
		// Only index 1 is set; the other entries keep the fighter's defaults, which come back as 2
		// and 0.
		fighter.Potions[1] = 3;
		var got = Pass(new Message.Character
		{
			OpCode = Message.Character.OperationCodes.Set,
			CharacterInfo = new Character.Info { CharacterID = 4, CharacterType = CharacterTypes.Water, Name = "Neo", Experience = 225 },
			CharacterInfoList = new List<Character.Info>(),
			Fighter = fighter,
			Gold = 900
		}, (e, h) => e.CharacterEvent += h);

		// Level is not set on the sent info; the received one reports 3 for Experience 225.
		Assert.Equal((4, CharacterTypes.Water, "Neo", 3), (got.CharacterInfo.CharacterID, got.CharacterInfo.CharacterType, got.CharacterInfo.Name, got.CharacterInfo.Level));
		// The attributes come back as the Water subclass, so the derived type survives.
		Assert.IsType<Character.WaterFighterAttributes>(got.Fighter.Attributes);
		Assert.Equal(fighter.Attributes.MaxHealth, got.Fighter.Attributes.MaxHealth);
		Assert.Equal(new[] { "WaterAttack1", "WaterBuff1" }, got.Fighter.Abilities);
		Assert.Equal(new[] { 2, 3, 0 }, got.Fighter.Potions);
	}

	[Fact]
	public void CombatCarriesEncounterWithPersistentEffects()
	{
		Assert.NotEmpty(Ability.AbilityNameToAbility); // the table registers the combos
		var a = RulesTests.Fighter(CharacterTypes.Fire, 1, "A");
		var b = RulesTests.Fighter(CharacterTypes.Air, 2, "B");
		a.Abilities = b.Abilities = new List<string> { "FireAttack1" };
		// A level-1 FireCombo2 at state 3 comes back completed, listing its three fire attacks.
		var combo = (PersistentEffect.Combo)PersistentEffect.GetEffectByType(PersistentEffect.EffectType.FireCombo2, 1);
		combo.Id = 11;
		combo.State = 3;
		a.PersistentEffects.Add(combo);
		// Bleeding, created without a level, comes back as InterestDamage at level 2, with 3 turns
		// and base value 0.05.
		a.PersistentEffects.Add(PersistentEffect.GetEffectByType(PersistentEffect.EffectType.Bleeding));
		// AirAura comes back as ReturnDamage that applies Dryness to the attacker.
		b.PersistentEffects.Add(PersistentEffect.GetEffectByType(PersistentEffect.EffectType.AirAura, 1));
		var got = Pass(new Message.Combat
		{
			OpCode = Message.Combat.OperationCodes.Start,
			Abilities = new List<string>(),
			Encounter = new Encounter { Fighters = new List<Encounter.Fighter> { a, b }, SceneType = SceneTypes.Lava, TurnNumber = 3 }
		}, (e, h) => e.CombatEvent += h).Encounter;

		Assert.Equal((SceneTypes.Lava, 3), (got.SceneType, got.TurnNumber));
		var gotCombo = Assert.IsType<PersistentEffect.Combo>(got.Fighters[0].PersistentEffects.GetByType(PersistentEffect.EffectType.FireCombo2));
		Assert.Equal((11, PersistentEffect.BasicType.Combo, true), (gotCombo.Id, gotCombo.BasicPersistentEffect, gotCombo.IsCompleted));
		Assert.Equal(new[] { "FireAttack1", "FireAttack2", "FireAttack3" }, gotCombo.ComboList);
		var bleeding = Assert.IsType<PersistentEffect.InterestDamage>(got.Fighters[0].PersistentEffects.GetByBasicType(PersistentEffect.BasicType.InterestDamage).Single());
		Assert.Equal((2, 3, 0.05f), (bleeding.Level, bleeding.Turns, bleeding.BaseValue));
		var aura = Assert.IsType<PersistentEffect.ReturnDamage>(got.Fighters[1].PersistentEffects.Single());
		Assert.Equal(new[] { PersistentEffect.EffectType.Dryness }, aura.EffectsToAttacker);
	}

	[Fact]
	public void CombatCallbackCarriesMixedEffects()
	{
		var a = RulesTests.Fighter(CharacterTypes.Stone, 1, "A");
		var b = RulesTests.Fighter(CharacterTypes.Forest, 2, "B");
		// One effect of each of twelve kinds, with the list's order checked after the round trip.
		var sent = new List<Effect>
		{
			new Effect.HealthChange { Caster = a, Target = b, Value = -12.5f, Reason = Effect.ReasonTypes.AttackEffect },
			new Effect.EnergyChange { Caster = a, Target = a, Value = -7, Reason = Effect.ReasonTypes.SpellCost },
			new Effect.PotionsChange { Caster = a, Target = a, Value = -1, PotionType = Inventory.Potions.PotionType.Health },
			new Effect.ArmorChange { Caster = a, Target = b, Value = 1 },
			new Effect.Dodge { Caster = a, Target = b },
			new Effect.Crit { Caster = a, Target = b },
			new Effect.Shield { Caster = a, Target = b },
			new Effect.AddPersistentEffect { Caster = a, Target = b, Type = PersistentEffect.EffectType.Heat, EffectLevel = 2, Id = 5 },
			new Effect.RemovePersistentEffect { Caster = a, Target = b, Id = 4 },
			new Effect.UpdatePersistentEffectTurns { Target = b, Id = 5, Turns = 2 },
			new Effect.UpdateComboState { Target = a, Id = 6, State = 2 },
			new Effect.Reward { Target = a, Type = Effect.Reward.RewardType.Victory, Gold = 120, RatingDelta = 12.6f, Experience = 30, Chest = Inventory.Chests.ChestTypes.Iron, isChestAdded = true }
		};
		var got = Pass(new Message.CombatCallback { OpCode = Message.CombatCallback.OperationCodes.EndCombat, Effects = sent },
			(e, h) => e.CombatCallbackEvent += h).Effects;

		// Order, runtime type and target UID hold for each of the twelve.
		Assert.Equal(sent.Select(e => (e.GetType(), e.TargetUID)), got.Select(e => (e.GetType(), e.TargetUID)));
		var hit = (Effect.HealthChange)got[0];
		Assert.Equal((-12.5f, Effect.ReasonTypes.AttackEffect), (hit.Value, hit.Reason));
		var add = (Effect.AddPersistentEffect)got[7];
		Assert.Equal((PersistentEffect.EffectType.Heat, 2, 5), (add.Type, add.EffectLevel, add.Id));
		var reward = (Effect.Reward)got[11];
		Assert.Equal((Effect.Reward.RewardType.Victory, 120, 12.6f, Inventory.Chests.ChestTypes.Iron, true),
			(reward.Type, reward.Gold, reward.RatingDelta, reward.Chest, reward.isChestAdded));
	}

	[Fact]
	public void AutoMatchCarriesBonuses()
	{
		// Bonus subclasses carrying abs or mul values come back as their own types.
		var got = Pass(new Message.AutoMatch
		{
			OpCode = Message.AutoMatch.OperationCodes.Run,
			PlayerBonuses = new List<Bonus> { new Bonus.Strength { abs = 5 }, new Bonus.Crit { mul = 0.1f } },
			EnemyBonuses = new List<Bonus> { new Bonus.Vampire { abs = 10 } },
			SceneType = SceneTypes.Forest,
			Count = 3
		}, (e, h) => e.AutoMatchEvent += h);

		Assert.Equal(5, Assert.IsType<Bonus.Strength>(got.PlayerBonuses[0]).abs);
		Assert.Equal(0.1f, Assert.IsType<Bonus.Crit>(got.PlayerBonuses[1]).mul);
		Assert.Equal(10, Assert.IsType<Bonus.Vampire>(got.EnemyBonuses.Single()).abs);
		Assert.Equal((SceneTypes.Forest, 3), (got.SceneType, got.Count));
	}

	[Fact]
	public void UnknownRootThrows()
	{
		// A root with no registered event makes InvokeEventFromXML throw a plain Exception naming
		// that root.
		var error = Assert.Throws<Exception>(() => new MessageEventSystem().InvokeEventFromXML("<Teleport><OpCode>Go</OpCode></Teleport>"));
		Assert.Contains("Teleport", error.Message);
	}
}
