// Part of the Unity engine stand-in: UnityEngine.Audio (silent) and the UnityEngine.Assertions namespace the scripts import.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach) { }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
