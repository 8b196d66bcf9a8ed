// The game-server stand-in: its answers to MatchMaking, Combat and the fight's CombatCallbacks.
using Networking;

namespace GameServer
{
    partial class Session
    {
        private void CombatEvents()
        {
        }
    }
}
