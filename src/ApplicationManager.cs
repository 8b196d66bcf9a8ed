using UnityEngine;

/// <summary>
/// Sits on the root of the UI, which it keeps alive across scene loads.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    /// <summary>
    /// Logs every message sent and received.
    /// </summary>
    public static bool DebugMode;

    public static string DeviceID { get { return SystemInfo.deviceUniqueIdentifier; } }

    public static string AppVersion { get { return Application.version; } }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static void SetGraphicsQuality(int level)
    {
        QualitySettings.SetQualityLevel(level);
    }
}
