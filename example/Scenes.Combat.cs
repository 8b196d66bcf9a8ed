// The screens of matchmaking and combat.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Combat()
        {
        }

        static void RegisterArenas()
        {
        }
    }
}
