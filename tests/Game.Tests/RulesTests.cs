/*
 * Checks the game's rule code directly, with no client, server or scene. It covers the ability
 * table, the effects of single casts between two built fighters, and energy, health and potion
 * requirements. It also covers level and experience curves, upgrade costs, and the packing, timing
 * and limits of chests, runes, potions and spheres. Fighter builds the fighters, Roll fixes the
 * outcome of a named random check, Cast turns an ability into its list of effects, and On picks
 * out the effects aimed at one fighter. Rolls must be set before Cast, because the effects are
 * computed while Cast runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem;
using Inventory;
using Shared;
using Xunit;
using EffectType = CombatSystem.PersistentEffect.EffectType;

// J24: the ability table, what abilities do to two fighters, and the rules the screens show.
public class RulesTests
{
	// A level-10 fighter at full health and energy, made by the game's Character code.
	public static Encounter.Fighter Fighter(CharacterTypes type, int uid, string name)
	{
		// Level-10 attributes are set before MaxHealth and MaxEnergy are read, so health and
		// energy start at that level's maximum.
		var attributes = Character.CreateFighterAttributes(type);
		attributes.SetFighterAttributes(attributes.GetAttributesByLevel(10, name));
		// On matches effects against uid, so two fighters in one test need different uids.
		return new Encounter.Fighter { CombatSpecificCharacterUID = uid, UserName = name, CharacterType = type, Attributes = attributes, Health = attributes.MaxHealth, Energy = attributes.MaxEnergy };
	}

	// Resolves a cast: the target effects on the enemy, then the caster effects on the caster.
	static List<Effect> Cast(string abilityName, Encounter.Fighter caster, Encounter.Fighter enemy)
	{
		var ability = Ability.AbilityNameToAbility[abilityName];
		var state = new AbilityState { Caster = caster, Target = enemy, InverseTarget = caster };
		// Both passes append to the same state.Effects, so the returned list holds the target
		// effects first.
		foreach (var effect in ability.TargetCompoundEffects)
			state.Effects.AddRange(effect.GetEffects(state));
		// Swapping Target and InverseTarget before the caster pass makes the same effect code aim
		// at the caster.
		state.Target = caster;
		state.InverseTarget = enemy;
		foreach (var effect in ability.CasterCompoundEffects)
			state.Effects.AddRange(effect.GetEffects(state));
		return state.Effects;
	}

	// Fixes the next roll of the game's pseudo-random checker: a stored chance of 1 always hits,
	// one of -10 never does.
	static void Roll(Encounter.Fighter fighter, string name, bool hit)
	{
		// In these tests the name is the check made by the fighter that makes it: Dodge and Shield
		// on the defender, Crit and debuff names on the attacker, Poison on the defender.
		fighter.AbilityChecker.Update(name, hit ? 1 : -10);
	}

	static List<T> On<T>(List<Effect> effects, Encounter.Fighter target) where T : Effect
	{
		// Keeps the effects of type T whose TargetUID is this fighter's; On<Effect> keeps every
		// effect on it.
		return effects.OfType<T>().Where(e => e.TargetUID == target.CombatSpecificCharacterUID).ToList();
	}

	[Fact]
	public void AbilityTableBuildsWithCombosAndEffects()
	{
		var table = Ability.AbilityNameToAbility;
		// There are 59 abilities, each ID being its name's MyHashCode; the Distinct count shows no
		// two names share an ID.
		Assert.Equal(59, table.Count);
		Assert.All(table, pair => Assert.Equal(pair.Key.MyHashCode(), pair.Value.ID));
		Assert.Equal(59, table.Values.Select(a => a.ID).Distinct().Count());
		var persistent = table.Values.SelectMany(a => a.TargetCompoundEffects.Concat(a.CasterCompoundEffects)).OfType<CompoundEffect.CompoundPersistentEffect>().ToList();
		var combos = persistent.Select(c => c.PersistentEffect).OfType<PersistentEffect.Combo>().ToList();
		// There are 54 combo effects, each found among the caster effects of the ability its
		// ComboList starts with.
		Assert.Equal(54, combos.Count);
		// Compared by reference: that first ability holds this very combo object.
		Assert.All(combos, c => Assert.Contains(table[c.ComboList[0]].CasterCompoundEffects, e => (e as CompoundEffect.CompoundPersistentEffect)?.PersistentEffect == c));
		// Adds the combos' own nested effects, whose lists may be null, so the non-null check
		// covers nested persistent effects too.
		persistent.AddRange(combos.SelectMany(c => (c.TargetCompoundEffects ?? new List<CompoundEffect>()).Concat(c.CasterCompoundEffects ?? new List<CompoundEffect>())).OfType<CompoundEffect.CompoundPersistentEffect>());
		Assert.All(persistent, c => Assert.NotNull(c.PersistentEffect));
		Assert.Equal(AbilityType.Potion, table["PotionHealth"].Type);
		// A potion does not end the turn.
		Assert.False(table["PotionHealth"].IsEndsTurn);

		// Lookups give copies at the asked level; level 2 by default.
		var heat = PersistentEffect.GetEffectByType(EffectType.Heat, 0);
		// Changing this result must not change a later lookup: the next call still returns Turns
		// 4.
		heat.Turns = 0;
		Assert.Equal((4, -35f), (PersistentEffect.GetEffectByType(EffectType.Heat, 0).Turns, heat.BaseValue));
		// With no level given, the lookup uses level 2: Heat is -35 at level 0 and -65 at level 2.
		Assert.Equal(-65f, PersistentEffect.GetEffectByType(EffectType.Heat).BaseValue);
		// FireCrit has no level-2 entry, so the default lookup is null, while level 1 exists with
		// 40.
		Assert.Null(PersistentEffect.GetEffectByType(EffectType.FireCrit));
		// Every named type has a level-1 entry.
		Assert.All(PersistentEffect.Type2Name.Keys, t => Assert.NotNull(PersistentEffect.GetEffectByType(t, 1)));
	}

	[Fact]
	public void MeleeHitsPaysAndAddsADebuff()
	{
		var a = Fighter(CharacterTypes.Fire, 1, "A");
		var b = Fighter(CharacterTypes.Stone, 2, "B");
		// Dodge and Crit miss, Decay hits and Bleeding misses, so the hit is plain and Decay is
		// the only debuff.
		Roll(b, "Dodge", false);
		Roll(a, "Crit", false);
		Roll(a, "Decay", true);
		Roll(a, "Bleeding", false);
		var effects = Cast("FireAttack1", a, b); // MeleeDamage 1/1, Decay 0.3, Bleeding 0.1

		// Hit scale is Effectiveness as a percent times the share of armor left; for example,
		// Effectiveness 100 and ArmorTotal 20 give 1 × 0.8 = 0.8.
		var scale = a.Attributes.Effectiveness * 0.01f * (1 - b.Attributes.ArmorTotal * 0.01f);
		var hit = On<Effect.HealthChange>(effects, b).Single();
		// Damage lies between min and max times the scale; the 0.1% margins absorb float rounding.
		Assert.InRange(-hit.Value, a.Attributes.DamageMin * scale * 0.999f, a.Attributes.DamageMax * scale * 1.001f);
		Assert.Equal(-a.Attributes.GetDamageEnergyCost(a), On<Effect.EnergyChange>(effects, a).Single().Value);
		// The defender's armor change is a tenth of its Hardening.
		Assert.Equal(b.Attributes.Hardening * 0.1f, On<Effect.ArmorChange>(effects, b).Single().Value);
		var debuff = On<Effect.AddPersistentEffect>(effects, b).Single();
		// Decay is added at level 1.
		Assert.Equal((EffectType.Decay, 1), (debuff.Type, debuff.EffectLevel));
		// FireAttack1 opens two combos; the roll is made once and both start.
		Assert.Equal(new[] { EffectType.FireCombo1, EffectType.FireCombo2 }, On<Effect.AddPersistentEffect>(effects, a).Select(e => e.Type));
	}

	[Fact]
	public void SpellHitsPaysAndAddsADebuff()
	{
		var a = Fighter(CharacterTypes.Fire, 1, "A");
		var b = Fighter(CharacterTypes.Water, 2, "B");
		Roll(a, "Crit", false);
		// The defender's Shield check is set to miss, as Dodge is for the melee hit.
		Roll(b, "Shield", false);
		Roll(a, "Heat", true);
		Roll(a, "Decay", false);
		var effects = Cast("FireMagic1", a, b); // SpellDamage 1/1, Heat 0.2, Decay 0.1

		var scale = a.Attributes.Effectiveness * 0.01f * (1 - b.Attributes.ArmorTotal * 0.01f);
		// Spell damage uses MagicMin and MagicMax with the same armor scale as melee.
		Assert.InRange(-On<Effect.HealthChange>(effects, b).Single().Value, a.Attributes.MagicMin * scale * 0.999f, a.Attributes.MagicMax * scale * 1.001f);
		Assert.Equal(-a.Attributes.GetMagicEnergyCost(a), On<Effect.EnergyChange>(effects, a).Single().Value);
		Assert.Equal(EffectType.Heat, On<Effect.AddPersistentEffect>(effects, b).Single().Type);
	}

	[Fact]
	public void BuffCostsEnergyAndAddsItsEffect()
	{
		var a = Fighter(CharacterTypes.Fire, 1, "A");
		var b = Fighter(CharacterTypes.Air, 2, "B");
		var effects = Cast("FireBuff1", a, b); // SpellManaCost 0.15, FireCrit on self

		// The cost is 0.15 of MaxEnergy, scaled by SpellEnergyCost as a percent; for example, 0.15
		// × 200 × 100 × 0.01 = 30 energy, compared to three decimals.
		Assert.Equal(-0.15f * a.Attributes.MaxEnergy * a.Attributes.SpellEnergyCost * 0.01f, On<Effect.EnergyChange>(effects, a).Single().Value, 3);
		Assert.Contains(On<Effect.AddPersistentEffect>(effects, a), e => e.Type == EffectType.FireCrit && e.EffectLevel == 1);
		// A self buff produces no effect on the enemy.
		Assert.Empty(On<Effect>(effects, b));
		Assert.Equal(40f, PersistentEffect.GetEffectByType(EffectType.FireCrit, 1).BaseValue);
	}

	[Fact]
	public void EnergyShieldAndReturnDamageAnswerAHit()
	{
		var a = Fighter(CharacterTypes.Fire, 1, "A");
		var b = Fighter(CharacterTypes.Lightning, 2, "B");
		// Ten energy for the energy shield to use up.
		b.Energy = 10;
		b.PersistentEffects.Add(PersistentEffect.GetEffectByType(EffectType.EnergyShield));
		b.PersistentEffects.Add(PersistentEffect.GetEffectByType(EffectType.LightningShield, 1));
		b.PersistentEffects.Add(PersistentEffect.GetEffectByType(EffectType.ForestShield, 1));
		Roll(b, "Dodge", false);
		Roll(a, "Crit", false);
		Roll(a, "Decay", false);
		Roll(a, "Bleeding", false);
		// Only B's Poison check hits, so the one debuff comes from B's side.
		Roll(b, "Poison", true);
		var effects = Cast("FireAttack1", a, b);

		var damage = b.DirectTakenDamage;
		// The shield takes all 10 energy and absorbs as much damage: with damage 50, B loses 40
		// health.
		Assert.Equal(-10f, On<Effect.EnergyChange>(effects, b).Single().Value);
		Assert.Equal(10 - damage, On<Effect.HealthChange>(effects, b).Single().Value, 3);
		// A loses 30% of the damage as health and, among its energy changes that include its own
		// cost, 30% as energy.
		Assert.Equal(-0.3f * damage, On<Effect.HealthChange>(effects, a).Single().Value, 3);
		Assert.Contains(On<Effect.EnergyChange>(effects, a), e => Math.Abs(e.Value + 0.3f * damage) < 0.01f);
		// The Poison is added to A, the attacker.
		Assert.Contains(On<Effect.AddPersistentEffect>(effects, a), e => e.Type == EffectType.Poison);
	}

	[Fact]
	public void RequirementsFollowEnergyHealthAndPotions()
	{
		var table = Ability.AbilityNameToAbility;
		var fire = Fighter(CharacterTypes.Fire, 1, "A");
		Assert.True(table["FireAttack1"].CheckRequirements(fire));
		// One energy short of the melee cost fails the check.
		fire.Energy = fire.Attributes.GetDamageEnergyCost(fire) - 1;
		Assert.False(table["FireAttack1"].CheckRequirements(fire));
		// Meditation still passes with that little energy.
		Assert.True(table["FireMeditation"].CheckRequirements(fire));
		// A health potion needs a count at index 1 of Potions.
		Assert.False(table["PotionHealth"].CheckRequirements(fire));
		fire.Potions[1] = 1;
		Assert.True(table["PotionHealth"].CheckRequirements(fire));

		// Lightning pays a shortfall of energy in health.
		var lightning = Fighter(CharacterTypes.Lightning, 2, "B");
		lightning.Energy = 0;
		// At zero energy a Lightning attack still passes; with 1 health it fails.
		Assert.True(table["LightningAttack1"].CheckRequirements(lightning));
		lightning.Health = 1;
		Assert.False(table["LightningAttack1"].CheckRequirements(lightning));
	}

	[Fact]
	public void AttributesAndExperienceFollowTheLevel()
	{
		var fire = Character.CreateFighterAttributes(CharacterTypes.Fire);
		// Points are given as Strength, Stamina, Intellect, Agility; they sum to 400 at level 1
		// and 900 at level 50.
		Assert.Equal("110 100 80 110", Points(fire.GetAttributesByLevel(1, "Neo")));
		Assert.Equal("250 225 175 250", Points(fire.GetAttributesByLevel(50, "Neo")));
		foreach (var level in new[] { 2, 9, 10, 27, 49 })
		{
			var attributes = fire.GetAttributesByLevel(level, "Neo");
			Assert.Equal(0, attributes.GetFreePointsByLevel(level)); // 400 + 10 per level + 2 per tenth level
			// The same name and level give the same points on a second call.
			Assert.Equal(Points(attributes), Points(fire.GetAttributesByLevel(level, "Neo")));
		}
		Assert.Equal((0, 100, 225, 34300), (Character.Info.LevelToExperience(1), Character.Info.LevelToExperience(2), Character.Info.LevelToExperience(3), Character.Info.MaxExperience));
		// Level 3 starts at 225 experience, so 224 is still level 2.
		Assert.Equal((2, 3), (Character.Info.ExperienceToLevel(224), Character.Info.ExperienceToLevel(225)));
		// The Experience setter caps the value at MaxExperience.
		Assert.Equal(34300, new Character.Info { Experience = 99999 }.Experience);
	}

	static string Points(Character.Attributes a)
	{
		return a.Strength + " " + a.Stamina + " " + a.Intellect + " " + a.Agility;
	}

	[Fact]
	public void OutfitUpgradeCostDoublesEveryFiveLevels()
	{
		var cost = Outfit.Slot.GetUpgradeCost(Outfit.SlotType.Weapon, 0);
		// Weapon level 0 costs 1200 gold, 24 fire spheres and one minute.
		Assert.Equal((1200, 24, TimeSpan.FromMinutes(1)), (cost.Gold, cost.Spheres[Spheres.SphereType.Fire], cost.UpgradeTime));
		Assert.Equal(2000, Outfit.Slot.GetUpgradeCost(Outfit.SlotType.Weapon, 4).Gold);
		// Doubling every five levels: 2000 at level 4 becomes 2000 × 2^4 = 32000 at level 24.
		Assert.Equal(32000, Outfit.Slot.GetUpgradeCost(Outfit.SlotType.Weapon, 24).Gold);
		var reward = cost.ToReward();
		// The reward form carries the cost as negative amounts.
		Assert.Equal(-1200, reward.Gold);
		Assert.Equal(-24, reward.SphereCounts[reward.SphereTypes.IndexOf(Spheres.SphereType.Fire)]);
	}

	[Fact]
	public void ChestsPackIntoOneIntAndOpenInTime()
	{
		var chests = Chests.GetFromData(0b0_1000_0011); // opening; slot 0 Wooden, slot 1 Golden
		Assert.True(chests.IsOpening);
		Assert.Equal(new[] { Chests.ChestTypes.Wooden, Chests.ChestTypes.Golden, Chests.ChestTypes.None, Chests.ChestTypes.None }, chests.ChestList);
		// Changes to IsOpened and OpenId must survive GetChestsData followed by GetFromData.
		chests.IsOpened[2] = true;
		chests.OpenId = 1;
		var again = Chests.GetFromData(chests.GetChestsData());
		Assert.Equal(chests.ChestList, again.ChestList);
		// After the round trip only slot 2 is opened, and OpenId is still 1.
		Assert.Equal((false, false, true, false, 1), (again.IsOpened[0], again.IsOpened[1], again.IsOpened[2], again.IsOpened[3], again.OpenId));

		chests.OpenId = 0;
		chests.StartOpenTime = DateTime.UtcNow;
		// Slot 0's chest takes about three hours; the one minute of slack covers time passing
		// during the test.
		Assert.InRange(chests.TimeToOpen, TimeSpan.FromHours(3) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(3));
		chests.StartOpenTime = DateTime.UtcNow - TimeSpan.FromHours(4);
		// Opening started four hours ago, so Update finishes it and clears IsOpening.
		chests.Update();
		Assert.True(chests.IsOpened[0] && !chests.IsOpening);
		Assert.Equal(10000, Chests.RewardSettings[Chests.ChestTypes.Golden].MinGold);
	}

	[Fact]
	public void RuneSplitAndStock()
	{
		// Thirty draws give the random counts and types room to vary.
		for (var i = 0; i < 30; i++)
		{
			var split = Runes.GenerateSplitReward(Runes.Classes.A); // two types, 400..599 each
			Assert.Equal(2, split.SphereTypes.Distinct().Count(t => t != Spheres.SphereType.None));
			Assert.All(split.SphereCounts, c => Assert.InRange(c, 400, 599));
			// Class E gives a single sphere count of 40 to 49.
			Assert.InRange(Runes.GenerateSplitReward(Runes.Classes.E).SphereCounts.Single(), 40, 49);
		}
		var runes = new Runes();
		Chests.Reward price;
		// The first expansion costs 1000 gold.
		Assert.True(runes.IsCanToExpand(out price));
		Assert.Equal(1000, price.Gold);
		// Expands until refused; after that no further expansion is offered.
		while (runes.ExpandStock()) { }
		Assert.False(runes.IsCanToExpand(out price));
		var rune = new Runes.Rune(Runes.RuneType.Strength, Runes.Classes.S);
		// A class S Strength rune has four bonus lines.
		Assert.Equal(4, rune.GetBonusStrings().Count);
		Assert.StartsWith("Сила", rune.GetBonusStrings()[0]);
	}

	[Fact]
	public void PotionsAndSpheresClampAndRunOnTime()
	{
		var potions = new Potions();
		potions.Add(new Chests.Reward { PotionTypes = new List<Potions.PotionType> { Potions.PotionType.Strength }, PotionCounts = new List<int> { 95 } });
		potions.Add(new Chests.Reward { PotionTypes = new List<Potions.PotionType> { Potions.PotionType.Strength }, PotionCounts = new List<int> { 10 } });
		var strength = potions.Stock[Potions.PotionType.Strength];
		// 95 + 10 = 105 is capped at 99.
		Assert.Equal(99, strength.Count);
		Assert.True(strength.Use());
		// Use returns false while a potion of the type is active and spends nothing, so two calls
		// leave 98.
		Assert.False(strength.Use()); // still active for 59:59
		Assert.Equal(98, strength.Count);
		var data = potions.GetData();
		Assert.Equal(5 + 16, data.Length);
		var index = 0;
		// The 21 bytes load back into a stock with the same 98 count.
		Assert.Equal(98, new Potions(data, ref index).Stock[Potions.PotionType.Strength].Count);
		Assert.Equal("Увеличивает силу на 10%", Potions.PotionList[Potions.PotionType.Strength].GetDescription());

		var spheres = new Spheres();
		spheres.Add(new Chests.Reward { SphereTypes = new List<Spheres.SphereType> { Spheres.SphereType.Fire }, SphereCounts = new List<int> { 9990 } });
		spheres.Add(new Chests.Reward { SphereTypes = new List<Spheres.SphereType> { Spheres.SphereType.Fire }, SphereCounts = new List<int> { 20 } });
		// 9990 + 20 is capped at 9999.
		Assert.Equal(9999, spheres.GetValue(Spheres.SphereType.Fire));
	}
}
