// The screens of the rating, the promo code, the settings and the moderator menu.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Rating()
        {
        }
    }
}
