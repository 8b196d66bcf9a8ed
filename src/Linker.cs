using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named transitions of the UI: each link lists the states it activates.
/// </summary>
public class Linker : MonoBehaviour
{
    [Serializable]
    public class Link
    {
        public string Name;
        public List<UIState> States = new List<UIState>();
    }

    public List<Link> Links = new List<Link>();

    public void ActivateLink(string linkName, bool withParents = false)
    {
        var link = Links.Find(l => l.Name == linkName);
        if (link == null)
        {
            Debug.LogError("Linker " + name + " has no link " + linkName);
            return;
        }

        foreach (var state in link.States)
            state.Activate(withParents);
    }
}
