using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar filled from 0 to 1.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public Image Fill;

    public float Value
    {
        get { return Fill.fillAmount; }
        set { Fill.fillAmount = value; }
    }
}
