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

    /// <summary>
    /// Set for a screen that starts anew on each visit (its scripts show it in Start): every
    /// activation shows a new instance of it as this state's child, and the one before is destroyed.
    /// </summary>
    public GameObject Prefab;
    private GameObject _instance;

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

        if (_instance)
        {
            _instance.SetActive(false);
            Destroy(_instance);
        }
        gameObject.SetActive(true);
        if (Prefab)
        {
            _instance = Instantiate(Prefab, transform);
            _instance.SetActive(true);
        }
        ActivateEvent.SafeInvoke();
    }
}
