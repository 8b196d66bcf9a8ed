// Stand-in for Unity UI's graphics (UnityEngine.UI): Graphic, Image, RawImage and Text hold their state and
// fade their canvasRenderer alpha over time; nothing renders.
using System.Collections;
using System.Linq;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : MonoBehaviour
    {
        private static readonly Material _DefaultMaterial = new Material { name = "Default UI Material" };
        private Material _material;
        private int _fades;

        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get { return _material ?? _DefaultMaterial; } set { _material = value; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null)
                        return c;
                }
                return null;
            }
        }

        // A later fade replaces an earlier one; an inactive graphic takes the alpha at once.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            int fade = ++_fades;
            if (duration <= 0 || !isActiveAndEnabled)
                canvasRenderer.SetAlpha(alpha);
            else
                StartCoroutine(Fade(fade, alpha, duration, ignoreTimeScale));
        }

        private IEnumerator Fade(int fade, float alpha, float duration, bool ignoreTimeScale)
        {
            float start = canvasRenderer.GetAlpha();
            for (float t = 0; t < duration; )
            {
                yield return null;
                if (fade != _fades)
                    yield break;
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(start, alpha, t / duration));
            }
        }
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp(value, 0f, 1f); } }
    }

    public class RawImage : Graphic { }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }

        // Measured as TextGenerator measures: each character half the font size wide.
        public virtual float preferredWidth
        {
            // Here the width is the longest line's length times half the font size ("ab\ncdef" at
            // 14 gives 4 * 14 * 0.5 = 28); Unity's Text measures its font's glyphs.
            get { return (text ?? string.Empty).Split('\n').Max(line => line.Length) * fontSize * 0.5f; }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            // Only extents and font size are filled here; Unity's Text also sets font, colour,
            // alignment and more.
            return new TextGenerationSettings { generationExtents = extents, fontSize = fontSize };
        }
    }
}
