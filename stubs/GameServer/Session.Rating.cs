// The game-server stand-in: its answers to RaitingMsg, PromoCode and Moder.
using Networking;

namespace GameServer
{
    partial class Session
    {
        private void RatingEvents()
        {
        }
    }
}
