// The game-server stand-in: its answers to GoldShopMsg, CristallShopMsg and GoldMine.
using Networking;

namespace GameServer
{
    partial class Session
    {
        private void ShopEvents()
        {
        }
    }
}
