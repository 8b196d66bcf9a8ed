// The screens of the inventory: outfit, potions, runes, chests and spheres.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Inventory()
        {
        }
    }
}
