// Stand-in for the UGUI_FontGradient text effect: it holds its top and bottom colours, nothing renders.
using UnityEngine;

public class UGUI_FontGradient : MonoBehaviour
{
    public Color Top { get; private set; }
    public Color Bottom { get; private set; }

    public void SetColors(Color top, Color bottom)
    {
        Top = top;
        Bottom = bottom;
    }
}
