// The screens of the gold and crystal shops and the gold mine.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Shops()
        {
        }
    }
}
