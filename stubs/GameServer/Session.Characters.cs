// The game-server stand-in: its answers to CharacterAttributes.
using Networking;

namespace GameServer
{
    partial class Session
    {
        private void CharacterEvents()
        {
        }
    }
}
