/// <summary>
/// An inventory tab with a selectable grid of cells.
/// </summary>
public interface ISelectionGrid
{
    void ClearSelection(bool isAnimated);
}
