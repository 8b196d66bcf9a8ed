/*
 * Awake registers the one instance and hides it; static Show moves it, sets text and alignment,
 * shows it and schedules Hide after ShowTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text bubble shown for a few seconds at a point of the screen.
/// </summary>
public class Tooltip : MonoBehaviour
{
    private const float ShowTime = 3f;
    private static Tooltip _instance;
    private Text _text;

    void Awake()
    {
        _instance = this;
        _text = GetComponentInChildren<Text>();
        gameObject.SetActive(false);
    }

    public static void Show(Vector3 worldPos, string text, TextAnchor anchor = TextAnchor.LowerLeft)
    {
        // Does nothing before any Awake, or after the object is destroyed.
        if (!_instance)
            return;

        _instance.transform.position = worldPos;
        _instance._text.alignment = anchor;
        _instance._text.text = text;
        _instance.gameObject.SetActive(true);
        // Cancelling the earlier Hide lets a repeated Show stay up its full three seconds.
        _instance.CancelInvoke("Hide");
        _instance.Invoke("Hide", ShowTime);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }
}
