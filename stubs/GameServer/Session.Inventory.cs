// The game-server stand-in: its answers to Inventory, PotionsMsg, RunesMsg, ChestsMsg and SpheresMsg.
using Networking;

namespace GameServer
{
    partial class Session
    {
        private void InventoryEvents()
        {
        }
    }
}
