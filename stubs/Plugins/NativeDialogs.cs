// Stand-in for the native iOS/Android dialog and rate-us plug-in: reached only on iOS/Android;
// the called members exist and nothing shows, so no pop-up ever completes.
using System;
using UnityEngine;

public enum MessageState
{
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED
}

public class IOSMessage : MonoBehaviour
{
    public static Action<MessageState> onMessagePopupComplete;

    /// <summary>
    /// Each Create here ignores its texts and only leaves a new GameObject, named after the title,
    /// in the scene, whereas the plug-in shows them in a native pop-up.
    /// </summary>
    public static IOSMessage Create(string title, string message, string ok)
    {
        return new GameObject(title).AddComponent<IOSMessage>();
    }
}

public class AndroidMessage : MonoBehaviour
{
    public static Action<MessageState> onMessagePopupComplete;

    public static AndroidMessage Create(string title, string message, string ok)
    {
        return new GameObject(title).AddComponent<AndroidMessage>();
    }
}

public class IOSDialog : MonoBehaviour
{
    public static Action<MessageState> onDialogPopupComplete;

    public static IOSDialog Create(string title, string message, string yes, string no)
    {
        return new GameObject(title).AddComponent<IOSDialog>();
    }
}

public class AndroidDialog : MonoBehaviour
{
    public static Action<MessageState> onDialogPopupComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        return new GameObject(title).AddComponent<AndroidDialog>();
    }
}

public class IOSRateUsPopUp : MonoBehaviour
{
    public static Action<MessageState> onRateUSPopupComplete;
    public string appleId;

    public static IOSRateUsPopUp Create(string title, string message, string rate, string remind, string declined)
    {
        return new GameObject(title).AddComponent<IOSRateUsPopUp>();
    }
}

public class AndroidRateUsPopUp : MonoBehaviour
{
    public static Action<MessageState> onRateUSPopupComplete;
    public string appLink;

    public static AndroidRateUsPopUp Create(string title, string message, string rate, string remind, string declined)
    {
        return new GameObject(title).AddComponent<AndroidRateUsPopUp>();
    }
}

public class IOSNative
{
    public static void RedirectToAppStoreRatingPage(string appleId)
    {
        Application.OpenURL(appleId);
    }
}

public class AndroidNative
{
    public static void RedirectToAppStoreRatingPage(string url)
    {
        Application.OpenURL(url);
    }
}
