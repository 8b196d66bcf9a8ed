// Stand-in for the Consolation in-game log console: it can only be switched visible, and there is no screen to show it on.
using UnityEngine;

namespace Consolation
{
    public class Console : MonoBehaviour
    {
        public static void SetVisibility(bool visible)
        {
            Debug.Log("Console visible: " + visible);
        }
    }
}
