// Stand-in for Unity's standard-assets image effects (UnityStandardAssets.ImageEffects): components switched on and off, nothing renders.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }

    public class ColorCorrectionCurves : PostEffectsBase { }

    public class Antialiasing : PostEffectsBase { }
}
