using UnityEngine;

/// <summary>
/// Holds playing effects as children named after them.
/// </summary>
public class EffectPlayer : MonoBehaviour
{
    public void StopEffect(string[] fxNames)
    {
        foreach (var fxName in fxNames)
        {
            var fx = transform.Find(fxName);
            if (fx)
                Destroy(fx.gameObject);
        }
    }
}
