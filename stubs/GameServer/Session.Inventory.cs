// The game-server stand-in: its answers to Inventory, PotionsMsg, RunesMsg, ChestsMsg and SpheresMsg,
// by the game's own inventory rules. A price the account can't pay is refused and nothing changes;
// whatever changes the funds or the bonuses is followed by Character{Set} with the character.
using System;
using System.Linq;
using Inventory;
using Networking;

namespace GameServer
{
    partial class Session
    {
        private void InventoryEvents()
        {
            _events.InventoryEvent += OnInventory;
            _events.PotionsEvent += OnPotions;
            _events.RunesEvent += OnRunes;
            _events.ChestsEvent += OnChests;
            _events.SpheresEvent += OnSpheres;
        }

        // Upgrade is paid in gold and spheres, UseCristals pays the rest of the wait in crystals, and
        // TimerReward takes a video's time off the wait.
        private void OnInventory(Message.Inventory message)
        {
            var outfit = _account.Outfit;
            DateTime endUpgradeTime;
            bool changed = false;
            switch (message.OpCode)
            {
                case Message.Inventory.OperationCodes.Upgrade:
                    var cost = Outfit.Slot.GetUpgradeCost(message.SlotType, outfit.GetLevel(message.SlotType));
                    if (outfit.CanBeUpgraded(message.SlotType) && cost.Spheres.All(s => _account.Spheres.GetValue(s.Key) >= s.Value)
                        && _account.TryPay(cost.Gold, 0))
                    {
                        _account.Spheres.Add(cost.ToReward());
                        changed = outfit.StartUpgrade(message.SlotType);
                    }
                    break;
                case Message.Inventory.OperationCodes.UseCristals:
                    if (outfit.CheckUpgradeStarted(message.SlotType, out endUpgradeTime)
                        && _account.TryPay(0, ADHelper.ConvertToCristals(endUpgradeTime - DateTime.UtcNow)))
                    {
                        outfit.CompleteUpgrade(message.SlotType);
                        changed = true;
                    }
                    break;
                case Message.Inventory.OperationCodes.TimerReward:
                    outfit.AccelerateUpgrade(message.SlotType, ADHelper.ADTimerReward);
                    changed = !outfit.CheckUpgradeStarted(message.SlotType, out endUpgradeTime);
                    break;
                case Message.Inventory.OperationCodes.Request:
                    break;
                default:
                    return;
            }
            Send(new Message.Inventory { OpCode = Message.Inventory.OperationCodes.Response, Outfit = outfit, ServerTime = DateTime.UtcNow });
            if (changed)
                SendInventoryCharacter();
        }

        private void OnPotions(Message.PotionsMsg message)
        {
            if (message.OpCode != Message.PotionsMsg.OperationCodes.Request && message.OpCode != Message.PotionsMsg.OperationCodes.Use)
                return;
            Potions.PotionState state;
            bool used = message.OpCode == Message.PotionsMsg.OperationCodes.Use
                && _account.Potions.Stock.TryGetValue(message.PotionType, out state) && state.Use();
            Send(new Message.PotionsMsg { OpCode = Message.PotionsMsg.OperationCodes.Response, Potions = _account.Potions, ServerTime = DateTime.UtcNow });
            if (used)
                SendInventoryCharacter();
        }

        private void OnSpheres(Message.SpheresMsg message)
        {
            if (message.OpCode == Message.SpheresMsg.OperationCodes.Request)
                Send(new Message.SpheresMsg { OpCode = Message.SpheresMsg.OperationCodes.Response, SpheresData = _account.Spheres });
        }

        // Use, PullOff and Expand get no reply when done: the client has made the same change itself. A
        // refusal gets the runes as they are, which puts the client's back.
        private void OnRunes(Message.RunesMsg message)
        {
            var runes = _account.Runes;
            runes.UpdateUsedMap();
            bool exists = message.itemId >= 0 && message.itemId < runes.Stock.Count;
            bool done = false;
            Chests.Reward splitReward = null;
            switch (message.OpCode)
            {
                case Message.RunesMsg.OperationCodes.Request:
                    break;
                case Message.RunesMsg.OperationCodes.Use:
                    if (exists)
                    {
                        runes.UseRune(message.itemId);
                        done = true;
                    }
                    break;
                case Message.RunesMsg.OperationCodes.PullOff:
                    if (exists)
                    {
                        runes.PullOffRune(message.itemId);
                        done = true;
                    }
                    break;
                case Message.RunesMsg.OperationCodes.Expand:
                    Chests.Reward price;
                    if (runes.IsCanToExpand(out price) && _account.TryPay(price.Gold, price.Cristals))
                    {
                        runes.ExpandStock();
                        done = true;
                    }
                    break;
                case Message.RunesMsg.OperationCodes.Split:
                    if (exists)
                    {
                        splitReward = Runes.GenerateSplitReward(runes.Remove(message.itemId).Class);
                        _account.Spheres.Add(splitReward);
                    }
                    break;
                default:
                    return;
            }
            if (!done)
                Send(new Message.RunesMsg { OpCode = Message.RunesMsg.OperationCodes.Response, Runes = runes, SplitReward = splitReward });
            if (done || splitReward != null)
                SendInventoryCharacter();
        }

        // Open takes a slot: it collects an opened chest, buys the rest of the wait of the opening one or
        // the whole wait of another with crystals, or starts opening it when none is opening. The reply
        // gives back the chest type in ChestUID, and OpenTimeSpan as the ticks since the opening started.
        private void OnChests(Message.ChestsMsg message)
        {
            var chests = _account.Chests;
            chests.Update();
            Chests.Reward reward = null;
            var type = Chests.ChestTypes.None;
            int slot = message.ChestUID;
            switch (message.OpCode)
            {
                case Message.ChestsMsg.OperationCodes.Request:
                    break;
                case Message.ChestsMsg.OperationCodes.TimerReward:
                    if (chests.IsOpening)
                    {
                        chests.StartOpenTime -= ADHelper.ADTimerReward;
                        chests.Update();
                    }
                    break;
                case Message.ChestsMsg.OperationCodes.Open:
                    if (slot < 0 || slot >= Chests.ChestsCount || chests.ChestList[slot] == Chests.ChestTypes.None)
                        break;
                    bool opening = chests.IsOpening && chests.OpenId == slot;
                    if (!chests.IsOpened[slot] && !chests.IsOpening)
                    {
                        chests.IsOpening = true;
                        chests.OpenId = slot;
                        chests.StartOpenTime = DateTime.UtcNow;
                        break;
                    }
                    if (!chests.IsOpened[slot] && !_account.TryPay(0, ADHelper.ConvertToCristals(opening ? chests.TimeToOpen : Chests.OpenTime[chests.ChestList[slot]])))
                        break;
                    type = chests.ChestList[slot];
                    reward = _account.ChestReward(type);
                    _account.CreditChest(reward);
                    chests.ChestList[slot] = Chests.ChestTypes.None;
                    chests.IsOpened[slot] = false;
                    if (opening)
                        chests.IsOpening = false;
                    break;
                default:
                    return;
            }
            Send(new Message.ChestsMsg
            {
                OpCode = Message.ChestsMsg.OperationCodes.Response,
                ChestsData = chests.GetChestsData(),
                OpenTimeSpan = chests.IsOpening ? (DateTime.UtcNow - chests.StartOpenTime).Ticks : 0,
                ChestUID = (int)type,
                Reward = reward
            });
            if (reward != null)
                SendInventoryCharacter();
        }

        // The selected character with the inventory's bonuses and the account's funds.
        private void SendInventoryCharacter()
        {
            if (_character == null)
                return;
            _account.ApplyInventoryBonuses(_character);
            SendCharacter(_character);
        }
    }
}
