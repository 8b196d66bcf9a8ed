// The game-server stand-in: its arena rules. It stands in for the server's matchmaking (an opponent
// it plays itself, made by the game's Character code), for the resolution of a cast with the game's
// Ability, CompoundEffect and PersistentEffect rules, for the end of a turn and for the fight's reward.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CombatSystem;
using Shared;
using Inventory;

namespace GameServer
{
    public static class CombatRules
    {
        // How long the search runs before the opponent is found.
        public static TimeSpan SearchTime = TimeSpan.FromSeconds(3);
        // A move may come this late: the client sends its time-out move up to 1 s after the turn.
        public static readonly TimeSpan MoveGrace = TimeSpan.FromSeconds(2);
        // Health and energy potions each fighter takes into a fight: total, health, energy.
        public static readonly int[] FightPotions = { 2, 1, 1 };
        // The arenas, taken in turn.
        public static readonly SceneTypes[] Arenas = { SceneTypes.Forest, SceneTypes.Lava, SceneTypes.Ice };

        public static readonly Dictionary<Effect.Reward.RewardType, Effect.Reward> Rewards = new Dictionary<Effect.Reward.RewardType, Effect.Reward>
        {
            { Effect.Reward.RewardType.Victory, new Effect.Reward { Type = Effect.Reward.RewardType.Victory, Gold = 100, Experience = 100, RatingDelta = 25, Chest = Chests.ChestTypes.Wooden } },
            { Effect.Reward.RewardType.Defeat, new Effect.Reward { Type = Effect.Reward.RewardType.Defeat, Gold = 20, Experience = 30, RatingDelta = -15 } },
            { Effect.Reward.RewardType.Draw, new Effect.Reward { Type = Effect.Reward.RewardType.Draw, Gold = 50, Experience = 50 } }
        };

        static readonly Random _random = new Random();

        // A fighter of that type and level, as the server makes a character's fighter.
        public static Encounter.Fighter CreateFighter(CharacterTypes type, int level, string name)
        {
            var attributes = Character.CreateFighterAttributes(type);
            attributes.SetFighterAttributes(attributes.GetAttributesByLevel(level, name));
            return new Encounter.Fighter
            {
                CharacterType = type,
                CharacterExperience = Character.Info.LevelToExperience(level),
                Attributes = attributes,
                Health = attributes.MaxHealth,
                Energy = attributes.MaxEnergy,
                Abilities = Ability.AbilityNameToAbility
                    .Where(a => a.Value.Type == AbilityType.CharacterAbility && a.Key.StartsWith(type.ToString()))
                    .Select(a => a.Key).ToList()
            };
        }

        // An opponent of a random type that has fighter attributes and abilities, at the player's level.
        public static Encounter.Fighter CreateOpponent(int level)
        {
            var types = Enum.GetValues(typeof(CharacterTypes)).Cast<CharacterTypes>()
                .Where(t => typeof(Character).GetNestedType(t + "FighterAttributes") != null
                    && Ability.AbilityNameToAbility.Keys.Any(a => a.StartsWith(t + "Attack"))).ToList();
            var type = types[_random.Next(types.Count)];
            var opponent = CreateFighter(type, level, type.ToString());
            opponent.CharacterName = type.ToString();
            opponent.AIControlled = true;
            return opponent;
        }

        // A copy made through the fighter's own XML form, as it travels in Combat{Start}.
        public static Encounter.Fighter Copy(Encounter.Fighter fighter)
        {
            var serializer = new XmlSerializer(typeof(Encounter.Fighter));
            var xml = new StringWriter();
            serializer.Serialize(xml, fighter);
            return (Encounter.Fighter)serializer.Deserialize(new StringReader(xml.ToString()));
        }

        // The opponent's choice: the first of its abilities whose requirements pass.
        public static string ChooseAbility(Encounter.Fighter fighter)
        {
            return fighter.Abilities.FirstOrDefault(a => Ability.AbilityNameToAbility[a].CheckRequirements(fighter));
        }

        // The effects of one cast: a potion acts on its caster, an ability's target effects on the
        // enemy; the caster's running combos take the step, a finished one strikes; then the
        // caster's own effects, which start the combos this ability opens.
        public static List<Effect> Cast(Encounter.Fighter caster, Encounter.Fighter enemy, string abilityName)
        {
            var ability = Ability.AbilityNameToAbility[abilityName];
            var state = new AbilityState { Caster = caster };
            Resolve(state, ability.TargetCompoundEffects, ability.Type == AbilityType.Potion ? caster : enemy, ability.Type == AbilityType.Potion ? enemy : caster);

            foreach (PersistentEffect.Combo combo in caster.PersistentEffects.Where(pe => pe is PersistentEffect.Combo).ToList())
            {
                if (combo.IsCompleted || combo.ComboList[combo.State] != abilityName)
                    continue;
                state.Effects.Add(new Effect.UpdateComboState { Caster = caster, Target = caster, Id = combo.Id, State = combo.State + 1 });
                if (combo.State + 1 < combo.ComboList.Count)
                    continue;
                state.Combo |= AbilityState.ComboState.Compleated;
                Resolve(state, combo.TargetCompoundEffects, enemy, caster);
                Resolve(state, combo.CasterCompoundEffects, caster, enemy);
            }

            int before = state.Effects.Count;
            Resolve(state, ability.CasterCompoundEffects, caster, enemy);
            // A combo starts with its opening ability already cast.
            foreach (var add in state.Effects.Skip(before).OfType<Effect.AddPersistentEffect>().ToList())
                if (add.TargetUID == caster.CombatSpecificCharacterUID && PersistentEffect.GetEffectByType(add.Type, add.EffectLevel) is PersistentEffect.Combo)
                    state.Effects.Add(new Effect.UpdateComboState { Caster = caster, Target = caster, Id = add.Id, State = 1 });
            return state.Effects;
        }

        static void Resolve(AbilityState state, List<CompoundEffect> compoundEffects, Encounter.Fighter target, Encounter.Fighter inverseTarget)
        {
            if (compoundEffects == null)
                return;
            state.Target = target;
            state.InverseTarget = inverseTarget;
            foreach (var compoundEffect in compoundEffects)
                state.Effects.AddRange(compoundEffect.GetEffects(state));
        }

        // The end of a fighter's turn: its lasting damage and energy loss, and the removal of the
        // effects whose last turn it was and of the finished combos.
        public static List<Effect> EndTurn(Encounter.Fighter fighter)
        {
            var effects = new List<Effect>();
            foreach (var pe in fighter.PersistentEffects)
            {
                if (pe is PersistentEffect.InterestDamage)
                    effects.Add(new Effect.HealthChange { Caster = fighter, Target = fighter, Value = -pe.BaseValue * fighter.Attributes.MaxHealth, Reason = Effect.ReasonTypes.AttackEffect });
                if (pe is PersistentEffect.InterestEnergy)
                    effects.Add(new Effect.EnergyChange { Caster = fighter, Target = fighter, Value = -pe.BaseValue * fighter.Attributes.MaxEnergy, Reason = Effect.ReasonTypes.AttackEffect });
                if (pe.Turns <= 1 || pe is PersistentEffect.Combo && ((PersistentEffect.Combo)pe).IsCompleted)
                    effects.Add(new Effect.RemovePersistentEffect { Caster = fighter, Target = fighter, Id = pe.Id });
            }
            return effects;
        }

        // The turns left on a fighter's effects go down by one at the end of its turn; the client
        // counts them down itself, so no effect carries it.
        public static void CountDown(Encounter.Fighter fighter)
        {
            foreach (var pe in fighter.PersistentEffects)
                pe.Turns--;
        }

        // The reward for the player: victory when only the opponent fell, defeat when only the
        // player fell, a draw when both did.
        public static Effect.Reward Reward(Encounter.Fighter player, Encounter.Fighter opponent)
        {
            var type = opponent.Health > 0 ? Effect.Reward.RewardType.Defeat
                : player.Health > 0 ? Effect.Reward.RewardType.Victory : Effect.Reward.RewardType.Draw;
            var rule = Rewards[type];
            return new Effect.Reward
            {
                Target = player,
                Type = type,
                Gold = rule.Gold,
                Experience = rule.Experience,
                RatingDelta = rule.RatingDelta,
                Chest = rule.Chest
            };
        }
    }
}
