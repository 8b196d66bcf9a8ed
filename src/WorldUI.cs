/*
 * Spawns floating text on a canvas from world positions through a static instance set in Awake, so
 * RezFloatingText needs Awake to have run. Each copy of a hidden template is projected onto the
 * canvas plane, shifted by an offset and random jitter, and sized by lifePart.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldUI : MonoBehaviour
{
    private static WorldUI Instance;
    private static float planeDistance;

    [SerializeField]
    private FloatingText _floatingTextReference;       
    [SerializeField]
    private Vector3 _textPosOffset;       
    [SerializeField]
    private float _minTextSize = 40f;
    [SerializeField]
    private float _maxTextSize = 60f;
    [SerializeField]
    private float _maxRandomOffset = 10f;

    private void Awake()
    {
        // The template stays hidden, and each copy is activated when it is created.
        _floatingTextReference.gameObject.SetActive(false);
        Instance = this;
        planeDistance = GetComponent<Canvas>().planeDistance;
    }

    private float GetTextSize(float lifePArt)
    {
        // This is a linear blend: with sizes 40 and 60, a lifePart of 0.5 gives 50.
        return _minTextSize + (_maxTextSize - _minTextSize) * lifePArt;
    }

    /// <summary>
    /// Creates floatin text and returns the text object
    /// </summary>
    /// <returns>returns created object</returns>
    public static GameObject RezFloatingText(Vector3 origin, string text, float lifePart, Gradient textGradient = null)
    {
        var iFloatingText = Instantiate(Instance._floatingTextReference);
        iFloatingText.gameObject.SetActive(true);
        iFloatingText.transform.SetParent(Instance.transform);
        iFloatingText.transform.localScale = Vector3.one;
        iFloatingText.transform.localRotation = Quaternion.identity;
        iFloatingText.transform.localPosition = GetUIPos(origin) + Instance._textPosOffset * lifePart + (Vector3)(Random.insideUnitCircle * Instance._maxRandomOffset);

        if (textGradient != null)
        {
            iFloatingText.SetGradient(textGradient);
        }

        var textUI = iFloatingText.GetComponent<Text>();
        textUI.text = text;
        textUI.fontSize = (int)Instance.GetTextSize(lifePart);
        return iFloatingText.gameObject;
    }

    private static Vector3 GetUIPos(Vector3 origin)
    {

        Vector3 cameraPos = Camera.main.transform.position;
        Vector3 direction = origin - cameraPos;
        // Dividing by the cosine of the angle to the camera's forward places the point on the ray
        // at depth planeDistance; for example, 10 at 60 degrees gives 20.
        float distanceFromCamera = planeDistance / Mathf.Cos((Vector3.Angle(Camera.main.transform.forward,direction)) * Mathf.Deg2Rad);
        Vector3 UIPos = new Ray(cameraPos, direction).GetPoint(distanceFromCamera);
      

         UIPos = Instance.transform.InverseTransformPoint(UIPos);
          // Keeps x within 48% of the screen width on each side and caps y at 30% of the height
          // above the canvas origin.
          UIPos.x = Mathf.Clamp(UIPos.x, Screen.width*-0.48f, Screen.width*0.48f);
          UIPos.y = UIPos.y > Screen.height*0.30f  ? Screen.height*0.30f :  UIPos.y;
        return UIPos;    

    }       
}
