// Part of the Unity engine stand-in: the built-in components the scripts use; they hold state and render nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float alpha) { this.alpha = alpha; }
        public float GetAlpha() { return alpha; }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Returns the first active and enabled camera of any tag, while Unity picks the
                // first enabled one tagged MainCamera.
                foreach (var go in Engine.objects)
                    foreach (var c in go.components)
                        if (c is Camera && ((Camera)c).isActiveAndEnabled) return (Camera)c;
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100f;
        public Camera worldCamera { get; set; }
    }

    // Holds its state and plays nothing.
    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Renderer : Component { }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing here, while Unity stops the system emitting.
        /// </summary>
        public void Stop(bool withChildren) { }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    // Records the state played; a state's placeholder clip (EngineHost.RegisterClip) calls its events
    // by name on the GameObject's components as its time passes, like animation events.
    public class Animator : Behaviour
    {
        internal string state;
        internal float stateTime;
        int fired;

        public string CurrentState { get { return state; } }

        public static int StringToHash(string name)
        {
            int h = 17;
            foreach (char ch in name) h = h * 31 + ch;
            return h;
        }

        /// <summary>
        /// The layer is ignored, and any clip name registered with the host counts as a state, not
        /// only the states of a controller as in Unity.
        /// </summary>
        public bool HasState(int layerIndex, int stateID)
        {
            foreach (var name in Engine.clips.Keys) if (StringToHash(name) == stateID) return true;
            return false;
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            var clip = Engine.Clip(stateName);
            stateTime = clip == null ? 0 : normalizedTime * clip.length;
            fired = 0;
            Advance(0);
        }

        /// <summary>
        /// Switches at once with no blend, unlike Unity's timed transition.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateName, layer, normalizedTimeOffset); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = Engine.Clip(state);
            if (clip == null) return new AnimatorStateInfo { length = 0, normalizedTime = 1 };
            return new AnimatorStateInfo { length = clip.length, normalizedTime = clip.length > 0 ? stateTime / clip.length : 1 };
        }

        // Event i of n fires at length * (i + 1) / n.
        internal void Advance(float dt)
        {
            var clip = Engine.Clip(state);
            if (clip == null) return;
            stateTime += dt;
            string playing = state;
            while (fired < clip.events.Length && state == playing && stateTime >= clip.length * (fired + 1) / clip.events.Length)
                Engine.SendEvent(gameObject, clip.events[fired++]);
        }
    }

    public sealed class AnimationState
    {
        public float length { get; internal set; }
        public float speed { get; set; } = 1f;
    }

    // Legacy Animation: state lengths come from the host's placeholder clips; it plays nothing.
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; } = new AnimationClip { _name = "" };

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    var c = Engine.Clip(name);
                    states[name] = s = new AnimationState { length = c == null ? 0 : c.length };
                }
                return s;
            }
        }

        public bool Play() { return true; }
        public void CrossFade(string animation) { }
    }
}
