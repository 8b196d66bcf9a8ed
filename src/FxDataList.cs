using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effects played together under one name.
/// </summary>
public class FxDataList : ScriptableObject, IEnumerable<FxData>
{
    public List<FxData> Effects = new List<FxData>();

    public IEnumerator<FxData> GetEnumerator()
    {
        return Effects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
