// The game-server stand-in: each account's inventory (outfit, potions, runes, chests and spheres), the
// chest rewards drawn from the game's chest settings, and the bonuses the inventory gives a character.
// The inventory is the account's: the client fetches the outfit and the runes once and keeps them when
// the character changes. A new account starts with a wooden and an iron chest, StartSpheres spheres of
// each type, StartPotions potions of each type and two runes.
using System;
using System.Collections.Generic;
using System.Linq;
using Inventory;
using Info = Shared.Character.Info;

namespace GameServer
{
    public partial class Account
    {
        public const int StartSpheres = 100;
        public const int StartPotions = 3;

        private static readonly Random ChestRandom = new Random();

        public Outfit Outfit = new Outfit();
        public Potions Potions = StartPotionStock();
        public Runes Runes = StartRunes();
        public Chests Chests = new Chests { ChestList = new[] { Chests.ChestTypes.Wooden, Chests.ChestTypes.Iron, Chests.ChestTypes.None, Chests.ChestTypes.None } };
        public Spheres Spheres = StartSphereStock();

        private static Potions StartPotionStock()
        {
            var types = Potions.PotionList.Keys.Where(t => t != Potions.PotionType.None).ToList();
            var potions = new Potions();
            potions.Add(new Chests.Reward { PotionTypes = types, PotionCounts = types.Select(t => StartPotions).ToList() });
            return potions;
        }

        private static Spheres StartSphereStock()
        {
            var types = Enum.GetValues(typeof(Spheres.SphereType)).Cast<Spheres.SphereType>().Where(t => t != Spheres.SphereType.None).ToList();
            var spheres = new Spheres();
            spheres.Add(new Chests.Reward { SphereTypes = types, SphereCounts = types.Select(t => StartSpheres).ToList() });
            return spheres;
        }

        private static Runes StartRunes()
        {
            var runes = new Runes();
            runes.Add(Runes.RuneType.Strength, Runes.Classes.E);
            runes.Add(Runes.RuneType.Stamina, Runes.Classes.D);
            runes.UpdateUsedMap();
            return runes;
        }

        // Takes the price off the funds; false, and nothing taken, when the account has too little.
        public bool TryPay(int gold, int cristals)
        {
            if (Gold < gold || Cristals < cristals)
                return false;
            Gold -= gold;
            Cristals -= cristals;
            return true;
        }

        // Puts a won or granted chest in the first free slot; false for no chest, or when every slot
        // holds one.
        public bool AddChest(Chests.ChestTypes type)
        {
            int slot = Array.IndexOf(Chests.ChestList, Chests.ChestTypes.None);
            if (type == Chests.ChestTypes.None || slot < 0)
                return false;
            Chests.ChestList[slot] = type;
            return true;
        }

        // Credits a chest's reward: funds, potions, spheres and the rune.
        public void CreditChest(Chests.Reward reward)
        {
            Gold += reward.Gold;
            Cristals += reward.Cristals;
            Potions.Add(reward);
            Spheres.Add(reward);
            Runes.Add(reward.RuneType, reward.RuneClass);
        }

        // A chest's reward by its settings: gold, crystals by their chance, combat potions of one type, buff
        // potions of one type by their chance, spheres of one type, and a rune of the first class whose
        // chance comes up (the strongest first) when the rune stock has room.
        public Chests.Reward ChestReward(Chests.ChestTypes type)
        {
            var settings = Chests.RewardSettings[type];
            var reward = new Chests.Reward
            {
                Gold = ChestRandom.Next(settings.MinGold, settings.MaxGold + 1),
                PotionTypes = new List<Potions.PotionType>(),
                PotionCounts = new List<int>(),
                SphereTypes = new List<Spheres.SphereType>(),
                SphereCounts = new List<int>()
            };
            if (ChestRandom.NextDouble() < settings.CristalsChance)
                reward.Cristals = ChestRandom.Next(settings.MinCristals, settings.MaxCristals + 1);
            var combat = Potions.PotionList.Values.Where(p => p.CombatUse).Select(p => p.Type).ToList();
            reward.PotionTypes.Add(combat[ChestRandom.Next(combat.Count)]);
            reward.PotionCounts.Add(ChestRandom.Next(settings.MinCombatPotions, settings.MaxCombatPotions + 1));
            if (ChestRandom.NextDouble() < settings.ChanceBuffPotions)
            {
                var buff = Potions.PotionList.Where(p => p.Key != Potions.PotionType.None && !p.Value.CombatUse).Select(p => p.Key).ToList();
                reward.PotionTypes.Add(buff[ChestRandom.Next(buff.Count)]);
                reward.PotionCounts.Add(ChestRandom.Next(settings.MinBuffPotions, settings.MaxBuffPotions + 1));
            }
            reward.SphereTypes.Add((Spheres.SphereType)ChestRandom.Next(1, Enum.GetValues(typeof(Spheres.SphereType)).Length));
            reward.SphereCounts.Add(ChestRandom.Next(settings.MinSpheres, settings.MaxSpheres + 1));
            foreach (var chance in settings.RuneChances)
                if (Runes.HasEmptySlot() && ChestRandom.NextDouble() < chance.Value)
                {
                    reward.RuneType = (Runes.RuneType)ChestRandom.Next(1, Enum.GetValues(typeof(Runes.RuneType)).Length);
                    reward.RuneClass = chance.Key;
                    break;
                }
            return reward;
        }

        // Gives the character's fighter the bonuses of the outfit, the used runes and the active potions, in
        // place of the ones it had from them before: its attributes are made anew from its points.
        public void ApplyInventoryBonuses(Info info)
        {
            var fighter = Fighters[info.CharacterID];
            var points = fighter.Attributes;
            fighter.Attributes = Shared.Character.CreateFighterAttributes(info.CharacterType);
            fighter.Attributes.SetFighterAttributes(new Shared.Character.Attributes
                { Stamina = points.StaminaBase, Strength = points.StrengthBase, Intellect = points.IntellectBase, Agility = points.AgilityBase });
            Outfit.ApplyBonuses(fighter);
            Runes.ApplyBonuses(fighter);
            Potions.ApplyBonuses(fighter);
        }
    }
}
