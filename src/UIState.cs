using System;
using UnityEngine;

/// <summary>
/// A screen or tab of the UI. Sibling states under one parent are exclusive: activating one
/// switches the others off.
/// </summary>
public class UIState : MonoBehaviour
{
    public event Action ActivateEvent;
    public event Action DeactivateEvent;

    public bool Active { get { return gameObject.activeInHierarchy; } }

    /// <summary>
    /// The GameObject is switched on before ActivateEvent, so a first activation runs Awake and
    /// OnEnable before the handlers. With withParents the nearest parent state is activated first.
    /// </summary>
    public void Activate(bool withParents)
    {
        var parent = transform.parent;
        if (parent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var sibling = parent.GetChild(i).GetComponent<UIState>();
                if (sibling && sibling != this && sibling.gameObject.activeSelf)
                {
                    sibling.gameObject.SetActive(false);
                    sibling.DeactivateEvent.SafeInvoke();
                }
            }

            for (var t = parent; withParents && t; t = t.parent)
            {
                var parentState = t.GetComponent<UIState>();
                if (parentState)
                {
                    parentState.Activate(true);
                    break;
                }
            }
        }

        gameObject.SetActive(true);
        ActivateEvent.SafeInvoke();
    }
}
