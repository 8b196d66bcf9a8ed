// Stand-in for the soft-mask components of UnityEngine.UI.Extensions (UISoftMask, UISoftMaskX2): they hold the mask area and cut-off, nothing renders.
namespace UnityEngine.UI.Extensions
{
    public class UISoftMask : MonoBehaviour
    {
        public RectTransform MaskArea;
        public float CutOff;
    }

    public class UISoftMaskX2 : MonoBehaviour
    {
        public RectTransform MaskArea;
        public float CutOff;
    }
}
