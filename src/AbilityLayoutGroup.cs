using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places each child at a fixed point from positions, measured from the centre; extra children or
/// positions are ignored.
/// </summary>
public class AbilityLayoutGroup : LayoutGroup
{
	public Vector2 cellSize = Vector2.one;
	
	[Tooltip("Positions of all elements.")]
	public Vector2[] positions = new Vector2[] { };
	
	protected AbilityLayoutGroup() { }

    public override void CalculateLayoutInputHorizontal()
	{
		// This seems to be required for things to work properly in the editor. No idea why. :(
		base.CalculateLayoutInputHorizontal();

        float rectWidth = rectTransform.rect.width;
		// The preferred size equals the current rect, so this group never asks its parent for more
		// room.
		SetLayoutInputForAxis(rectWidth, rectWidth, -1, 0);

	}

    public override void CalculateLayoutInputVertical()
	{
        float rectHeight = rectTransform.rect.height;
		SetLayoutInputForAxis(rectHeight, rectHeight, -1, 1);
	}

	public override void SetLayoutHorizontal()
	{
		SetCellsSize();
	}

	public override void SetLayoutVertical()
	{
		SetCellsAlongPositions();
	}

	private void SetCellsSize()
	{
		int len = Mathf.Min(rectChildren.Count, positions.Length);
		for (int i = 0; i < len; i++)
		{
			RectTransform child = rectChildren[i];
			// The tracker marks these properties as driven, so the inspector locks them and Unity
			// resets them when the group is disabled.
			m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition |
				DrivenTransformProperties.SizeDelta);
			child.anchorMin = new Vector2(0.5f, 0.5f);
			child.anchorMax = new Vector2(0.5f, 0.5f);
			child.sizeDelta = cellSize;
		}
	}
	
	private void SetCellsAlongPositions()
	{
		int len = Mathf.Min(rectChildren.Count, positions.Length);
		for (int i = 0; i < len; i++)
		{
			// Positions are cell centres, measured from the group's centre that SetCellsSize anchors
			// each cell to.
			rectChildren[i].anchoredPosition = positions[i];
		}
	}
}
