/*
 * Builds the game's data tables in code: abilities keyed by name, persistent effects grouped by
 * effect type and level, and a private list of combos that each name three abilities.
 * GetAllAbilities builds the abilities and gives each an ID from MyHashCode of its key. It then
 * calls GetComboList and appends every combo to the caster effects of the ability named first in
 * that combo. GetComboList also passes each combo to PersistentEffect.AddToEffectLists, so every
 * GetAllAbilities call repeats that registration. GetPersistentEffects stands apart: it packs its
 * entries into three-slot arrays and throws when two entries claim the same type and level.
 */
using System.Collections.Generic;
using System;
using CombatSystem;
using CombatSystem.Requirements;
using CombatSystem.PersistentEffects;
using CombatSystem.PersistentEffects.Combos;
using static Inventory.Potions;

namespace Shared
{
	/// <summary>
	/// Static because it declares the extension methods MyHashCode and AddAbilityList, which C#
	/// permits only in a non-generic static class. The class holds no fields, so nothing is cached
	/// between calls. Every public method returns a newly built collection: a caller that changes a
	/// returned Ability or effect array changes only its own result, and the next call starts again
	/// from the literals below. The ability keys must match, character for character, the names in
	/// each combo's ComboList, because the combo step looks abilities up by those strings.
	/// </summary>
	public static class AbilityList
	{
		// abilities list
		// ID = MyHashCode(abilityName)
		public static Dictionary<string, Ability> GetAllAbilities()
		{
			// Entries follow a few fixed shapes. Attack entries pair MeleeDamage on the target
			// with an EnergyMelee requirement whose EnegyCoef equals the damage EnergyCoef;
			// FireAttack2 uses 0.9 for both. Magic entries pair SpellDamage with EnergySpell in
			// the same way, and the Lightning ones use the Lightning requirement variants. Buffs
			// charge a SpellManaCost that matches an EnergyPart requirement (0.15, or 0.25 for
			// Lightning). Meditation entries have no requirement. Potions set IsEndsTurn false and
			// use one potion through PotionUsage. The initializer calls Add for each entry, so a
			// repeated key throws ArgumentException.
			var all = new Dictionary<string, Ability>
			{
				{ "FireAttack1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireAttack1",
						Title = "Рассечение пламенем",
						ArtDescription = "Огненные клинки проводят рассекающий сдвоенный удар",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 7400,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 1.0f, EnergyCoef = 1.0f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Decay },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Bleeding }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.0f }
						}
					}
				},
				{ "FireAttack2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireAttack2",
						Title = "Берсерк",
						ArtDescription = "Пробуждённая агрессия бойца наносит яростные удары",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 5383,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.75f, EnergyCoef = 0.9f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Heat },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Burn }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 0.9f }
						}
					}
				},
				{ "FireAttack3",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireAttack3",
						Title = "Когти дракона",
						ArtDescription = "Рождённое пламя наделяет мечи огненной мощью дракона",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 5617,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.5f, EnergyCoef = 1.2f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Bleeding },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Decay }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.2f }
						}
					}
				},
				{ "FireMagic1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireMagic1",
						Title = "Огненные шары",
						ArtDescription = "Сконцентрированная сила бойца посылает поток огненных шаров",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 8800,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 1.0f, EnergyCoef = 1.0f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Heat },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Decay }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.0f }
						}
					}
				},
				{ "FireMagic2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireMagic2",
						Title = "Армагеддон",
						ArtDescription = "Печать стихийного духа насылает испепеляющий дождь",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 9383,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.8f, EnergyCoef = 1.4f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Burn },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Combustion }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.4f }
						}
					}
				},
				{ "FireMagic3",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireMagic3",
						Title = "Инферно",
						ArtDescription = "Рассекая почву пылающим мечом, боец призывает адское пламя",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 8150,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.6f, EnergyCoef = 1.3f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Combustion },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.35f, EffectType = PersistentEffect.EffectType.Heat }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.3f }
						}
					}
				},
				{ "FireBuff1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireBuff1",
						Title = "Власть огня",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной силой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration = 4983,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.FireCrit }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f }
						}
					}
				},
				{ "FireBuff2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireBuff2",
						Title = "Щит огня",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной защитой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration = 4483,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.FireShield },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.FireDodge }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f }
						}
					}
				},
				{ "FireMeditation",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireMeditation",
						Title = "Медитация",
						ArtDescription = "Только оставшись наедине со стихийным духом запасы энергии восполняются",
						Description = "Герой медетирует и восстановливает силы:\n{0}.",
						CastDuration = 4833,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.Meditation { AmountFactor = 0.3f }
						}
					}
				},
				#region Air Abilities
				// AIR ABILITIES
				{ "AirAttack1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirAttack1",
						Title = "Каратель",
						ArtDescription = "В каскадном вращении наносит серию рубящих ударов ",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 7600,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 1.0f, EnergyCoef = 0.9f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Gasp },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Pressure }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 0.9f }
						}
					}
				},
				{ "AirAttack2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirAttack2",
						Title = "Дыхание небес",
						ArtDescription = "Инерционное движение наделяет веер стихийной мощью",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 5983,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.7f, EnergyCoef = 1.1f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.6f, EffectType = PersistentEffect.EffectType.Dryness },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Cold }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.1f }
						}
					}
				},
				{ "AirAttack3",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirAttack3",
						Title = "Вихрь",
						ArtDescription = "Танец смерти, закручивающий бойца, наносит воздушную атаку",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 6517,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.6f, EnergyCoef = 1.2f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Blindness },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Gasp }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.2f }
						}
					}
				},
				{ "AirMagic1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirMagic1",
						Title = "Порыв ветра",
						ArtDescription = "Сконцентрированная сила бойца выстреливает воздушными стрелами",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 8767,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 1.0f, EnergyCoef = 1.0f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Gasp },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Cold }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.0f }
						}
					}
				},
				{ "AirMagic2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirMagic2",
						Title = "Циклон",
						ArtDescription = "Климат, изменённый веером бойца, образует воздушные ядра",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 7717,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.8f, EnergyCoef = 1.2f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Cold },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Blindness }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.2f }
						}
					}
				},
				{ "AirMagic3",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirMagic3",
						Title = "Смерч",
						ArtDescription = "Печать стихийного духа насылает разрушительный смерч",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 8750,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.55f, EnergyCoef = 0.9f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Pressure },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Dryness }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 0.9f }
						}
					}
				},
				{ "AirBuff1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirBuff1",
						Title = "Дух ветра",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной силой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration = 4000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.AirEffect }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f }
						}
					}
				},
				{ "AirBuff2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirBuff2",
						Title = "Защита воздуха",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной защитой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration = 4000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.AirAura }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f }
						}
					}
				},
				{ "AirMeditation",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Air/AirMeditation",
						Title = "Медитация",
						ArtDescription = "Только оставшись наедине со стихийным духом запасы энергии восполняются",
						Description = "Герой медетирует и восстановливает силы:\n{0}.",
						CastDuration = 4833,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.Meditation { AmountFactor = 0.3f }
						}
					}
				},
				#endregion
				#region Stone abilities
				// STONE ABILITIES
				{ "StoneAttack1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneAttack1",
						Title = "Каменный джеб",
						ArtDescription = "Собрав силу в кулак, проводит точный проникающий удар",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 7217,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 1.0f, EnergyCoef = 1.0f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Apathy },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Fracture }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.0f }
						}
					}
				},
				{ "StoneAttack2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneAttack2",
						Title = "Молот титана",
						ArtDescription = "Мощный прыжок бойца в подобии молота разрушающего почву",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 5483,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.9f, EnergyCoef = 1.2f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Shake },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Apathy }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.2f }
						}
					}
				},
				{ "StoneAttack3",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneAttack3",
						Title = "Апперкот",
						ArtDescription = "Сокрушает ударом по внутренней вертикальной оси",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 5467,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.9f, EnergyCoef = 1.2f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Fracture },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Injury }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.2f }
						}
					}
				},
				{ "StoneMagic1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneMagic1",
						Title = "Камнелом",
						ArtDescription = "Созданная и уничтоженная бойцом скала разлетается на острые осколки",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 8617,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 1.0f, EnergyCoef = 1.0f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Shake },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Twist }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.0f }
						}
					}
				},
				{ "StoneMagic2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneMagic2",
						Title = "Завал камней",
						ArtDescription = "При помощи левитации камней боец наносит поражающе точные удары",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 9167,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.8f, EnergyCoef = 1.3f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.45f, EffectType = PersistentEffect.EffectType.Injury },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Fracture }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.3f }
						}
					}
				},
				{ "StoneMagic3",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneMagic3",
						Title = "Землетрясение",
						ArtDescription = "Тектоническая атака, создающая грунтовую зону поражения",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 6933,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.75f, EnergyCoef = 1.4f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Twist },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.25f, EffectType = PersistentEffect.EffectType.Apathy }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.4f }
						}
					}
				},
				{ "StoneBuff1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneBuff1",
						Title = "Мощь камня",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной силой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration = 4000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.StoneStrength },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.StoneIntellect }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f }
						}
					}
				},
				{ "StoneBuff2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneBuff2",
						Title = "Щит камней",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной защитой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration = 4000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f },
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10.0f, EffectType = PersistentEffect.EffectType.StoneArmor }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f }
						}
					}
				},
				{ "StoneMeditation",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Stone/StoneMeditation",
						Title = "Медитация",
						ArtDescription = "Только оставшись наедине со стихийным духом запасы энергии восполняются",
						Description = "Герой медетирует и восстановливает силы:\n{0}.",
						CastDuration = 4833,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.Meditation { AmountFactor = 0.3f }
						}
					}
				},
				#endregion
				#region Forest Abilities
				// FOREST ABILITIES
				{ "ForestAttack1",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Forest/ForestAttack1",
						Title = "Укус змеи",
						ArtDescription= "Раскрывшись после вращенья, наносит отравленный ядом удар",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 7167,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.59f, EnergyCoef = 1f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Plague},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Weakness},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestPoison}
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.0f }
						}
					}
				},
				{ "ForestAttack2",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Forest/ForestAttack2",
						Title = "Ядовитое касание",
						ArtDescription = "Природный дар наделяет конечности бойца заражающей силой",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 6000,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.52f, EnergyCoef = 1.3f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.45f, EffectType = PersistentEffect.EffectType.Poison},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Acid},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestPoison}

						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.3f }
						}
					}
				},
				{ "ForestAttack3",
					new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Forest/ForestAttack3",
						Title = "Эпидемия",
						ArtDescription = "Яростное вращение поражает инфекционным заболеванием",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 5500,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.49f, EnergyCoef = 1.4f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Paralize},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.35f, EffectType = PersistentEffect.EffectType.Plague},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestPoison}

						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.4f }
						}
					}
				},
				{"ForestMagic1", new Ability {Type = AbilityType.CharacterAbility,Icon ="Forest/ForestMagic1", Title ="Режущие листья",
						ArtDescription ="Сконцентрированная сила бойца метает острые листья",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 8683,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.65f, EnergyCoef = 1.0f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Acid},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Plague},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestPoison}

						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.0f }
						}
					}
				},
				{"ForestMagic2", new Ability {Type = AbilityType.CharacterAbility,Icon ="Forest/ForestMagic2", Title ="Листовой смерч",
						ArtDescription ="Вихрь, созданный бойцом, наносит множество лиственных ударов",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 8317,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.46f, EnergyCoef = 1.2f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Weakness},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Poison},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestPoison}

						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.2f }
						}
					}
				},
				{"ForestMagic3", new Ability {Type = AbilityType.CharacterAbility,Icon ="Forest/ForestMagic3",Title = "Дионея",
						ArtDescription ="Печать стихийного духа призывает смертоносное растение",
						Description = "{0}\n{1}\n{2}",
						CastDuration = 10400,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.4f, EnergyCoef = 1.1f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.55f, EffectType = PersistentEffect.EffectType.Acid},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Paralize},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestPoison}

						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.1f }
						}
					}
				},
				{"ForestBuff1",new Ability
				{
						Type = AbilityType.CharacterAbility,Icon = "Forest/ForestBuff1",
						Title = "Сила природы",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной силой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration =5000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestPervasion},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f}
						}
					}
				},
				{"ForestBuff2",
					new Ability{
						Type = AbilityType.CharacterAbility,Icon = "Forest/ForestBuff2",
						Title = "Защита природы",
						ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной защитой",
						Description = "{0}.\nНа себя:\n{1}.",
						CastDuration =4333,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f},
							new CompoundEffect.CompoundPersistentEffect {  ApplyChance = 10f, EffectType = PersistentEffect.EffectType.ForestShield},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f}
						}
					}
				},
				{"ForestMeditation",
					new Ability{Type = AbilityType.CharacterAbility,Icon = "Forest/ForestMeditation",Title = "Медитация",
						ArtDescription = "Только оставшись наедине со стихийным духом запасы энергии восполняются",
						Description = "Герой медетирует и восстановливает силы:\n{0}.",
						CastDuration = 4833,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.Meditation { AmountFactor = 0.3f}
						}
					}
				},
				#endregion
				// LIGHTNING ABILITIES
				{"LightningAttack1", new Ability {Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningAttack1",Title = "Молниеносность", ArtDescription = "В состоянии скоротечности проводит серию мощнейших ударов",Description = "{0}\n{1}\n{2}",CastDuration = 7283,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 1f, EnergyCoef = 1.1f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Shock},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.15f, EffectType = PersistentEffect.EffectType.Shiver},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergyMelee { EnegyCoef = 1.1f}
						}
					}
				},
				{"LightningAttack2", new Ability {Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningAttack2",Title = "Вспышка гнева",ArtDescription = "С не высокого прыжка наносит рассекающий молниеносный удар",Description = "{0}\n{1}\n{2}",CastDuration = 5667,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.7f, EnergyCoef = 1.3f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.6f, EffectType = PersistentEffect.EffectType.Stun},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.25f, EffectType = PersistentEffect.EffectType.Fear},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergyMelee { EnegyCoef = 1.3f}
						}}},
				{"LightningAttack3", new Ability {Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningAttack3",Title = "Падение грома",ArtDescription = "Мощь ноги, наделённая бойцом, наносит сокрушающие удары",Description = "{0}\n{1}\n{2}",CastDuration = 5417,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.8f, EnergyCoef = 1.4f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Fright},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Fear},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergyMelee { EnegyCoef = 1.4f}
						}}},
				{"LightningMagic1",new Ability{Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningMagic1",Title = "Шаровая молния",
					ArtDescription = "Заряженный меч бойца метает энергетические сферы энергии",Description = "{0}\n{1}\n{2}",CastDuration = 9333,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 1f, EnergyCoef = 1.1f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.25f, EffectType = PersistentEffect.EffectType.Fear},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Shock},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergySpell { EnergyCoef = 1.1f}
						}
					}
				},
				{"LightningMagic2",new Ability{Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningMagic2",Title = "Цепная молния",
					ArtDescription = "Насланная мощь стихийного духа поражает разрядами молний",Description = "{0}\n{1}\n{2}",CastDuration = 9900,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.7f, EnergyCoef = 1.2f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Shock},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Fright},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergySpell { EnergyCoef = 1.2f}
						}
					}
				},
				{"LightningMagic3",new Ability{Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningMagic3",Title = "Разряд",
					ArtDescription = "Сконцентрированная сила бойца выстреливает электрическим разрядом",Description = "{0}\n{1}\n{2}",CastDuration = 8967,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.65f, EnergyCoef = 1.3f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.45f, EffectType = PersistentEffect.EffectType.Shiver},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.35f, EffectType = PersistentEffect.EffectType.Stun},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergySpell { EnergyCoef = 1.3f}
						}
					}
				},
				{"LightningBuff1",new Ability{Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningBuff1",Title = "Ярость молнии",
					ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной силой",Description = "{0}.\nНа себя:\n{1}.",CastDuration = 7017,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.LightningSpellManaCost {AmountFactor = 0.25f},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.LightningBloodLust},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.LightningSuction},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergyPart{AmountFactor = 0.25f}
						}
					}
				},
				{"LightningBuff2",new Ability{Type = AbilityType.CharacterAbility,Icon = "Lightning/LightningBuff2",Title = "Щит молнии",
					ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной защитой",Description = "{0}.\nНа себя:\n{1}.",CastDuration = 7333,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.LightningSpellManaCost{AmountFactor = 0.25f},
							new CompoundEffect.CompoundPersistentEffect{ ApplyChance = 10f, EffectType = PersistentEffect.EffectType.LightningShield}
			},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.LightningEnergyPart{AmountFactor = 0.25f}
						}
					}
				},
				{"LightningMeditation", new Ability{Type = AbilityType.CharacterAbility,Title = "Медитация",Icon = "Lightning/LightningMeditation",ArtDescription = "Только оставшись наедине со стихийным духом запасы энергии восполняются",Description = "Герой медетирует и восстановливает силы:\n{0}.", CastDuration = 4833,CasterCompoundEffects =  new List<CompoundEffect>{new CompoundEffect.Meditation {AmountFactor = 0.8f} }}},
				// WATER ABILITIES
				{"WaterAttack1", new Ability {Type = AbilityType.CharacterAbility,Icon = "Water/WaterAttack1",Title = "Цунами",ArtDescription = "Взлетая ввысь, обрушивается с силой сокрушающей волны",Description = "{0}\n{1}\n{2}",CastDuration = 7500,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 1f, EnergyCoef = 1.1f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Depletion},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Thirst},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.1f}
						}}},
				{"WaterAttack2", new Ability {Type = AbilityType.CharacterAbility,Icon = "Water/WaterAttack2",Title = "Танец смерти",ArtDescription = "Развитая скорость вращения превращает бойца в смертельный водоворот",Description = "{0}\n{1}\n{2}",CastDuration = 5733,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.7f, EnergyCoef = 1.3f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.6f, EffectType = PersistentEffect.EffectType.Fatigue},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.25f, EffectType = PersistentEffect.EffectType.Damp},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.3f}
						}}},
				{"WaterAttack3", new Ability {Type = AbilityType.CharacterAbility,Icon = "Water/WaterAttack3", Title = "Всплеск",ArtDescription = "Вызванный всплеск лезвием наносит колоссальные увечья",Description = "{0}\n{1}\n{2}",CastDuration = 5333,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 0.7f, EnergyCoef = 1.2f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Panic},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.3f, EffectType = PersistentEffect.EffectType.Depletion},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.2f}
						}
					}
				},
				{"WaterMagic1",new Ability{Type = AbilityType.CharacterAbility,Icon = "Water/WaterMagic1",Title = "Пузыри",ArtDescription = "Сформировав с усилием воли, боец метает водяными шарами",Description = "{0}\n{1}\n{2}",CastDuration = 9417,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 1f, EnergyCoef = 1f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.2f, EffectType = PersistentEffect.EffectType.Fatigue},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.1f, EffectType = PersistentEffect.EffectType.Depletion},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1f}
						}
					}
				},
				{"WaterMagic2", new Ability {Type = AbilityType.CharacterAbility,Icon = "Water/WaterMagic2",Title = "Разрушающий поток",ArtDescription = "Сконцентрировав силу, боец выстреливает мощным напором струи",Description = "{0}\n{1}\n{2}",CastDuration = 7850,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.8f, EnergyCoef = 1.3f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.5f, EffectType = PersistentEffect.EffectType.Damp},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.15f, EffectType = PersistentEffect.EffectType.Panic},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.3f}
						}
					}
				},
				{"WaterMagic3", new Ability {Type = AbilityType.CharacterAbility,Icon = "Water/WaterMagic3",Title = "Гейзер",ArtDescription = "Созданное стихийным духом давление выталкивает фонтаны горячей воды",Description = "{0}\n{1}\n{2}",CastDuration = 9533,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 0.6f, EnergyCoef = 1.2f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.55f, EffectType = PersistentEffect.EffectType.Thirst},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 0.25f, EffectType = PersistentEffect.EffectType.Fatigue},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.2f}
						}
					}
				},
				{"WaterBuff1",new Ability{Type = AbilityType.CharacterAbility,Icon = "Water/WaterBuff1",Title = "Величие вод",ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной силой",Description = "{0}.\nНа себя:\n{1}.",CastDuration = 4000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectType = PersistentEffect.EffectType.WaterVampire},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f}
						}
					}
				},
				{"WaterBuff2",new Ability{Type = AbilityType.CharacterAbility,Icon = "Water/WaterBuff2",Title = "Защита воды",ArtDescription = "Откликаясь на знаки стихийный дух, наделяет бойца уникальной защитой",Description = "{0}.\nНа себя:\n{1}.",CastDuration = 4000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellManaCost { AmountFactor = 0.15f},
							new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10f, EffectType = PersistentEffect.EffectType.WaterHarmony},
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyPart { AmountFactor = 0.15f}
						}
					}
				},
				{"WaterMeditation", new Ability{Type = AbilityType.CharacterAbility,Icon = "Water/WaterMeditation",Title = "Медитация",ArtDescription = "Только оставшись наедине со стихийным духом запасы энергии восполняются",Description = "Герой медетирует и восстановливает силы:\n{0}.", CastDuration = 4833,CasterCompoundEffects =  new List<CompoundEffect>{new CompoundEffect.Meditation {AmountFactor = 0.3f} }}},
				// METAL ABILITIES
				{"MetalAttack1", new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireAttack1",
						Title = "Язык пламени",
						Description = "{0}",
						CastDuration = 4900,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.MeleeDamage { DamageCoef = 1f, EnergyCoef = 1.0f }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergyMelee { EnegyCoef = 1.0f }
						}
					}
				},
				{"MetalMagic1", new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireMagic1",
						Title = "Огненный шар",
						Description = "{0}",
						CastDuration = 7030,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.SpellDamage { DamageCoef = 1f, EnergyCoef = 1.0f }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.EnergySpell { EnergyCoef = 1.0f }
						}
					}
				},
				{"MetalMeditation", new Ability
					{
						Type = AbilityType.CharacterAbility,
						Icon = "Fire/FireMeditation",
						Title = "Медитация",
						Description = "Герой медетирует и восстановливает энергию\nЭнергии восстановлено 30% от максимума.",
						CastDuration = 2000,
						CasterCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.Meditation { AmountFactor = 0.3f }
						}
					}
				},
				// POTION ABILITIES
				{"PotionEnergy", new Ability
					{
						Type = AbilityType.Potion,
						IsEndsTurn = false,
						Icon = "Potion/PotionEnergy",
						Title = "Энергетик",
						Description = "Моментально восстанавливает +10% энергии",
						CastDuration = 3000,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.PotionManaRestoration { AmountFactor = 0.1f },
							new CompoundEffect.PotionUsage { Amount = 1, PotionType = PotionType.Energy }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.Potion { PotionType = PotionType.Energy }
						}
					}
				},
				{"PotionHealth", new Ability
					{
						Type = AbilityType.Potion,
						IsEndsTurn = false,
						Icon = "Potion/PotionHealth",
						Title = "Исцеление",
						Description = "Моментально восстанавливает +10% здоровья",
						CastDuration = 2000,
						TargetCompoundEffects = new List<CompoundEffect>
						{
							new CompoundEffect.PotionHealthRestoration { AmountFactor = 0.1f },
							new CompoundEffect.PotionUsage { Amount = 1, PotionType = PotionType.Health }
						},
						CasterRequirements = new List<Requirement>
						{
							new Requirement.Potion { PotionType = PotionType.Health }
						}
					}
				}
			};

			// Each ID comes from the dictionary key, not from Title. The Meditation entries of the
			// different elements share one Title, but their IDs differ as long as their keys hash
			// differently, and renaming a key changes that ability's ID. Setting ID on the Value
			// objects during enumeration is allowed because it changes the objects, not the
			// dictionary's keys or entries. Ability must be a class for this assignment to
			// compile, so the new ID is visible through every reference to the same instance,
			// including the combo step below and the returned dictionary.
			foreach(var locPair in all)
				locPair.Value.ID = locPair.Key.MyHashCode();
			// amending all abilities with combo
			var comboList = GetComboList();
			// Each combo is appended to the CasterCompoundEffects of the ability named at
			// ComboList[0]. It is wrapped in a CompoundPersistentEffect that carries the combo
			// object itself as PersistentEffect, with ApplyChance 10. One opener can collect
			// several combos. FireAttack1 opens FireCombo1 (FireAttack1, FireMagic2, FireAttack3)
			// and FireCombo2 (FireAttack1, FireAttack2, FireAttack3), so it receives two entries,
			// in the order GetComboList lists them. The indexer throws KeyNotFoundException if
			// ComboList[0] is not one of the keys above. The combo instance is shared with the
			// list, not copied.
			foreach (var locCombo in comboList)
				all[locCombo.ComboList[0]].CasterCompoundEffects.Add(new CompoundEffect.CompoundPersistentEffect { PersistentEffect = locCombo, ApplyChance = 10});
			// The dictionary, its Ability objects and the attached combo objects are new on every
			// call, so two calls give independent tables that do not share state. Every call also
			// reruns the registration inside GetComboList. Callers look entries up by the string
			// key; the numeric ID set above is stored on each Ability and is not a key of this
			// dictionary. Abilities that start no combo, such as the Metal and Potion entries,
			// come back exactly as the initializer wrote them.
			return all;
		}

		//effects list
		public static Dictionary<PersistentEffect.EffectType, PersistentEffect[]> GetPersistentEffects()
		{
			// Flat list of every leveled effect; the loop below groups it by Type and Level. Most
			// debuff families appear three times, at Level 0, 1 and 2. For example, Heat sets
			// Fortitude BaseValue to -35, -50 and -65, and Burn sets the Defense AmountFactor to
			// 0.85, 0.75 and 0.65. Most combo effects exist only at Level 2, the EffectLevel that
			// every combo in GetComboList requests. The buff-spell and potion entries leave Level
			// unset, so each lands in the slot given by PersistentEffect's default Level. The Type
			// values here are the ones that ability entries name, such as Decay and Bleeding in
			// FireAttack1.
			var all = new List<PersistentEffect>
			{
				#region Combo abilities buffs and debuffs
				// combo buffs block
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Might, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 0, Turns = 4, BaseValue = 10 },
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Might, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 1, Turns = 4, BaseValue = 15 },
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Might, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 2, Turns = 4, BaseValue = 20 },
				new PersistentEffect.RegenerationBuff { Type = PersistentEffect.EffectType.Recovery, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Regeneration, Level = 0, Turns = 4, BaseValue = 3 },
				new PersistentEffect.RegenerationBuff { Type = PersistentEffect.EffectType.Recovery, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Regeneration, Level = 1, Turns = 4, BaseValue = 4 },
				new PersistentEffect.RegenerationBuff { Type = PersistentEffect.EffectType.Recovery, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Regeneration, Level = 2, Turns = 4, BaseValue = 5 },
				new PersistentEffect.RestBuff { Type = PersistentEffect.EffectType.ComboRest, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Rest, Level = 2, Turns = 3, BaseValue = 10 },
				new PersistentEffect.StrengthBuff { Type = PersistentEffect.EffectType.ComboStrength, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Strength, Level = 2, Turns = 3, AmountFactor = 0.6f },
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.ComboIntellect, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 2, Turns = 3, AmountFactor = 0.6f },
				new PersistentEffect.AgilityBuff { Type = PersistentEffect.EffectType.ComboAgility, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Agility, Level = 2, Turns = 3, AmountFactor = 0.6f },
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.ComboStamina, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Stamina, Level = 2, Turns = 3, AmountFactor = 0.6f },
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.ComboAttack, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 2, Turns = 3, AmountFactor = 0.65f },
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.ComboDefence, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 2, Turns = 3, AmountFactor = 0.65f },
				new PersistentEffect.AbilityCostBuff { Type = PersistentEffect.EffectType.ComboAbilityCost, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.AbilityCost, Level = 2, Turns = 3, BaseValue = 30 },
				new PersistentEffect.MeleeCostBuff { Type = PersistentEffect.EffectType.ComboMeleeCost, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.MeleeCost, Level = 2, Turns = 3, BaseValue = 50 },
				new PersistentEffect.SpellCostBuff { Type = PersistentEffect.EffectType.ComboSpellCost, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.SpellCost, Level = 2, Turns = 3, BaseValue = 50 },
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.ComboEffectiveness, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 2, Turns = 2, AmountFactor = 0.65f },
				new PersistentEffect.ArmorBuff { Type = PersistentEffect.EffectType.ComboArmor, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Armor, Level = 2, Turns = 4, BaseValue = -50 },
				new PersistentEffect.DodgeChanceBuff { Type = PersistentEffect.EffectType.ComboDodge, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.DodgeChance, Level = 2, Turns = 3, BaseValue = -25 },
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.ComboIntuition, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 2, Turns = 3, BaseValue = -65 },
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.ComboIntuitionBuff, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 2, Turns = 4, BaseValue = 100 },
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.ComboFortitude, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 2, Turns = 3, BaseValue = -100 },
				new PersistentEffect.AlchemyBuff { Type = PersistentEffect.EffectType.ComboAlchemy, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Alchemy, Level = 2, Turns = 3, AmountFactor = 0.35f },
				new PersistentEffect.BuddistBuff { Type = PersistentEffect.EffectType.ComboBuddism, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Buddist, Level = 2, Turns = 3, BaseValue = -50 },
				new PersistentEffect.PervasionBuff { Type = PersistentEffect.EffectType.ComboPervasion, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Pervasion, Level = 2, Turns = 6, BaseValue = 20 },
				new PersistentEffect.HardeningBuff { Type = PersistentEffect.EffectType.ComboHardening, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Hardening, Level = 2, Turns = 4, BaseValue = 3 },
				new PersistentEffect {Type = PersistentEffect.EffectType.ComboMirror, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.ComboMirror, Level = 2, Turns = 5},
				new PersistentEffect.ImaginaryArmor { Type = PersistentEffect.EffectType.ComboImaginaryArmor, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Armor, Level = 2, Turns = 5, BaseValue = 5, AmountFactor = -100},
				new PersistentEffect {Type = PersistentEffect.EffectType.UnluckySlip, Icon = "PersistentEffect/Combo", BasicPersistentEffect =  PersistentEffect.BasicType.UnluckySlip, Level = 2, Turns = 4},
				new PersistentEffect {Type = PersistentEffect.EffectType.DrinkTogether, Icon = "PersistentEffect/Combo", BasicPersistentEffect =  PersistentEffect.BasicType.DrinkTogether, Level = 2, Turns = 4},
				new PersistentEffect.AnemiaBuff { Type = PersistentEffect.EffectType.ComboAnemia, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.Anemia, Level = 2, Turns = 3, BaseValue = 5},
				new PersistentEffect {Type = PersistentEffect.EffectType.ComboLocked, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.ComboLock, Level = 2, Turns = 3},
				new PersistentEffect.EnergyShield { Type = PersistentEffect.EffectType.EnergyShield, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.EnergyShield, Level = 2, Turns = 3},
				new PersistentEffect {Type = PersistentEffect.EffectType.TurnSkin, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect =  PersistentEffect.BasicType.TurnSkin, Level = 2, Turns = 3},
				new PersistentEffect {Type = PersistentEffect.EffectType.EnergyTransfer, Icon = "PersistentEffect/Combo", BasicPersistentEffect = PersistentEffect.BasicType.EnergyLocator, Level = 2, Turns = 2, BaseValue = 1},
				new PersistentEffect.ArmorForEffects { Type = PersistentEffect.EffectType.ArmorForEffects, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.ArmorForEffects, Level = 2, Turns = 6, BaseValue = 4},
				new PersistentEffect.CombatRush { Type = PersistentEffect.EffectType.CombatRuh, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 2, Turns = 4, BaseValue = 30, AmountFactor = 20f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.ComboBleeding, Icon = "PersistentEffect/Combo",	BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 2, Turns = 3, BaseValue = 0.04f},
				new PersistentEffect {Type = PersistentEffect.EffectType.ClearEffects, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.ClearEffects, Level = 2, Turns = 3},
				new PersistentEffect {Type = PersistentEffect.EffectType.ComboLessBlood, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.ComboLessBlood, Level = 2, Turns = 4, BaseValue = 0.5f},
				new PersistentEffect{Type = PersistentEffect.EffectType.ComboCrit, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.ComboCrit, Level = 2, Turns = 2, BaseValue = 1},
				new PersistentEffect.EffectEffectivenessBuff { Type = PersistentEffect.EffectType.EffectEffectiveness, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.EffectEffectiveness, Level = 2, Turns = 4, BaseValue = 3, AmountFactor = 0f},
				#endregion
				#region Leach
				new PersistentEffect.LeachEffect {Type = PersistentEffect.EffectType.ComboLifeLeech, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Leech, Level = 2, Turns = 2, LifePart = 0.04f},
				new PersistentEffect.LeachEffect {Type = PersistentEffect.EffectType.ComboWeakLeech, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Leech, Level = 2, Turns = 2, LifePart = 0.03f},
				new PersistentEffect.LeachEffect {Type = PersistentEffect.EffectType.ComboEnergyLeech, Icon = "PersistentEffect/ComboBuff", BasicPersistentEffect = PersistentEffect.BasicType.Leech, Level = 2, Turns = 2, EnergyPart = 0.05f},
				#endregion
				#region Fire debuffs
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Heat, Icon = "PersistentEffect/Heat", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 0, Turns = 4, BaseValue = -35 },
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Heat, Icon = "PersistentEffect/Heat", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 1, Turns = 4, BaseValue = -50 },
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Heat, Icon = "PersistentEffect/Heat", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 2, Turns = 4, BaseValue = -65 },
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Bleeding, Icon = "PersistentEffect/Bleeding", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 0, Turns = 3, BaseValue = 0.03f },
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Bleeding, Icon = "PersistentEffect/Bleeding", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 1, Turns = 3, BaseValue = 0.04f },
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Bleeding, Icon = "PersistentEffect/Bleeding", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 2, Turns = 3, BaseValue = 0.05f },
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Combustion, Icon = "PersistentEffect/Combustion", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 0, Turns = 2, AmountFactor = 0.85f },
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Combustion, Icon = "PersistentEffect/Combustion", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 1, Turns = 2, AmountFactor = 0.75f },
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Combustion, Icon = "PersistentEffect/Combustion", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 2, Turns = 2, AmountFactor = 0.65f },
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Burn, Icon = "PersistentEffect/Burn", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 0, Turns = 4, AmountFactor = 0.85f },
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Burn, Icon = "PersistentEffect/Burn", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 1, Turns = 4, AmountFactor = 0.75f },
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Burn, Icon = "PersistentEffect/Burn", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 2, Turns = 4, AmountFactor = 0.65f },
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.Decay, Icon = "PersistentEffect/Decay", BasicPersistentEffect = PersistentEffect.BasicType.Stamina, Level = 0, Turns = 3, AmountFactor = 0.8f },
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.Decay, Icon = "PersistentEffect/Decay", BasicPersistentEffect = PersistentEffect.BasicType.Stamina, Level = 1, Turns = 3, AmountFactor = 0.7f },
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.Decay, Icon = "PersistentEffect/Decay", BasicPersistentEffect = PersistentEffect.BasicType.Stamina, Level = 2, Turns = 3, AmountFactor = 0.6f },
				#endregion
				#region Air debuffs
				new PersistentEffect.ArmorBuff { Type = PersistentEffect.EffectType.Blindness, Icon = "PersistentEffect/Blindness", BasicPersistentEffect = PersistentEffect.BasicType.Armor, Level = 0, Turns = 3, BaseValue = -15 },
				new PersistentEffect.ArmorBuff { Type = PersistentEffect.EffectType.Blindness, Icon = "PersistentEffect/Blindness", BasicPersistentEffect = PersistentEffect.BasicType.Armor, Level = 1, Turns = 3, BaseValue = -25 },
				new PersistentEffect.ArmorBuff { Type = PersistentEffect.EffectType.Blindness, Icon = "PersistentEffect/Blindness", BasicPersistentEffect = PersistentEffect.BasicType.Armor, Level = 2, Turns = 3, BaseValue = -35 },
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.Cold, Icon = "PersistentEffect/Cold", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 0, Turns = 3, BaseValue = -35 },
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.Cold, Icon = "PersistentEffect/Cold", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 1, Turns = 3, BaseValue = -50 },
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.Cold, Icon = "PersistentEffect/Cold", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 2, Turns = 3, BaseValue = -65 },
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Gasp, Icon = "PersistentEffect/Gasp", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 0, Turns = 2, BaseValue = 0.06f },
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Gasp, Icon = "PersistentEffect/Gasp", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 1, Turns = 2, BaseValue = 0.08f },
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Gasp, Icon = "PersistentEffect/Gasp", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 2, Turns = 2, BaseValue = 0.10f },
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Pressure, Icon = "PersistentEffect/Pressure", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 0, Turns = 3, AmountFactor = 0.85f },
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Pressure, Icon = "PersistentEffect/Pressure", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 1, Turns = 3, AmountFactor = 0.80f },
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Pressure, Icon = "PersistentEffect/Pressure", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 2, Turns = 3, AmountFactor = 0.75f },
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Dryness, Icon = "PersistentEffect/Dryness", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 0, Turns = 3, AmountFactor = 0.85f },
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Dryness, Icon = "PersistentEffect/Dryness", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 1, Turns = 3, AmountFactor = 0.75f },
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Dryness, Icon = "PersistentEffect/Dryness", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 2, Turns = 3, AmountFactor = 0.65f },
				#endregion
				#region Stone debuffs
				new PersistentEffect.DodgeChanceBuff { Type = PersistentEffect.EffectType.Apathy, Icon = "PersistentEffect/Apathy", BasicPersistentEffect = PersistentEffect.BasicType.DodgeChance, Level = 0, Turns = 4, BaseValue = -15},
				new PersistentEffect.DodgeChanceBuff { Type = PersistentEffect.EffectType.Apathy, Icon = "PersistentEffect/Apathy", BasicPersistentEffect = PersistentEffect.BasicType.DodgeChance, Level = 1, Turns = 4, BaseValue = -20},
				new PersistentEffect.DodgeChanceBuff { Type = PersistentEffect.EffectType.Apathy, Icon = "PersistentEffect/Apathy", BasicPersistentEffect = PersistentEffect.BasicType.DodgeChance, Level = 2, Turns = 4, BaseValue = -25},
				new PersistentEffect.AbilityCostBuff { Type = PersistentEffect.EffectType.Twist, Icon = "PersistentEffect/Twist", BasicPersistentEffect = PersistentEffect.BasicType.AbilityCost, Level = 0, Turns = 3, BaseValue = 15},
				new PersistentEffect.AbilityCostBuff { Type = PersistentEffect.EffectType.Twist, Icon = "PersistentEffect/Twist", BasicPersistentEffect = PersistentEffect.BasicType.AbilityCost, Level = 1, Turns = 3, BaseValue = 25},
				new PersistentEffect.AbilityCostBuff { Type = PersistentEffect.EffectType.Twist, Icon = "PersistentEffect/Twist", BasicPersistentEffect = PersistentEffect.BasicType.AbilityCost, Level = 2, Turns = 3, BaseValue = 35},
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Injury, Icon = "PersistentEffect/Injury", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 0, Turns = 4, BaseValue = -15},
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Injury, Icon = "PersistentEffect/Injury", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 1, Turns = 4, BaseValue = -25},
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Injury, Icon = "PersistentEffect/Injury", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 2, Turns = 4, BaseValue = -35},
				new PersistentEffect.StrengthBuff { Type = PersistentEffect.EffectType.Fracture, Icon = "PersistentEffect/Fracture", BasicPersistentEffect = PersistentEffect.BasicType.Strength, Level = 0, Turns = 3, AmountFactor = 0.85f },
				new PersistentEffect.StrengthBuff { Type = PersistentEffect.EffectType.Fracture, Icon = "PersistentEffect/Fracture", BasicPersistentEffect = PersistentEffect.BasicType.Strength, Level = 1, Turns = 3, AmountFactor = 0.8f },
				new PersistentEffect.StrengthBuff { Type = PersistentEffect.EffectType.Fracture, Icon = "PersistentEffect/Fracture", BasicPersistentEffect = PersistentEffect.BasicType.Strength, Level = 2, Turns = 3, AmountFactor = 0.75f },
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Shake, Icon = "PersistentEffect/Shake", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 0, Turns = 3, AmountFactor = 0.85f },
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Shake, Icon = "PersistentEffect/Shake", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 1, Turns = 3, AmountFactor = 0.8f },
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Shake, Icon = "PersistentEffect/Shake", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 2, Turns = 3, AmountFactor = 0.75f }
				#endregion
				#region Forest debuffs
				,new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Poison, Icon = "PersistentEffect/Poison", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 0, Turns = 3, BaseValue = 0.03f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Poison, Icon = "PersistentEffect/Poison", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 1, Turns = 3, BaseValue = 0.04f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Poison, Icon = "PersistentEffect/Poison", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 2, Turns = 3, BaseValue = 0.05f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.ForestPoison, Icon = "PersistentEffect/ForestPoison", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 0, Turns = 1, BaseValue = 0.03f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.ForestPoison, Icon = "PersistentEffect/ForestPoison", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 1, Turns = 1, BaseValue = 0.04f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.ForestPoison, Icon = "PersistentEffect/ForestPoison", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 2, Turns = 1, BaseValue = 0.05f},
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Paralize, Icon = "PersistentEffect/Paralize", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 0, Turns = 3,  AmountFactor = 0.85f},
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Paralize, Icon = "PersistentEffect/Paralize", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 1, Turns = 3, AmountFactor = 0.75f},
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Paralize, Icon = "PersistentEffect/Paralize", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 2, Turns = 3, AmountFactor = 0.65f},
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Plague, Icon = "PersistentEffect/Plague", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 0, Turns = 4, BaseValue = -35},
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Plague, Icon = "PersistentEffect/Plague", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 1, Turns = 4, BaseValue = -50},
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Plague, Icon = "PersistentEffect/Plague", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 2, Turns = 4, BaseValue = -65},
				new PersistentEffect.SpellCostBuff { Type = PersistentEffect.EffectType.Weakness, Icon = "PersistentEffect/Weakness", BasicPersistentEffect = PersistentEffect.BasicType.SpellCost, Level = 0, Turns = 3, BaseValue = 30},
				new PersistentEffect.SpellCostBuff { Type = PersistentEffect.EffectType.Weakness, Icon = "PersistentEffect/Weakness", BasicPersistentEffect = PersistentEffect.BasicType.SpellCost, Level = 1, Turns = 3, BaseValue = 40},
				new PersistentEffect.SpellCostBuff { Type = PersistentEffect.EffectType.Weakness, Icon = "PersistentEffect/Weakness", BasicPersistentEffect = PersistentEffect.BasicType.SpellCost, Level = 2, Turns = 3, BaseValue = 50},
				new PersistentEffect.MeleeCostBuff { Type = PersistentEffect.EffectType.Acid, Icon = "PersistentEffect/Acid", BasicPersistentEffect = PersistentEffect.BasicType.MeleeCost, Level = 0, Turns = 3, BaseValue = 30},
				new PersistentEffect.MeleeCostBuff { Type = PersistentEffect.EffectType.Acid, Icon = "PersistentEffect/Acid", BasicPersistentEffect = PersistentEffect.BasicType.MeleeCost, Level = 1, Turns = 3, BaseValue = 40},
				new PersistentEffect.MeleeCostBuff { Type = PersistentEffect.EffectType.Acid, Icon = "PersistentEffect/Acid", BasicPersistentEffect = PersistentEffect.BasicType.MeleeCost, Level = 2, Turns = 3, BaseValue = 50}
				#endregion
				#region Lightning debuffs
				,new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Shiver, Icon = "PersistentEffect/Shiver", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 0, Turns = 3, BaseValue = 0.04f},
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Shiver, Icon = "PersistentEffect/Shiver", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 1, Turns = 3, BaseValue = 0.05f},
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Shiver, Icon = "PersistentEffect/Shiver", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 2, Turns = 3, BaseValue = 0.06f},
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.Shock, Icon = "PersistentEffect/Shock", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 0, Turns = 3, BaseValue = -35},
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.Shock, Icon = "PersistentEffect/Shock", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 1, Turns = 3, BaseValue = -50},
				new PersistentEffect.IntuitionBuff { Type = PersistentEffect.EffectType.Shock, Icon = "PersistentEffect/Shock", BasicPersistentEffect = PersistentEffect.BasicType.Intuition, Level = 2, Turns = 3, BaseValue = -65},
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Fear, Icon = "PersistentEffect/Fear", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 0, Turns = 4, BaseValue = -35},
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Fear, Icon = "PersistentEffect/Fear", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 1, Turns = 4, BaseValue = -50},
				new PersistentEffect.FortitudeBuff { Type = PersistentEffect.EffectType.Fear, Icon = "PersistentEffect/Fear", BasicPersistentEffect = PersistentEffect.BasicType.Fortitude, Level = 2, Turns = 4, BaseValue = -65},
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.Fright, Icon = "PersistentEffect/Fright", BasicPersistentEffect = PersistentEffect.BasicType.Stamina, Level = 0, Turns = 3, AmountFactor = 0.8f},
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.Fright, Icon = "PersistentEffect/Fright", BasicPersistentEffect = PersistentEffect.BasicType.Stamina, Level = 1, Turns = 3, AmountFactor = 0.7f},
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.Fright, Icon = "PersistentEffect/Fright", BasicPersistentEffect = PersistentEffect.BasicType.Stamina, Level = 2, Turns = 3, AmountFactor = 0.6f},
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Stun, Icon = "PersistentEffect/Stun", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 0, Turns = 4, BaseValue = -15},
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Stun, Icon = "PersistentEffect/Stun", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 1, Turns = 4, BaseValue = -25},
				new PersistentEffect.DefenseBuff { Type = PersistentEffect.EffectType.Stun, Icon = "PersistentEffect/Stun", BasicPersistentEffect = PersistentEffect.BasicType.Defense, Level = 2, Turns = 4, BaseValue = -35}
				#endregion
				#region Water debuffs
				,new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Damp, Icon = "PersistentEffect/Damp", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 0, Turns = 2, AmountFactor = 0.85f},
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Damp, Icon = "PersistentEffect/Damp", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 1, Turns = 2, AmountFactor = 0.75f},
				new PersistentEffect.EffectivenessBuff { Type = PersistentEffect.EffectType.Damp, Icon = "PersistentEffect/Damp", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Level = 2, Turns = 2, AmountFactor = 0.65f},
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Fatigue, Icon = "PersistentEffect/Fatigue", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 0, Turns = 3, AmountFactor = 0.85f},
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Fatigue, Icon = "PersistentEffect/Fatigue", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 1, Turns = 3, AmountFactor = 0.8f},
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.Fatigue, Icon = "PersistentEffect/Fatigue", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Level = 2, Turns = 3, AmountFactor = 0.75f},
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Depletion, Icon = "PersistentEffect/Depletion", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 0, Turns = 2, BaseValue = 0.06f},
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Depletion, Icon = "PersistentEffect/Depletion", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 1, Turns = 2, BaseValue = 0.08f},
				new PersistentEffect.InterestEnergy { Type = PersistentEffect.EffectType.Depletion, Icon = "PersistentEffect/Depletion", BasicPersistentEffect = PersistentEffect.BasicType.InterestEnergy, Level = 2, Turns = 2, BaseValue = 0.1f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Thirst, Icon = "PersistentEffect/Thirst", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 0, Turns = 3,  BaseValue = 0.03f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Thirst, Icon = "PersistentEffect/Thirst", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 1, Turns = 3,  BaseValue = 0.04f},
				new PersistentEffect.InterestDamage { Type = PersistentEffect.EffectType.Thirst, Icon = "PersistentEffect/Thirst", BasicPersistentEffect = PersistentEffect.BasicType.InterestDamage, Level = 2, Turns = 3,  BaseValue = 0.05f},
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Panic, Icon = "PersistentEffect/Panic", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 0, Turns = 3,  AmountFactor = 0.85f},
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Panic, Icon = "PersistentEffect/Panic", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 1, Turns = 3,  AmountFactor = 0.75f},
				new PersistentEffect.AttackBuff { Type = PersistentEffect.EffectType.Panic, Icon = "PersistentEffect/Panic", BasicPersistentEffect = PersistentEffect.BasicType.Attack, Level = 2, Turns = 3,  AmountFactor = 0.65f}
				#endregion
				#region Game buffs/debuffs spells
				// Generic spells block
				,new PersistentEffect.CritChanceBuff { Type = PersistentEffect.EffectType.FireCrit, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.CritChance, Turns = 4, BaseValue = 40},
				new PersistentEffect.FireShield { Type = PersistentEffect.EffectType.FireShield, Icon = "Buffs/Buff2", BasicPersistentEffect = PersistentEffect.BasicType.MagicShieldChance, Turns = 4, BaseValue = 50},
				new PersistentEffect.DodgeChanceBuff { Type = PersistentEffect.EffectType.FireDodge, Icon = "Buffs/Buff2", BasicPersistentEffect =  PersistentEffect.BasicType.DodgeChance, Turns = 4, BaseValue = 25, Hidden = true},
				// AIR SPELL
				new PersistentEffect.AirAttackBuff { Type = PersistentEffect.EffectType.AirEffect, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.Effectiveness, Turns = 4, BaseValue = 15, AmountFactor = 1.2f},
				new PersistentEffect.ReturnDamage { Type = PersistentEffect.EffectType.AirAura, Icon = "Buffs/Buff2", BasicPersistentEffect = PersistentEffect.BasicType.ReturnDamage, Turns = 4, ReturnDamagePart = 0, EffectsToAttacker = new List<PersistentEffect.EffectType>{PersistentEffect.EffectType.Dryness}},
				// STONE SPELL
				new PersistentEffect.StoneStrengthBuff { Type = PersistentEffect.EffectType.StoneStrength, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.Strength, Turns = 4, AmountFactor = 1.3f},
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.StoneIntellect, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.Intellect, Turns = 4, AmountFactor = 1.3f, Hidden = true},
				new PersistentEffect.ArmorBuff { Type = PersistentEffect.EffectType.StoneArmor, Icon = "Buffs/Buff2", BasicPersistentEffect = PersistentEffect.BasicType.Armor, Turns = 4, BaseValue = 30},
				// FOREST SPELL
				new PersistentEffect.PervasionBuff {Type = PersistentEffect.EffectType.ForestPervasion, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.Pervasion, Turns = 4, BaseValue = 40},
				new PersistentEffect.ReturnDamage { Type = PersistentEffect.EffectType.ForestShield, Icon = "Buffs/Buff2", BasicPersistentEffect = PersistentEffect.BasicType.ReturnDamage, Turns = 4, ReturnDamagePart = 0, EffectsToAttacker = new List<PersistentEffect.EffectType>{PersistentEffect.EffectType.Poison}},
				// WATER SPELLS
				new PersistentEffect.VampireBuff { Type = PersistentEffect.EffectType.WaterVampire, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.Vampire, Turns = 4, BaseValue = 20},
				new PersistentEffect.HarmonyBuff { Type = PersistentEffect.EffectType.WaterHarmony, Icon = "Buffs/Buff2", BasicPersistentEffect = PersistentEffect.BasicType.Harmony, Turns = 4, BaseValue = 20},
				// LIGNTNING SPELLS
				new PersistentEffect.SuctionBuff {Type = PersistentEffect.EffectType.LightningSuction, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.Suction, Turns = 4, BaseValue = 15, Hidden = true},
				new PersistentEffect.BloodLustBuff { Type = PersistentEffect.EffectType.LightningBloodLust, Icon = "Buffs/Buff1", BasicPersistentEffect = PersistentEffect.BasicType.BloodLust, Turns = 4, BaseValue = 30},
				new PersistentEffect.ReturnDamage { Type = PersistentEffect.EffectType.LightningShield, Icon = "Buffs/Buff2", BasicPersistentEffect = PersistentEffect.BasicType.ReturnDamage, Turns = 4, ReturnDamagePart = 0.3f, ReturnEnergyPart = 0.3f},
				// POTION BUFFS
				new PersistentEffect.CritChanceBuff { Type = PersistentEffect.EffectType.PotionCrit, Icon = "Potion/PotionCrit", BasicPersistentEffect = PersistentEffect.BasicType.CritChance, Turns = 2, BaseValue = 10},
				new PersistentEffect.DodgeChanceBuff { Type = PersistentEffect.EffectType.PotionDodge, Icon = "Potion/PotionDodge", BasicPersistentEffect =  PersistentEffect.BasicType.DodgeChance, Turns = 3, BaseValue = 10},
				new PersistentEffect.ShieldChanceBuff { Type = PersistentEffect.EffectType.PotionMagicShield, Icon = "Potion/PotionMagicShield", BasicPersistentEffect = PersistentEffect.BasicType.MagicShieldChance, Turns = 3, BaseValue = 20},
				new PersistentEffect.StrengthBuff { Type = PersistentEffect.EffectType.PotionStrength, Icon = "Potion/PotionStrength", BasicPersistentEffect = PersistentEffect.BasicType.Strength, Turns = 2, BaseValue = 40},
				new PersistentEffect.AgilityBuff { Type = PersistentEffect.EffectType.PotionAgility, Icon = "Potion/PotionAgility", BasicPersistentEffect =  PersistentEffect.BasicType.Agility, Turns = 2, BaseValue = 40},
				new PersistentEffect.IntellectBuff { Type = PersistentEffect.EffectType.PotionIntellect, Icon = "Potion/PotionIntellect", BasicPersistentEffect =  PersistentEffect.BasicType.Intellect, Turns = 2, BaseValue = 40},
				new PersistentEffect.StaminaBuff { Type = PersistentEffect.EffectType.PotionStamina, Icon = "Potion/PotionStamina", BasicPersistentEffect =  PersistentEffect.BasicType.Stamina, Turns = 3, BaseValue = 60}
				#endregion
			};
			// Maps each EffectType to an array of three slots indexed by Level: slot i holds the
			// level-i variant, or null if there is none. The None key is added before the loop
			// with three null slots. A lookup of EffectType.None therefore finds an entry instead
			// of throwing KeyNotFoundException. Its slots stay null unless some entry in the list
			// has Type None. The array length of three is why every Level in the list must be 0, 1
			// or 2.
			var effectsByType = new Dictionary<PersistentEffect.EffectType, PersistentEffect[]> {{PersistentEffect.EffectType.None,new PersistentEffect[3]}};
			// List order matters only for duplicates. The first entry for a type and level pair is
			// stored, and a later entry for the same pair raises the exception. Entries of one
			// type do not need to sit together or in level order, because the array slot comes
			// from each entry's own Level and not from its position in the list.
			foreach (var buff in all)
			{
				// A type seen for the first time gets a fresh three-slot array and skips the
				// duplicate test; later entries of that type are checked against their own Level
				// slot. A Level outside 0 to 2 throws IndexOutOfRangeException, either at the
				// store below (first entry of a type) or at this check (later entries). Example:
				// Heat at Level 0 creates the array; Heat at Level 1 finds slot 1 null and passes;
				// a second Heat at Level 1 would find slot 1 filled and throw, naming the type and
				// level in the message.
				if(!effectsByType.ContainsKey(buff.Type))
					effectsByType[buff.Type] = new PersistentEffect[3];
				else if(effectsByType[buff.Type][buff.Level] != null)
					throw new Exception("Try do add more than one effect with type="+ buff.Type +" level="+buff.Level);

				// Stores the reference built in the list, so the caller receives those same
				// objects. Combos from GetComboList are not part of this table; they are handed to
				// PersistentEffect.AddToEffectLists instead.
				effectsByType[buff.Type][buff.Level] = buff;
			}
			// Types that exist only at Level 2, such as ComboMirror or ComboRest, come back with
			// slots 0 and 1 null. A caller indexing a lower level for them gets null rather than
			// an exception. Each call rebuilds every effect and repeats the duplicate check, so a
			// clash added to the list fails on the first call.
			return effectsByType;
		}
		/// <summary>
		/// Private source of the combo definitions. GetAllAbilities calls it every time it runs.
		/// Each Combo names three abilities in ComboList and carries TargetCompoundEffects,
		/// CasterCompoundEffects or both, and GetAllAbilities attaches the combo to the first of
		/// the three. Besides returning the list, the loop at the end passes each combo to
		/// PersistentEffect.AddToEffectLists, so calling this method also reaches beyond this
		/// class. The Metal, Potion and Buff-only abilities open no combo here except where a Buff
		/// or Meditation entry is listed first.
		/// </summary>
		private static List<PersistentEffect.Combo> GetComboList()
		{
			// Each element's nine combos follow one layout. Combo1 is Attack1, Magic2, Attack3.
			// Combo2 and Combo3 run Attack1 to Attack3 forward and then backward. Combo4 is
			// Magic1, Attack2, Magic3, and Combo5 and Combo6 run the Magic abilities forward and
			// backward. Combo7 opens with Meditation, Combo8 with Buff1 and Combo9 with Buff2.
			// Combos 1 to 6 deal TrueDamage with a DamageCoef from 0.05 to 0.2, while 7 to 9 apply
			// only a caster effect. ApplyChance is 10 everywhere except StoneCombo5, which uses
			// 20.
			var all = new List<PersistentEffect.Combo>
			{
				// COMBO of fire spells
				new PersistentEffect.Combo
				{
					// FireCombo1 lists FireAttack1, FireMagic2 and FireAttack3, so GetAllAbilities
					// attaches it to FireAttack1. On the target it lists TrueDamage with
					// DamageCoef 0.15 and ComboMirror at EffectLevel 2. ComboMirror is defined in
					// GetPersistentEffects only at Level 2, with Turns 5. The Turns = 3 here
					// belongs to the combo object itself, and every combo in this list uses 3.
					Type = PersistentEffect.EffectType.FireCombo1, Turns = 3,
					ComboList = new List<string>{"FireAttack1", "FireMagic2", "FireAttack3"},
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.15f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType =  PersistentEffect.EffectType.ComboMirror}
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo2, Turns = 3,
					ComboList = new List<string> { "FireAttack1", "FireAttack2", "FireAttack3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboImaginaryArmor }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo3, Turns = 3,
					ComboList = new List<string> { "FireAttack3", "FireAttack2", "FireAttack1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboAbilityCost }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo4, Turns = 3,
					ComboList = new List<string> { "FireMagic1", "FireAttack2", "FireMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboStrength }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo5, Turns = 3,
					ComboList = new List<string> { "FireMagic1", "FireMagic2", "FireMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.UnluckySlip }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo6, Turns = 3,
					ComboList = new List<string> { "FireMagic3", "FireMagic2", "FireMagic1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.2f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.DrinkTogether }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo7, Turns = 3,
					ComboList = new List<string> { "FireMeditation", "FireMagic1", "FireAttack1" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboRest }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo8, Turns = 3,
					ComboList = new List<string> { "FireBuff1", "FireMagic3", "FireAttack3" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboLifeLeech }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.FireCombo9, Turns = 3,
					ComboList = new List<string> { "FireBuff2", "FireMagic2", "FireAttack2" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.Recovery }
					}
				},
				// COMBO of air spells
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo1, Turns = 3,
					ComboList = new List<string> {"AirAttack1", "AirMagic2", "AirAttack3"},
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboImaginaryArmor }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo2, Turns = 3,
					ComboList = new List<string> { "AirAttack1", "AirAttack2", "AirAttack3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboBleeding }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo3, Turns = 3,
					ComboList = new List<string> { "AirAttack3", "AirAttack2", "AirAttack1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.15f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboLocked }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo4, Turns = 3,
					ComboList = new List<string> { "AirMagic1", "AirAttack2", "AirMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.15f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboIntuition }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo5, Turns = 3,
					ComboList = new List<string> { "AirMagic1", "AirMagic2", "AirMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboAbilityCost }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo6, Turns = 3,
					ComboList = new List<string> { "AirMagic3", "AirMagic2", "AirMagic1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.2f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.DrinkTogether }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo7, Turns = 3,
					ComboList = new List<string> { "AirMeditation", "AirMagic1", "AirAttack1" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboEnergyLeech }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo8, Turns = 3,
					ComboList = new List<string> { "AirBuff1", "AirMagic3", "AirAttack3" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.EffectEffectiveness }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.AirCombo9, Turns = 3,
					ComboList = new List<string> { "AirBuff2", "AirMagic2", "AirAttack2" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.EnergyShield }
					}
				},
				// Forest spells
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo1, Turns = 3,
					ComboList = new List<string> { "ForestAttack1", "ForestMagic2", "ForestAttack3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.07f }
					},
					CasterCompoundEffects =  new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.TurnSkin}
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo2, Turns = 3,
					ComboList = new List<string> { "ForestAttack1", "ForestAttack2", "ForestAttack3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboBuddism }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo3, Turns = 3,
					ComboList = new List<string> { "ForestAttack3", "ForestAttack2", "ForestAttack1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.2f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboLocked }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo4, Turns = 3,
					ComboList = new List<string> { "ForestMagic1", "ForestAttack2", "ForestMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.EnergyTransfer }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo5, Turns = 3,
					ComboList = new List<string> { "ForestMagic1", "ForestMagic2", "ForestMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f }
					},
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboCrit }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo6, Turns = 3,
					ComboList = new List<string> { "ForestMagic3", "ForestMagic2", "ForestMagic1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.2f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboArmor }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo7, Turns = 3,
					ComboList = new List<string> { "ForestMeditation", "ForestMagic1", "ForestAttack1" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboRest }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo8, Turns = 3,
					ComboList = new List<string> { "ForestBuff1", "ForestMagic3", "ForestAttack3" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboPervasion }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.ForestCombo9, Turns = 3,
					ComboList = new List<string> { "ForestBuff2", "ForestMagic2", "ForestAttack2" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ArmorForEffects }
					}
				},
				// Stone spells
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo1, Turns = 3,
					ComboList = new List<string> {"StoneAttack1", "StoneMagic2", "StoneAttack3"},
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.07f }
					},
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.CombatRuh }
					},
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo2, Turns = 3,
					ComboList = new List<string> { "StoneAttack1", "StoneAttack2", "StoneAttack3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboBleeding }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo3, Turns = 3,
					ComboList = new List<string> { "StoneAttack3", "StoneAttack2", "StoneAttack1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.15f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboStamina }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo4, Turns = 3,
					ComboList = new List<string> { "StoneMagic1", "StoneAttack2", "StoneMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.EnergyTransfer }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo5, Turns = 3,
					ComboList = new List<string> { "StoneMagic1", "StoneMagic2", "StoneMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.2f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 20, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboFortitude }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo6, Turns = 3,
					ComboList = new List<string> { "StoneMagic3", "StoneMagic2", "StoneMagic1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f }
					},
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboHardening }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo7, Turns = 3,
					ComboList = new List<string> { "StoneMeditation", "StoneMagic1", "StoneAttack1" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboRest }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo8, Turns = 3,
					ComboList = new List<string> { "StoneBuff1", "StoneMagic3", "StoneAttack3" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.Might}
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.StoneCombo9, Turns = 3,
					ComboList = new List<string> { "StoneBuff2", "StoneMagic2", "StoneAttack2" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ClearEffects }
					}
				},
				// COMBO of lightning spells
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo1, Turns = 3,
					ComboList = new List<string> {"LightningAttack1", "LightningMagic2", "LightningAttack3"},
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f},
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboAbilityCost }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo2, Turns = 3,
					ComboList = new List<string> { "LightningAttack1", "LightningAttack2", "LightningAttack3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f},
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboStrength }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo3, Turns = 3,
					ComboList = new List<string> { "LightningAttack3", "LightningAttack2", "LightningAttack1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f},
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.UnluckySlip }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo4, Turns = 3,
					ComboList = new List<string> { "LightningMagic1", "LightningAttack2", "LightningMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboIntellect }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo5, Turns = 3,
					ComboList = new List<string> { "LightningMagic1", "LightningMagic2", "LightningMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f},
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboBleeding }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo6, Turns = 3,
					ComboList = new List<string> { "LightningMagic3", "LightningMagic2", "LightningMagic1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboBuddism }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo7, Turns = 3,
					ComboList = new List<string> { "LightningMeditation", "LightningMagic1", "LightningAttack1" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboEnergyLeech }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo8, Turns = 3,
					ComboList = new List<string> { "LightningBuff1", "LightningMagic3", "LightningAttack3" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboIntuitionBuff }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.LightningCombo9, Turns = 3,
					ComboList = new List<string> { "LightningBuff2", "LightningMagic2", "LightningAttack2" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboLessBlood }
					}
				},
				// WATER SPELLS
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo1, Turns = 3,
					ComboList = new List<string> {"WaterAttack1", "WaterMagic2", "WaterAttack3"},
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage { DamageCoef = 0.07f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboBuddism }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo2, Turns = 3,
					ComboList = new List<string> { "WaterAttack1", "WaterAttack2", "WaterAttack3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.2f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboMirror}
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo3, Turns = 3,
					ComboList = new List<string> { "WaterAttack3", "WaterAttack2", "WaterAttack1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.2f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboSpellCost }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo4, Turns = 3,
					ComboList = new List<string> { "WaterMagic1", "WaterAttack2", "WaterMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.15f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboLocked }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo5, Turns = 3,
					ComboList = new List<string> { "WaterMagic1", "WaterMagic2", "WaterMagic3" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.05f }
					},
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboWeakLeech }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo6, Turns = 3,
					ComboList = new List<string> { "WaterMagic3", "WaterMagic2", "WaterMagic1" },
					TargetCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.TrueDamage {DamageCoef = 0.1f },
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboMeleeCost }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo7, Turns = 3,
					ComboList = new List<string> { "WaterMeditation", "WaterMagic1", "WaterAttack1" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboRest }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo8, Turns = 3,
					ComboList = new List<string> { "WaterBuff1", "WaterMagic3", "WaterAttack3" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ComboIntuitionBuff }
					}
				},
				new PersistentEffect.Combo
				{
					Type = PersistentEffect.EffectType.WaterCombo9, Turns = 3,
					ComboList = new List<string> { "WaterBuff2", "WaterMagic2", "WaterAttack2" },
					CasterCompoundEffects = new List<CompoundEffect>
					{
						new CompoundEffect.CompoundPersistentEffect { ApplyChance = 10, EffectLevel = 2, EffectType = PersistentEffect.EffectType.ArmorForEffects }
					}
				}
			};
			// Runs after the whole list is built, so the objects registered here are the same
			// instances returned to GetAllAbilities and attached to the opener abilities. Order
			// follows the list: all Fire combos first, then Air, Forest, Stone, Lightning and
			// Water.
			foreach (var locCombo in all)
			{
				// Each combo is passed as a three-slot array with the combo at index 1 and null at
				// indexes 0 and 2. This is the same three-slot shape that GetPersistentEffects
				// builds for each effect type. The call runs every time GetComboList runs, which
				// means on every GetAllAbilities call, and each time it passes newly built combo
				// objects under the same Type values.
				PersistentEffect.AddToEffectLists(locCombo.Type, new PersistentEffect[]{ null, locCombo, null });
			}

			// The same instances that were just registered, in list order; GetAllAbilities reads
			// ComboList[0] from each of them to pick the ability that receives the combo.
			return all;
		}

		/// <summary>
		/// Deterministic string hash used for ability IDs; the result depends only on the
		/// characters, so a key yields the same number in every process. It walks from the last
		/// character to the first, so the first character is added last and never multiplied.
		/// Example for "ab": i = 1 gives h = 0 + 'b' = 98; i = 0 gives 29 * 98 % 1000007 + 'a' =
		/// 2842 + 97 = 2939. An empty string returns 0, and null throws NullReferenceException at
		/// s.Length. Because the values are bounded, different strings can map to the same number.
		/// </summary>
		public static int MyHashCode(this string s)
		{
			// Running value that becomes the ID. Starting at 0 makes the first step yield just the
			// code of the last character, for "ab" the 98 of 'b'. It is also the value returned
			// when the loop never runs.
			int h = 0;    // The hash value
			// The modulus is applied before the character is added. The returned value is
			// therefore below 1000007 plus the largest char code (65535) and can exceed 1000007
			// itself.
			int r = 1000007; // The range for the hash values
			// On each step the value so far is multiplied by 29, so each earlier character's
			// contribution is scaled once per later step. With "ab", the 98 from 'b' becomes 2842
			// before 'a' is added.
			int m = 29;   // Multiplier applied to the character values
			// Counts down from the last index to 0. For an empty string the start index is -1, so
			// the condition i > -1 fails at once and h stays 0.
			for (int i = s.Length - 1; i > -1; i--)
			{
				// Evaluated as ((m * h) % r) + s[i], since * and % bind tighter than + and group
				// left to right. After each step h stays below 1000007 + 65535 = 1065542, so m * h
				// peaks near 30.9 million, well inside int range. The char is widened to its
				// UTF-16 code value. Example step: h = 98 and s[i] = 'a' give 2842 % 1000007 + 97
				// = 2939.
				h = (m * h % r + s[i]);  // taking h*m modulo r keeps the value from overflowing
			}
			// Never negative, because every step adds a non-negative char code to a non-negative
			// remainder. For example, "ab" returns 2939 and "A" returns 65.
			return h;
		}

		/// <summary>
		/// Extension that copies every key/value pair from sourceList into targetList with
		/// Dictionary.Add. A key already present in targetList throws ArgumentException, and the
		/// pairs copied before that remain in targetList. The Ability objects are shared, not
		/// cloned, so a later change to ID or to an effect list through either dictionary shows
		/// through the other. sourceList is left unchanged.
		/// </summary>
		private static void AddAbilityList(this Dictionary<string, Ability> targetList, Dictionary<string, Ability> sourceList)
		{
			// Copies in sourceList's enumeration order, which decides which pairs are already in
			// targetList if a duplicate key stops the copy partway. A null sourceList throws
			// NullReferenceException when the foreach starts. A null targetList throws
			// NullReferenceException on the first Add, or never if sourceList is empty.
			foreach(var locAb in sourceList)
				targetList.Add(locAb.Key,locAb.Value);
		}
	}
}
