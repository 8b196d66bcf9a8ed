using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Добавляя этот компонент сразу на несколько UI элементов, после можно выставлять им общий текст
public class TextGroup : MonoBehaviour
{
	public List<Text> MemberList = new List<Text>();

	public void SetText(string value)
	{
		foreach (Text textElement in MemberList)
			textElement.text = value;
	}

	/// <summary>
	/// Reads only the first member, so the list must hold at least one Text or this throws.
	/// </summary>
	public string GetText() => MemberList[0].text;
}
