// The game-server stand-in: its answers to GoldShopMsg, CristallShopMsg and GoldMine. Gold is sold at
// Shared.GoldShop's prices; a crystal receipt is always refused, since the store answers unpaid; each
// account has a gold mine whose gold grows with time up to its maximum.
using System;
using Networking;
using Shared;

namespace GameServer
{
    public partial class Account
    {
        public const int MineGoldPerHour = 100;
        public const int MineStartMaxGold = 500;
        public const int MineUpgradeMaxGold = 500;

        // The mine's gold as of MineTime.
        public double MineGold;
        public int MineMaxGold = MineStartMaxGold;
        public DateTime MineTime = DateTime.UtcNow;

        // Adds the gold mined since the last call, up to the maximum.
        public void UpdateMine()
        {
            var now = DateTime.UtcNow;
            MineGold = Math.Min(MineMaxGold, MineGold + (now - MineTime).TotalHours * MineGoldPerHour);
            MineTime = now;
        }
    }

    partial class Session
    {
        private void ShopEvents()
        {
            _events.GoldShopIvent += OnGoldShop;
            _events.CristallShopIvent += OnCristallShop;
            _events.GoldMineEvent += OnGoldMine;
        }

        // Success false on a shortfall, with nothing charged.
        private void OnGoldShop(Message.GoldShopMsg message)
        {
            if (message.OpCode != Message.GoldShopMsg.OperationCodes.Buy)
                return;
            GoldShop good;
            bool success = GoldShop.Goods.TryGetValue(message.HeapType, out good) && _account.Cristals >= good.Cost;
            if (success)
            {
                _account.Cristals -= good.Cost;
                _account.Gold += good.Gold;
            }
            Send(new Message.GoldShopMsg { OpCode = Message.GoldShopMsg.OperationCodes.Response, HeapType = message.HeapType, Success = success });
        }

        // No receipt is paid: each is refused, the reason in Receipt, and nothing is credited.
        private void OnCristallShop(Message.CristallShopMsg message)
        {
            if (message.OpCode != Message.CristallShopMsg.OperationCodes.Request)
                return;
            Send(new Message.CristallShopMsg
            {
                OpCode = Message.CristallShopMsg.OperationCodes.Response,
                HeapType = message.HeapType,
                Success = false,
                TransactionID = message.TransactionID,
                Receipt = "магазин не подтвердил оплату"
            });
        }

        // Every operation is answered with the mine as it then is.
        private void OnGoldMine(Message.GoldMine message)
        {
            _account.UpdateMine();
            switch (message.OpCode)
            {
                case Message.GoldMine.OperationCodes.Request:
                    break;
                case Message.GoldMine.OperationCodes.Upgrade:
                    _account.MineMaxGold += Account.MineUpgradeMaxGold;
                    break;
                case Message.GoldMine.OperationCodes.TakeGold:
                    int taken = (int)_account.MineGold;
                    _account.Gold += taken;
                    _account.MineGold -= taken;
                    break;
                default:
                    return;
            }
            Send(new Message.GoldMine { OpCode = Message.GoldMine.OperationCodes.Response, Gold = (int)_account.MineGold, MaxGold = _account.MineMaxGold });
        }
    }
}
