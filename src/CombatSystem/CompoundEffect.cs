/*
 * Turns one use of an ability, described by an AbilityState, into a list of Effect objects. Each
 * nested subclass overrides GetEffects, and optionally GetText, for one kind of outcome: physical
 * or magic damage, energy costs, persistent statuses, leeching, potions and energy burn. The
 * damage classes roll base damage from the shared static random, scale it by effectiveness and
 * armor, and send the health loss through the target's energy shield when one is present. They set
 * Dodge, Crit and Shield on the state, and CompoundPersistentEffect and the burn effects read
 * these flags. So within one state, the damage effect has to run before them for those flags to
 * count. Apart from those flags, the Combo bits, DirectTakenDamage and pending entries removed
 * from state.Effects, nothing here changes a fighter; it only returns effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem;
using System.Threading;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

namespace CombatSystem
{
	[Serializable]
	public abstract class CompoundEffect
	{
		/// <summary>
		/// Physical hit. A dodge cancels all damage but still charges energy. A crit adds
		/// CritMultiplier - 1 to effectiveness and multiplies the energy cost by 1.5.
		/// </summary>
		public class MeleeDamage : CompoundEffect
		{
			public float DamageCoef;
			public float EnergyCoef;

			public override string GetText(Encounter.Fighter casterFighter)
			{
				// Tooltip text showing the fixed-roll damage and the energy cost, both rounded to
				// whole numbers.
				var txt = "Физическая атака" +
					"\nУрон - " + this.GetDamage(casterFighter).ToString("0") +
					"\nНужно энергии - " + this.GetEnergy(casterFighter).ToString("0");

				return txt;
			}

			/// <summary>
			/// Preview damage uses the midpoint roll 0.5 and ignores adrenaline, crits and armor.
			/// Example: DamageCoef 1.2, GetDamage(0.5) of 50 and Effectiveness 100 give 1.2*50*1.0
			/// = 60.
			/// </summary>
			public float GetDamage(Encounter.Fighter casterFighter)
			{
				return DamageCoef * casterFighter.Attributes.GetDamage(0.5f) * casterFighter.Attributes.Effectiveness * 0.01f;
			}

			public float GetEnergy(Encounter.Fighter casterFighter)
			{
				return EnergyCoef * casterFighter.Attributes.GetDamageEnergyCost(casterFighter);
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				var effects = new List<Effect>(12);
				// A real attack draws its roll from the shared random instead of the 0.5 used by
				// the preview.
				var damage = DamageCoef * state.Caster.Attributes.GetDamage((float)_random.NextDouble());
				float effectiveness = state.Caster.Attributes.Effectiveness * 0.01f;
				// Adrenaline grows as health falls. Example: Effectiveness 100 and HealthPart 0.4
				// with Adrenaline 50 give 1.0 + 0.6*50*0.01 = 1.3.
				effectiveness += (1 - state.Caster.HealthPart) * state.Caster.Attributes.Adrenaline * 0.01f;
				var cost = EnergyCoef * state.Caster.Attributes.GetDamageEnergyCost(state.Caster);
				// Lightning fighters may act without enough energy, and the shortfall is paid in
				// health. Example: cost 30 with 20 energy costs the caster 10 health, or 5 if
				// ComboLessBlood has BaseValue 0.5. BloodLust then raises effectiveness.
				if (state.Caster.CharacterType == Shared.CharacterTypes.Lightning && cost > state.Caster.Energy)
				{
					var effectValue = state.Caster.Energy - cost;
					PersistentEffect l_comboHealth = state.Caster.PersistentEffects.GetByType(PersistentEffect.EffectType.ComboLessBlood);
					if (l_comboHealth != null)
						effectValue *= l_comboHealth.BaseValue;
					effects.Add(new Effect.HealthChange() { Caster = state.Caster, Target = state.Caster, Value = effectValue, Reason = Effect.ReasonTypes.SpellCost });
					effectiveness += state.Caster.Attributes.BloodLust * 0.01f;
				}
				var dodgeChance = state.Target.Attributes.DodgeChance(state);
				// The dodge roll comes before the crit roll, so a dodged hit can never crit.
				// UnluckySlip doubles the cost of a dodged swing.
				if (state.Target.AbilityChecker.Check(typeof(Effect.Dodge).Name, dodgeChance))
				{
					state.Dodge = true;
					effects.Add(new Effect.Dodge { Caster = state.Caster, Target = state.Target });
					if (state.Caster.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.UnluckySlip).Count > 0)
						cost *= 2f;
					// On a dodge, no crit roll is made through Check. Instead, Update is passed
					// the crit key and the current crit chance.
					state.Caster.AbilityChecker.Update(typeof(Effect.Crit).Name, state.Caster.Attributes.CritChance(state));
				}

				else if (state.Caster.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.ComboCrit).Count > 0 || state.Caster.AbilityChecker.Check(typeof(Effect.Crit).Name, state.Caster.Attributes.CritChance(state)))
				{
					state.Crit = true;
					effectiveness += state.Caster.Attributes.CritMultiplier - 1f;
					cost *= 1.5f;
					effects.Add(new Effect.Crit { Caster = state.Caster, Target = state.Target });
				}
				// Energy is charged here, before the dodge early return, so a dodged attack still
				// pays its full, possibly doubled, cost.
				effects.Add(new Effect.EnergyChange { Caster = state.Caster, Target = state.Caster, Value = -cost, Reason = Effect.ReasonTypes.SpellCost });

				if (state.Dodge)
					return effects;

				// Armor is a percentage cut applied after every effectiveness bonus. Example: base
				// 50, effectiveness 1.3 and ArmorTotal 20 give 50*1.3*0.8 = 52.
				damage *= effectiveness * (1 - state.Target.Attributes.ArmorTotal * 0.01f);
				// DirectTakenDamage records the mitigated amount before any energy shield absorbs
				// part of it.
				state.Target.DirectTakenDamage += damage;
				var healthChange = new Effect.HealthChange { Caster = state.Caster, Target = state.Target, Value = -damage, Reason = Effect.ReasonTypes.AttackEffect };
				// If an energy shield exists, its GetEffects replaces the plain health loss with
				// whatever effects it derives from it.
				var energyShield = state.Target.PersistentEffects.GetByType(PersistentEffect.EffectType.EnergyShield);
				if (energyShield != null)
					effects.AddRange((energyShield as PersistentEffect.EnergyShield).GetEffects(healthChange));
				else
					effects.Add(healthChange);

				// Suction moves energy from target to caster, capped at the target's current
				// energy. Example: damage 52 and Suction 10 would drain 5.2, but only 3 if the
				// target has 3 energy left.
				if (state.Caster.Attributes.Suction != 0)
				{
					var energy = damage * state.Caster.Attributes.Suction * 0.01f;
					if (energy > state.Target.Energy)
						energy = state.Target.Energy;
					effects.Add(new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.Target,
						Value = -energy,
						Reason = Effect.ReasonTypes.Suction
					});
					effects.Add(new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.Caster,
						Value = energy,
						Reason = Effect.ReasonTypes.Suction
					});
				}
				// Vampire heals the caster by a percentage of the mitigated damage, even if an
				// energy shield took part of it.
				if (state.Caster.Attributes.Vampire != 0)
				{
					effects.Add(new Effect.HealthChange
					{
						Caster = state.Caster,
						Target = state.Caster,
						Value = damage * state.Caster.Attributes.Vampire * 0.01f,
						Reason = Effect.ReasonTypes.Vampire
					});
				}
				// Hardening gives the struck target armor worth a tenth of its Hardening value,
				// for example 5 gives 0.5.
				if (state.Target.Attributes.Hardening > 0)
				{
					effects.Add(new Effect.ArmorChange
					{
						Caster = state.Caster,
						Target = state.Target,
						Value = state.Target.Attributes.Hardening * 0.1f
					});
				}
				// Each ReturnDamage status on the target adds its own reflected effects, computed
				// from the mitigated damage.
				var pe_returnDamage = state.Target.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.ReturnDamage);
				if (pe_returnDamage.Count > 0)
				{
					foreach (PersistentEffect baseEffect in pe_returnDamage)
					{
						effects.AddRange((baseEffect as PersistentEffect.ReturnDamage).GetEffects(state, damage));
					}
				}
				return effects;
			}
		}
		/// <summary>
		/// Magic hit. It mirrors MeleeDamage but has no dodge: the target may shield instead, which
		/// halves the damage but never cancels it.
		/// </summary>
		public class SpellDamage : CompoundEffect
		{
			public float DamageCoef;
			public float EnergyCoef;

			public override string GetText(Encounter.Fighter casterFighter)
			{
				var txt = "Магическая атака" +
					"\nУрон - " + this.GetDamage(casterFighter).ToString("0") +
					"\nНужно энергии - " + this.GetEnergy(casterFighter).ToString("0");

				return txt;
			}

			/// <summary>
			/// Preview at the midpoint roll 0.5, scaled only by Effectiveness, like the melee
			/// version but using GetMagic.
			/// </summary>
			public float GetDamage(Encounter.Fighter casterFighter)
			{
				return DamageCoef * casterFighter.Attributes.GetMagic(0.5f) * casterFighter.Attributes.Effectiveness * 0.01f;
			}

			public float GetEnergy(Encounter.Fighter casterFighter)
			{
				return EnergyCoef * casterFighter.Attributes.GetMagicEnergyCost(casterFighter);
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				var effects = new List<Effect>(12);
				var damage = DamageCoef * state.Caster.Attributes.GetMagic((float)_random.NextDouble());
				float effectiveness = state.Caster.Attributes.Effectiveness * 0.01f;
				effectiveness += (1 - state.Caster.HealthPart) * state.Caster.Attributes.Adrenaline * 0.01f;
				var cost = EnergyCoef * state.Caster.Attributes.GetMagicEnergyCost(state.Caster);
				// Same Lightning rule as melee: missing energy is paid in health, scaled by
				// ComboLessBlood, and BloodLust raises effectiveness.
				if (state.Caster.CharacterType == Shared.CharacterTypes.Lightning && cost > state.Caster.Energy)
				{
					var effectValue = state.Caster.Energy - cost;
					PersistentEffect l_comboHealth = state.Caster.PersistentEffects.GetByType(PersistentEffect.EffectType.ComboLessBlood);
					if (l_comboHealth != null)
						effectValue *= l_comboHealth.BaseValue;
					effects.Add(new Effect.HealthChange() { Caster = state.Caster, Target = state.Caster, Value = effectValue, Reason = Effect.ReasonTypes.SpellCost });
					effectiveness += state.Caster.Attributes.BloodLust * 0.01f;
				}

				// A magic crit adds exactly 1 to effectiveness rather than CritMultiplier - 1, and
				// raises the cost by 1.5 times.
				if (state.Caster.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.ComboCrit).Count > 0 || state.Caster.AbilityChecker.Check(typeof(Effect.Crit).Name, state.Caster.Attributes.CritChance(state)))
				{
					state.Crit = true;
					effectiveness++;
					cost *= 1.5f;
					effects.Add(new Effect.Crit { Caster = state.Caster, Target = state.Target });
				}
				float shieldChance = state.Target.Attributes.MagicShieldChance(state);
				// The shield is rolled after the crit, so it halves the crit-boosted value.
				// Example: 1.0 becomes 2.0 on a crit, then 1.0 after the shield. UnluckySlip
				// doubles the cost of a shielded spell.
				if (state.Target.AbilityChecker.Check(typeof(Effect.Shield).Name, shieldChance))
				{
					state.Shield = true;
					effectiveness *= 0.5f;
					effects.Add(new Effect.Shield { Caster = state.Caster, Target = state.Target });
					if (state.Caster.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.UnluckySlip).Count > 0)
						cost *= 2f;
				}
				// There is no early return after this, so a magic attack always goes on to deal
				// damage.
				effects.Add(new Effect.EnergyChange { Caster = state.Caster, Target = state.Caster, Value = -cost, Reason = Effect.ReasonTypes.SpellCost });

				// From here on, the steps match MeleeDamage: armor cut, DirectTakenDamage, energy
				// shield, suction, vampire, hardening and return damage.
				damage *= effectiveness * (1 - state.Target.Attributes.ArmorTotal * 0.01f);
				state.Target.DirectTakenDamage += damage;
				var healthChange = new Effect.HealthChange { Caster = state.Caster, Target = state.Target, Value = -damage, Reason = Effect.ReasonTypes.AttackEffect };
				var energyShield = state.Target.PersistentEffects.GetByType(PersistentEffect.EffectType.EnergyShield);
				if (energyShield != null)
					effects.AddRange((energyShield as PersistentEffect.EnergyShield).GetEffects(healthChange));
				else
					effects.Add(healthChange);
				if (state.Caster.Attributes.Suction != 0)
				{
					var energy = damage * state.Caster.Attributes.Suction * 0.01f;
					if (energy > state.Target.Energy)
						energy = state.Target.Energy;
					effects.Add(new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.Target,
						Value = -energy,
						Reason = Effect.ReasonTypes.Suction
					});
					effects.Add(new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.Caster,
						Value = energy,
						Reason = Effect.ReasonTypes.Suction
					});
				}
				if (state.Caster.Attributes.Vampire != 0)
				{
					effects.Add(new Effect.HealthChange
					{
						Caster = state.Caster,
						Target = state.Caster,
						Value = damage * state.Caster.Attributes.Vampire * 0.01f,
						Reason = Effect.ReasonTypes.Vampire
					});
				}
				if (state.Target.Attributes.Hardening > 0)
				{
					effects.Add(new Effect.ArmorChange
					{
						Caster = state.Caster,
						Target = state.Target,
						Value = state.Target.Attributes.Hardening * 0.1f
					});
				}
				var pe_returnDamage = state.Target.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.ReturnDamage);
				if (pe_returnDamage.Count > 0)
				{
					foreach (PersistentEffect baseEffect in pe_returnDamage)
					{
						effects.AddRange((baseEffect as PersistentEffect.ReturnDamage).GetEffects(state, damage));
					}
				}
				return effects;
			}
		}
		/// <summary>
		/// Rolls to put a persistent status on the target and emits remove and add effects so that
		/// a status of higher level is never replaced by one of lower level.
		/// </summary>
		public class CompoundPersistentEffect : CompoundEffect
		{
			/// <summary>
			/// Shared by all instances and bumped with Interlocked.Increment, so each
			/// AddPersistentEffect gets a fresh Id even if several threads build effects at once.
			/// </summary>
			static int effectIdCounter = 0;
			/// <summary>
			/// Lowest chance used for rolls against another fighter, and the lowest percentage the
			/// text shows.
			/// </summary>
			const float MinChanceValue = 0.05f;
			
			[XmlIgnore]
			public PersistentEffect PersistentEffect;
			[DefaultValue(1)]
			public float ApplyChance = 1;
			[DefaultValue(1)]
			public int EffectLevel = 1;

			/// <summary>
			/// Falls back to the enum name when Type2Name has no display name for the type.
			/// </summary>
			public override string GetText(Encounter.Fighter targetFighter)
			{
				string name;
				if (!PersistentEffect.Type2Name.TryGetValue(PersistentEffect.Type, out name))
					name = PersistentEffect.Type.ToString();

				string l_chance = GetChanceText(ApplyChance);
				return string.Format("{0}% шанс наложить «{1}»", l_chance, name);
			}

			/// <summary>
			/// Clamps the displayed percentage to 5..100. Example: 0.02 shows 5, 1.3 shows 100 and
			/// 0.37 shows 37.
			/// </summary>
			public string GetChanceText(float applyChance) 
			{
				string l_chance;
				if (applyChance < MinChanceValue) 
				{
					l_chance = (MinChanceValue * 100).ToString("0");
				}
				else if (applyChance > 1)
				{
					l_chance = "100";
				}
				else
				{
					l_chance = (applyChance * 100).ToString("0");
				}
				return l_chance;
			}

			/// <summary>
			/// The setter builds PersistentEffect from whatever EffectLevel holds at that moment,
			/// so a later change to EffectLevel does not rebuild it.
			/// </summary>
			public PersistentEffect.EffectType EffectType
			{
				get { return PersistentEffect.Type; }
				set { PersistentEffect = PersistentEffect.GetEffectByType(value, EffectLevel); }
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				List<Effect> effects = new List<Effect>();
				// A dodged attack never applies a status.
				if (state.Dodge)
					return effects;
				
				// Intuition scales the base chance. Example: ApplyChance 0.5 and Intuition 100
				// give 0.5.
				float chance = this.ApplyChance * state.Caster.Attributes.Intuition * 0.01f;
				int effectLevel = this.EffectLevel;
				bool apply = false;

				// Against another fighter: a crit multiplies the chance by 1.5, and a shield,
				// unless the combo is completed, drops the level to 0 and multiplies the chance by
				// 0.8. Fortitude then scales it by (200 - Fortitude)%. Example: 0.75 with
				// Fortitude 50 gives 1.125. The result is floored at MinChanceValue.
				if (state.Caster != state.Target)
				{
					if (state.Crit)
						chance *= 1.5f;
					if (state.Shield && (state.Combo & AbilityState.ComboState.Compleated) != AbilityState.ComboState.Compleated)
					{
						effectLevel = 0;
						chance *= 0.8f;
					}
					chance *= (200 - state.Target.Attributes.Fortitude) * 0.01f;
					apply = state.Caster.AbilityChecker.Check(EffectType.ToString(), chance > MinChanceValue ? chance : MinChanceValue);
				}
				else
				{
					// Combo statuses on oneself are rolled once per AbilityState. The first one
					// sets Checked and rolls, and later ones reuse the Started bit. With
					// ComboLock, Checked is set but Started is not, so every later combo effect in
					// that state also fails. A shield replaces the chance with a flat 0.5.
					if (this.PersistentEffect.BasicPersistentEffect == PersistentEffect.BasicType.Combo)
					{
						if ((state.Combo & AbilityState.ComboState.Checked) == AbilityState.ComboState.Checked)
						{
							apply = (state.Combo & AbilityState.ComboState.Started) == AbilityState.ComboState.Started;
						}
						else
						{
							state.Combo |= AbilityState.ComboState.Checked;
							if (state.Caster.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.ComboLock).Count > 0)
								return effects;
							if (state.Shield)
								chance = 0.5f;
							if (state.Caster.AbilityChecker.Check(EffectType.ToString(), chance))
							{
								state.Combo |= AbilityState.ComboState.Started;
								apply = true;
							}
						}
					}
					else
					{
						// Other self-statuses use the Intuition-scaled chance with no floor or
						// modifiers.
						apply = state.Caster.AbilityChecker.Check(EffectType.ToString(), chance);
					}
				}

				if (apply)
				{
					// Walks backwards so that RemoveAt does not shift entries not yet visited. A
					// pending add of the same type on the same target is dropped if its level is
					// lower, and if its level is equal or higher, this effect adds nothing.
					for (int a = state.Effects.Count - 1; a >= 0; a--)
					{
						Effect effect = state.Effects[a];
						if (effect is Effect.AddPersistentEffect && effect.TargetUID == state.Target.CombatSpecificCharacterUID && (effect as Effect.AddPersistentEffect).Type == this.EffectType)
						{
							if ((effect as Effect.AddPersistentEffect).EffectLevel < effectLevel)
								state.Effects.RemoveAt(a);
							else
								return effects;
						}
					}
					// A status already on the target with a higher level blocks this one. An equal
					// or lower one is removed first and then re-added at the new level, so an
					// equal level acts as a refresh.
					PersistentEffect pe = state.Target.PersistentEffects.GetByType(this.EffectType);
					if (pe != null)
					{
						if (pe.Level > effectLevel)
							return effects;
						effects.Add(new Effect.RemovePersistentEffect { Caster = state.Caster, Target = state.Target, Id = pe.Id });
					}
					effects.Add(new Effect.AddPersistentEffect { Caster = state.Caster, Target = state.Target, Type = this.EffectType, EffectLevel = effectLevel, Id = Interlocked.Increment(ref effectIdCounter) });
					// Marks the combo as started even when the roll was skipped because Checked
					// was already set.
					if (this.PersistentEffect.BasicPersistentEffect == PersistentEffect.BasicType.Combo)
						state.Combo |= AbilityState.ComboState.Started;
				}
				return effects;
			}
		}
		/// <summary>
		/// Flat ability cost: a base plus a share of MaxEnergy, scaled by the SpellEnergyCost
		/// percentage.
		/// </summary>
		public class SpellManaCost : CompoundEffect
		{
			public float BaseAmount;
			public float AmountFactor;

			public override string GetText(Encounter.Fighter casterFighter)
			{
				return string.Format("Стоимость {0} Энергии", this.GetEnergy(casterFighter).ToString("0"));
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				return new List<Effect>
				{
					new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.Caster,
						Value = -this.GetEnergy(state.Caster),
						Reason = Effect.ReasonTypes.SpellCost
					}
				};
			}

			/// <summary>
			/// Example: BaseAmount 10, AmountFactor 0.1, MaxEnergy 200 and SpellEnergyCost 100 give
			/// (10 + 20)*1.0 = 30.
			/// </summary>
			public float GetEnergy(Encounter.Fighter casterFighter)
			{
				return (BaseAmount + AmountFactor * casterFighter.Attributes.MaxEnergy) * casterFighter.Attributes.SpellEnergyCost * 0.01f;
			}
		}
		/// <summary>
		/// Same cost formula as SpellManaCost, but an energy shortfall is also paid in health.
		/// </summary>
		public class LightningSpellManaCost : CompoundEffect
		{
			public float BaseAmount;
			public float AmountFactor;

			public override string GetText(Encounter.Fighter casterFighter)
			{
				return string.Format("Стоимость {0} Энергии", this.GetEnergy(casterFighter).ToString("0"));
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				var cost = GetEnergy(state.Caster);
				var effects = new List<Effect>
				{
					new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.Caster,
						Value = -cost,
						Reason = Effect.ReasonTypes.SpellCost
					}
				};
				// The full energy cost is still emitted. The shortfall, for example cost 30 with
				// 20 energy, adds a health loss of 10 to the caster.
				if (cost > state.Caster.Energy)
				{
					effects.Add(new Effect.HealthChange
					{
						Caster = state.Caster,
						Target = state.Caster,
						Value = state.Caster.Energy - cost,
						Reason = Effect.ReasonTypes.SpellCost
					});
				}
				return effects;
			}

			public float GetEnergy(Encounter.Fighter casterFighter)
			{
				return (BaseAmount + AmountFactor * casterFighter.Attributes.MaxEnergy) * casterFighter.Attributes.SpellEnergyCost * 0.01f;
			}
		}
		/// <summary>
		/// Energy change on state.Target. A positive amount restores energy, and a negative one
		/// drains it.
		/// </summary>
		public class Meditation : CompoundEffect
		{
			[DefaultValue(0f)]
			public float BaseAmount = 0f;
			[DefaultValue(0f)]
			public float AmountFactor = 0f;

			public override string GetText(Encounter.Fighter casterFighter)
			{

				var amount = this.GetEnergy(casterFighter);
				// A zero amount takes the second, draining wording.
				var txt = amount > 0 ? "Восполняет" : "Выбивает";
				return string.Format("{0} {1} ед. энергии", txt, Mathf.Abs(amount).ToString("0"));
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				return new List<Effect>	{
					new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.Target,
						Value = this.GetEnergy(state.Caster),
						Reason = Effect.ReasonTypes.Meditation
					}};
			}

			/// <summary>
			/// Buddist is a percentage bonus. Example: base 10 plus 0.05*200 gives 20, and Buddist
			/// 20 makes it 24.
			/// </summary>
			public float GetEnergy(Encounter.Fighter casterFighter)
			{
				var buddistValue = BaseAmount + AmountFactor * casterFighter.Attributes.MaxEnergy;
				return buddistValue * (1 + casterFighter.Attributes.Buddist * 0.01f);
			}
		}
		/// <summary>
		/// Takes a share of the target's MaxHealth and gives the same amount to InverseTarget.
		/// </summary>
		public class HealthLeach : CompoundEffect
		{
			public float AmountFactor = 0.05f;

			public override string GetText(Encounter.Fighter casterFighter)
			{
				return string.Format("Кража жизни, {0}% от максимума здоровья цели.", (AmountFactor * 100).ToString("0"));
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				// The heal is computed from the full amount before any energy shield, so it does
				// not shrink when the shield absorbs the loss.
				var amount = GetLeachAmount(state.Target);
				var effects = new List<Effect>
				{
					new Effect.HealthChange
					{
						Target = state.InverseTarget,
						Caster = state.Caster,
						Value = amount,
						Reason = Effect.ReasonTypes.Combo
					}
				};
				var effect = new Effect.HealthChange
				{
					Target = state.Target,
					Caster = state.Caster,
					Value = -amount,
					Reason = Effect.ReasonTypes.Combo
				};
				var energyShield = state.Target.PersistentEffects.GetByType(PersistentEffect.EffectType.EnergyShield);
				if (energyShield != null)
					effects.AddRange((energyShield as PersistentEffect.EnergyShield).GetEffects(effect));
				else
					effects.Add(effect);
				return effects;
			}

			private float GetLeachAmount(Encounter.Fighter target)
			{
				return AmountFactor * target.Attributes.MaxHealth;
			}
		}
		/// <summary>
		/// Extra health loss based on the caster's average physical and magic damage. No armor or
		/// energy shield is applied here. Example: 40 and 60 averaged give 50, which with
		/// DamageCoef 0.4 gives 20.
		/// </summary>
		public class TrueDamage : CompoundEffect
		{
			public float DamageCoef;

			public override string GetText(Encounter.Fighter casterFighter)
			{
				return string.Format("Увеличивает на {0} урон последнего удара", this.GetDamage(casterFighter).ToString("0"));
			}

			private float GetDamage(Encounter.Fighter fighterCaster)
			{
				return (fighterCaster.Attributes.DamageAverage + fighterCaster.Attributes.MagicAverage) * 0.5f * DamageCoef;
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				List<Effect> effects = new List<Effect>();
				var damage = GetDamage(state.Caster);
				effects.Add(new Effect.HealthChange
				{
					Caster = state.Caster,
					Target = state.Target,
					Value = -damage,
					Reason=Effect.ReasonTypes.Combo
				});
				return effects;
			}
		}
		public class EffectDamage : CompoundEffect
		{
			public float AmountPerEffect;
			public override string GetText(Encounter.Fighter casterFighter)
			{
				// The percentage is joined as a raw float, so it is not rounded like the other
				// texts.
				return "Выбивает " + AmountPerEffect * 100 + "% жизней за каждый статус противника.";
			}

			public override List<Effect> GetEffects(AbilityState state)
			{
				// Only visible statuses count. AmountPerEffect is multiplied directly by
				// MaxHealth, so 0.05 means 5% per status.
				var effectsCount = state.Target.PersistentEffects.Count(pe => !pe.Hidden);
				// Example: 3 visible statuses, AmountPerEffect 0.05 and MaxHealth 400 give a loss
				// of 60, which is routed through the energy shield if present.
				var effects = new List<Effect>();
				var effect = new Effect.HealthChange
				{
					Caster = state.Caster,
					Target = state.Target,
					Value = -AmountPerEffect * effectsCount * state.Target.Attributes.MaxHealth,
					Reason = Effect.ReasonTypes.Combo
				};
				var energyShield = state.Target.PersistentEffects.GetByType(PersistentEffect.EffectType.EnergyShield);
				if (energyShield != null)
					effects.AddRange((energyShield as PersistentEffect.EnergyShield).GetEffects(effect));
				else
					effects.Add(effect);
				return effects;
			}
		}
		/// <summary>
		/// Heals the target by a base plus a share of its MaxHealth, scaled by the caster's Alchemy
		/// percentage. Example: 20 + 0.1*300 at Alchemy 100 gives 50.
		/// </summary>
		public class PotionHealthRestoration : CompoundEffect
		{
			public float BaseAmount;
			public float AmountFactor;

			public override List<Effect> GetEffects(AbilityState state)
			{
				List<Effect> effects;
				effects = new List<Effect>();
				effects.Add(new Effect.HealthChange
				{
					Caster = state.Caster,
					Target = state.Target,
					Value = (BaseAmount + AmountFactor * state.Target.Attributes.MaxHealth) * (state.Caster.Attributes.Alchemy * 0.01f),
					Reason = Effect.ReasonTypes.Potion
				});
				// With DrinkTogether, InverseTarget gets its own heal, computed from its own
				// MaxHealth.
				if (state.Caster.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.DrinkTogether).Count > 0)
				{
					effects.Add(new Effect.HealthChange
					{
						Caster = state.Caster,
						Target = state.InverseTarget,
						Value = (BaseAmount + AmountFactor * state.InverseTarget.Attributes.MaxHealth) * (state.Caster.Attributes.Alchemy * 0.01f),
						Reason = Effect.ReasonTypes.Combo
					});
				}
				return effects;
			}
		}
		/// <summary>
		/// Energy counterpart of PotionHealthRestoration, using MaxEnergy and the same Alchemy and
		/// DrinkTogether rules.
		/// </summary>
		public class PotionManaRestoration : CompoundEffect
		{
			public float BaseAmount;
			public float AmountFactor;

			public override List<Effect> GetEffects(AbilityState state)
			{
				List<Effect> effects;
				effects = new List<Effect>();
				effects.Add(new Effect.EnergyChange
				{
					Caster = state.Caster,
					Target = state.Target,
					Value = (BaseAmount + AmountFactor * state.Target.Attributes.MaxEnergy) * (state.Caster.Attributes.Alchemy * 0.01f),
					Reason = Effect.ReasonTypes.Potion
				});
				if (state.Caster.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.DrinkTogether).Count > 0)
				{
					effects.Add(new Effect.EnergyChange
					{
						Caster = state.Caster,
						Target = state.InverseTarget,
						Value = (BaseAmount + AmountFactor * state.InverseTarget.Attributes.MaxEnergy) * (state.Caster.Attributes.Alchemy * 0.01f),
						Reason = Effect.ReasonTypes.Combo
					});
				}
				return effects;

			}
		}

		/// <summary>
		/// Burns target energy in proportion to the caster's base physical damage. It is skipped on
		/// a dodge, and its chance is rolled under this class's type name.
		/// </summary>
		public class MeleeBurnEnergy : CompoundEffect
		{
			public float AmountFactor = 1f;
			public float ApplyChance = 1f;

			public override List<Effect> GetEffects(AbilityState state)
			{
				if (!state.Dodge && state.Caster.AbilityChecker.Check(GetType().Name, ApplyChance))
				{
					return new List<Effect> {
						new Effect.EnergyChange
						{
							Caster = state.Caster,
							Target = state.Target,
							Value = -AmountFactor * state.Caster.Attributes.GetDamageBase(),
							Reason = Effect.ReasonTypes.AttackEffect
						}
					};					
				}
				return new List<Effect>();
			}
		}

		/// <summary>
		/// Magic energy burn. A shield halves it instead of cancelling it. Example: GetMagicBase 50
		/// and AmountFactor 0.8 burn 40, or 20 when shielded.
		/// </summary>
		public class SpellBurnEnergy : CompoundEffect
		{
			public float AmountFactor = 0.8f;
			public float ApplyChance = 1f;

			public override List<Effect> GetEffects(AbilityState state)
			{
				if (state.Caster.AbilityChecker.Check(GetType().Name, ApplyChance))
				{
					return new List<Effect> {
						new Effect.EnergyChange
						{
							Caster = state.Caster,
							Target = state.Target,
							Value = state.Shield ? -0.5f * AmountFactor * state.Caster.Attributes.GetMagicBase() : -AmountFactor * state.Caster.Attributes.GetMagicBase(),
							Reason = Effect.ReasonTypes.AttackEffect
						}
					};					
				}
				return new List<Effect>();
			}
		}

		/// <summary>
		/// Moves a share of the target's MaxEnergy to InverseTarget. Unlike suction, the amount is
		/// not capped at the target's current energy.
		/// </summary>
		public class EnergyLeach : CompoundEffect
		{
			public float AmountFactor = 0.05f;

			public override List<Effect> GetEffects(AbilityState state)
			{
				var effects = new List<Effect>();
				var amount = this.AmountFactor * state.Target.Attributes.MaxEnergy;
				effects.Add(new Effect.EnergyChange
					{
						Target = state.Target,
						Caster = state.Caster,
						Value = -amount,
						Reason = Effect.ReasonTypes.Combo
					});
				effects.Add(new Effect.EnergyChange
					{
						Target = state.InverseTarget,
						Caster = state.Caster,
						Value = amount,
						Reason = Effect.ReasonTypes.Combo
					});
				
				return effects;
			}
		}
		/// <summary>
		/// Takes Amount potions of PotionType from the caster's own stock.
		/// </summary>
		public class PotionUsage : CompoundEffect
		{
			public Inventory.Potions.PotionType PotionType;
			public int Amount = 1;

			public override List<Effect> GetEffects(AbilityState state)
			{
				var potion = new Effect.PotionsChange
				{
					Caster = state.Caster,
					Target = state.Caster,
					Value = -Amount,
					PotionType = PotionType
				};
				return new List<Effect> { potion };
			}
		}

		/// <summary>
		/// One generator shared by every CompoundEffect instance, seeded from the current UTC ticks
		/// truncated to int.
		/// </summary>
		private static System.Random _random = new System.Random((int)DateTime.UtcNow.Ticks);

		/// <summary>
		/// Subclasses that don't override this, such as the potion and burn effects, show no text.
		/// </summary>
		public virtual string GetText(Encounter.Fighter casterFighter)
		{
			return string.Empty;
		}

		/// <summary>
		/// Builds the effects for one application. Implementations may read and set flags on state,
		/// and the caller decides what to do with the returned list.
		/// </summary>
		public abstract List<Effect> GetEffects(AbilityState state);
	}
}
