using UnityEngine;

namespace Testing
{
    /// <summary>
    /// Settings of the animation fitting scene, where clips are tried without a combat. Outside
    /// that scene they keep their defaults.
    /// </summary>
    public static class AnimationFitting
    {
        public static bool IsFittingScene;
        public static bool IsAction;
        public static bool IsCombo;
        public static bool isFromCaster = true;
        public static int deathCharacterID = -1;

        public static void NewAnimationState(int characterUID, string state)
        {
            if (IsFittingScene)
                Debug.Log("AnimationFitting: character " + characterUID + " plays " + state);
        }
    }
}
