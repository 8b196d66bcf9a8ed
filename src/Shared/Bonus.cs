/*
 * Models stat bonuses made of a flat part, abs, and a fractional part, mul, and applies them to a
 * Fighter scaled by bonusPart. Each nested subclass chooses which attribute it changes. Most add
 * abs plus mul times that attribute's current value, while the four primary stats base mul on a
 * separate base value and add a rounded result to a bonus field. Text goes through GetBonusText,
 * which fills a subclass's label template with the value from GetBonusValueText. BonusType2Weight
 * gives weights to a subset of the types.
 */
using System; 
using System.Collections.Generic; 
using static CombatSystem.Encounter; 
 
namespace Shared 
{ 
	public abstract class Bonus 
	{ 
		/// <summary>
		/// Twelve types have weights here. Others, such as Armor or Rage, have no entry, so
		/// indexing this map with their type throws KeyNotFoundException.
		/// </summary>
		public static Dictionary<Type, float> BonusType2Weight = new Dictionary<Type, float> 
		{ 
			{typeof(Strength), 1}, 
			{typeof(Stamina), 1}, 
			{typeof(Intellect), 1}, 
			{typeof(Agility), 1}, 
			{typeof(Crit), 1.3f}, 
			{typeof(Dodge), 1.3f}, 
			{typeof(Shield), 2.5f}, 
			{typeof(Effectiveness), 1}, 
			{typeof(MaxHealth), 0.7f}, 
			{typeof(MaxEnergy), 2.5f}, 
			{typeof(Intuition), 7.5f}, 
			{typeof(EnergyCost), 2}, 
		}; 
 
		/// <summary>
		/// abs is a flat amount, and mul is a fraction of the target attribute: 0.1 means 10
		/// percent, which is how GetBonusValueText shows it.
		/// </summary>
		public float abs; 
		public float mul; 
 
		/// <summary>
		/// bonusPart multiplies the whole bonus, so 0.5 applies half of both the flat and the
		/// fractional part.
		/// </summary>
		public abstract void ApplyBonus(Fighter fighter, float bonusPart); 
		public override string ToString() { return GetBonusText(1); } 
		/// <summary>
		/// This fallback label is the class name plus a placeholder; subclasses without a Russian
		/// template, such as Armor, display it.
		/// </summary>
		public virtual string GetDescriptionTemplate() { return GetType().Name + " {0}"; } 
		/// <summary>
		/// Returns an empty string only when both parts are zero. A bonus that scales down to
		/// nothing still prints: Strength with abs 0.4 gives "Сила 0", because the flat part
		/// truncates to 0 and GetBonusValueText returns "0".
		/// </summary>
		public string GetBonusText(float bonusPart, bool showPositivePlus = true, int digits = 0) 
		{ 
			if (abs == 0 && mul == 0) 
				return string.Empty; 
			return string.Format(GetDescriptionTemplate(), GetBonusValueText(bonusPart, showPositivePlus, digits)); 
		} 
		/// <summary>
		/// The flat part is truncated toward zero, and the percent part is rounded to the given
		/// number of digits. Example: abs 10, mul 0.1 and bonusPart 1 give "+10 +10%", or "10 10%"
		/// when showPositivePlus is false. Negative values keep their own minus sign.
		/// </summary>
		public string GetBonusValueText(float bonusPart, bool showPositivePlus = true, int digits = 0) 
		{ 
			var absValue = (int) (abs * bonusPart); 
			var mulValue = Math.Round(mul * 100 * bonusPart, digits); 
			if (absValue == 0 && mulValue == 0) 
				return "0"; 
			else 
			{ 
				var result = string.Empty; 
				if (absValue != 0) 
					result += (showPositivePlus && absValue > 0 ? "+" : string.Empty) + absValue; 
				if (mulValue != 0) 
				{ 
					if (absValue != 0) 
						result += " "; 
					result += (showPositivePlus && mulValue > 0 ? "+" : string.Empty) + mulValue + "%"; 
				} 
				return result; 
			} 
		} 
		/// <summary>
		/// MemberwiseClone copies abs and mul and keeps the runtime subclass, so the copy applies
		/// the same kind of bonus.
		/// </summary>
		public Bonus ShallowCopy() 
		{ 
			return (Bonus)MemberwiseClone(); 
		} 
 
		#region Bonuses Types 
		/// <summary>
		/// For Intellect, Stamina, Agility and Strength, mul reads the Base field and the result
		/// goes to the Bonus field, which it never reads. Example: abs 5, StrengthBase 40, mul 0.1
		/// and bonusPart 1 add 9 points.
		/// </summary>
		public class Intellect : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Интеллект {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{ 
				var bonus = (abs + fighter.Attributes.IntellectBase * mul) * bonusPart; 
				// Math.Round rounds midpoints to even by default, so a computed 2.5 adds 2.
				fighter.Attributes.IntellectBonus += (int)Math.Round(bonus);
			} 
		} 
		public class Stamina : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Выносливость {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{ 
				var bonus = (abs + fighter.Attributes.StaminaBase * mul) * bonusPart; 
				fighter.Attributes.StaminaBonus += (int)Math.Round(bonus); 
			} 
		} 
		public class Agility : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Ловкость {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{ 
				var bonus = (abs + fighter.Attributes.AgilityBase * mul) * bonusPart; 
				fighter.Attributes.AgilityBonus += (int)Math.Round(bonus); 
			} 
		} 
		public class Strength : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Сила {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{ 
				var bonus = (abs + fighter.Attributes.StrengthBase * mul) * bonusPart; 
				fighter.Attributes.StrengthBonus += (int)Math.Round(bonus); 
			} 
		} 
		/// <summary>
		/// The result is not rounded; mul scales MaxHealth, but the sum goes into MaxHealthBonus.
		/// </summary>
		public class MaxHealth : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Здоровье {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.MaxHealthBonus += (abs + fighter.Attributes.MaxHealth * mul) * bonusPart; } 
		} 
		public class MaxEnergy : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Энергия {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.MaxEnergyBonus += (abs + fighter.Attributes.MaxEnergy * mul) * bonusPart; } 
		} 
		/// <summary>
		/// Crit and most types below read and write the same attribute, so mul scales a value that
		/// earlier bonuses may have raised and the order of application matters. Crit 10 with two
		/// bonuses of mul 0.1 ends at 12.1, not 12.
		/// </summary>
		public class Crit : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Крит. удар {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Crit += (abs + fighter.Attributes.Crit * mul) * bonusPart; } 
		} 
		public class Dodge : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Уворот {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Dodge += (abs + fighter.Attributes.Dodge * mul) * bonusPart; } 
		} 
		public class Shield : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Маг. защита {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Shield += (abs + fighter.Attributes.Shield * mul) * bonusPart; } 
		} 
		public class Armor : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Armor += (abs + fighter.Attributes.Armor * mul) * bonusPart; } 
		} 
 
		//Защита - уменьшает получаемый урон 
		public class Hardening : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Hardening += (abs + fighter.Attributes.Hardening * mul) * bonusPart; } 
		} 
		//Стойкость I - Процент сопротивления эффекту \ Коэффициент сопротивления эффекту 
		public class Fortitude : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Fortitude += (abs + fighter.Attributes.Fortitude * mul) * bonusPart; } 
		} 
		//Интуиция - определяет молниеносные действия (инициатива)
		public class Intuition : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Интуиция {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Intuition += (abs + fighter.Attributes.Intuition * mul) * bonusPart; } 
		} 
		public class Pervasion : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Pervasion += (abs + fighter.Attributes.Pervasion * mul) * bonusPart; } 
		} 
		public class Poisoner : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Poisoner += (abs + fighter.Attributes.Poisoner * mul) * bonusPart; } 
		} 
 
		//Урон - увеличивает урон, наносимый противнику 
		public class Effectiveness : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Урон {0}"; } 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Effectiveness += (abs + fighter.Attributes.Effectiveness * mul) * bonusPart; } 
		} 
		// Адреналин - даёт шанс не потратить энергию или вызвать ярость  
		public class Adrenaline : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Adrenaline += (abs + fighter.Attributes.Adrenaline * mul) * bonusPart; } 
		} 
		//Ярость - дополнительное действие в раунде  
		public class Rage : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Rage += (abs + fighter.Attributes.Rage * mul) * bonusPart; } 
		} 
		//Концентрация I - шанс получить двойное действие в раунде для заклинаний СФЕРА, цена действия выше, чем для обычных заклинаний  
		public class Concentration : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Concentration += (abs + fighter.Attributes.Concentration * mul) * bonusPart; } 
		} 
		//Берсерк - Увеличивает урон, но уменьшает защиту  
		public class Berserk : Bonus 
		{ 
			/// <summary>
			/// abs and mul drive both changes; the Armor loss is half of abs plus Armor times mul.
			/// Example: abs 10, mul 0, bonusPart 1 give Effectiveness +10 and Armor -5.
			/// </summary>
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{  
				fighter.Attributes.Effectiveness += (abs + fighter.Attributes.Effectiveness * mul) * bonusPart;  
				fighter.Attributes.Armor -= (abs + fighter.Attributes.Armor * mul) * 0.5f * bonusPart;  
			} 
		} 
		//Страж   - Увеличивает защиту, но уменьшает урон, наносимый игроком 
		public class Guardian : Bonus 
		{ 
			/// <summary>
			/// This mirrors Berserk with a 0.75 factor on the loss: abs 8, mul 0, bonusPart 1 give
			/// Armor +8 and Effectiveness -6.
			/// </summary>
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{  
				fighter.Attributes.Armor += (abs + fighter.Attributes.Armor * mul) * bonusPart;  
				fighter.Attributes.Effectiveness -= (abs + fighter.Attributes.Effectiveness * mul) * 0.75f * bonusPart;  
			}		 
		} 
		public class Buddist : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Buddist += (abs + fighter.Attributes.Buddist * mul) * bonusPart; } 
		} 
		//Рефлексы - Процент уменьшения стоимости действия  
		public class EnergyCost : Bonus 
		{ 
			public override string GetDescriptionTemplate() { return "Энергозатраты {0}"; } 
			/// <summary>
			/// Both costs receive the same abs, while mul scales each cost by its own current
			/// value.
			/// </summary>
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{  
				fighter.Attributes.MeleeEnergyCost += (abs + fighter.Attributes.MeleeEnergyCost * mul) * bonusPart;  
				fighter.Attributes.SpellEnergyCost += (abs + fighter.Attributes.SpellEnergyCost * mul) * bonusPart;  
			} 
		} 
		//Атака – способность наносить удары 
		public class Attack : Bonus 
		{ 
			/// <summary>
			/// mul reads Attack, but the result is added to AttackBonus; Defense below follows the
			/// same pattern.
			/// </summary>
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.AttackBonus += (abs + fighter.Attributes.Attack * mul) * bonusPart; } 
		} 
		//Защита – способность отражать удары 
		public class Defense : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.DefenseBonus += (abs + fighter.Attributes.Defense * mul) * bonusPart; } 
		} 
		//Регенерация – скорость восстановления здоровья (в % от максимального здоровья за раунд)  
		public class Regeneration : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Regeneration += (abs + fighter.Attributes.Regeneration * mul) * bonusPart; } 
		} 
		//Талант - шанс получить дополнительный предмет из рун,сфер или зелий
		public class Grown : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Grown += (abs + fighter.Attributes.Grown * mul) * bonusPart; } 
		} 
		//Отдых – скорость восстановления энергии (в % от максимальной энергии за раунд)  
		public class Rest : Bonus 
		{	 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Rest += (abs + fighter.Attributes.Rest * mul) * bonusPart; } 
		} 
		//Алхимия - Вероятность того, что не погибнет бутылка 
		public class Alchemy : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Alchemy += (abs + fighter.Attributes.Alchemy * mul) * bonusPart; } 
		} 
		//Зелье- зелья жизни
		public class Potion : Bonus 
		{ 
			/// <summary>
			/// The count is truncated toward zero and added to the first potion slot and to
			/// PotionBonus alike, so fighter.Potions needs at least one element. Example: abs 2,
			/// Potions[0] 3, mul 0.5 give 3.5, which becomes 3 potions.
			/// </summary>
			public override void ApplyBonus(Fighter fighter, float bonusPart) 
			{  
				var count = (int)((abs + fighter.Potions[0] * mul) * bonusPart);  
				fighter.Potions[0] += count;  
				fighter.PotionBonus += count;  
			} 
		} 
		/// <summary>
		/// Suction and the types after it use the same-field pattern described at Crit.
		/// </summary>
		public class Suction : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Suction += (abs + fighter.Attributes.Suction * mul) * bonusPart; } 
		} 
		//Вампиризм - Позволяет получать здоровье за атаки противнику
		public class Vampire : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.Vampire += (abs + fighter.Attributes.Vampire * mul) * bonusPart; } 
		} 
		//Жажда крови - Сокращает время подготвки к заклинанию 
		public class BloodLust : Bonus 
		{ 
			public override void ApplyBonus(Fighter fighter, float bonusPart) { fighter.Attributes.BloodLust += (abs + fighter.Attributes.BloodLust * mul) * bonusPart; } 
		} 
		#endregion		 
	} 
} 
