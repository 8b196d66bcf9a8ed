// Part of the Unity engine stand-in: assets (blank placeholders, no art) and Resources.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Font : Object { }
    public sealed class AudioClip : Object { }
    public class AnimationClip : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        public void WarmUp() { isWarmedUp = true; }
    }

    // A material is a bag of named float properties.
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source) { _name = source._name; floats = new Dictionary<string, float>(source.floats); }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public bool HasProperty(string name) { return floats.ContainsKey(name); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        internal static void Clear() { sprites.Clear(); }

        // Missing art is a blank placeholder: any Sprite path gives a blank Sprite named after the path.
        public static T Load<T>(string path) where T : Object
        {
            // Any other asset type gives null here, where Unity would load an asset stored at that
            // path.
            if (!typeof(T).IsAssignableFrom(typeof(Sprite))) return null;
            Sprite s;
            if (!sprites.TryGetValue(path, out s)) sprites[path] = s = new Sprite { name = path };
            return s as T;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The request is done on return, unlike Unity, whose request finishes on a later
            // frame.
            return new ResourceRequest { asset = Load<T>(path), isDone = true };
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}
