// The screens of the character list, attributes, abilities and combos.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Characters()
        {
        }
    }
}
