// Stand-in for Unity UI's layout (UnityEngine.UI): the layout interfaces, LayoutGroup with the protected members
// a custom group uses, GridLayoutGroup and ScrollRect. Nothing drives layout by itself; a caller runs the passes.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }

    public abstract class LayoutGroup : MonoBehaviour, ILayoutElement, ILayoutGroup
    {
        protected DrivenRectTransformTracker m_Tracker;
        private readonly List<RectTransform> _rectChildren = new List<RectTransform>();
        private readonly Vector3[] _layoutInput = new Vector3[2];

        protected RectTransform rectTransform { get { return transform as RectTransform; } }
        protected List<RectTransform> rectChildren { get { return _rectChildren; } }

        public virtual void CalculateLayoutInputHorizontal()
        {
            _rectChildren.Clear();
            foreach (Transform child in transform)
                if (child is RectTransform && child.gameObject.activeInHierarchy)
                    _rectChildren.Add((RectTransform)child);
        }

        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            _layoutInput[axis] = new Vector3(totalMin, totalPreferred, totalFlexible);
        }
    }

    /// <summary>
    /// Empty here, unlike Unity's GridLayoutGroup, which sizes and places its children in cells.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup { }

    public class ScrollRect : MonoBehaviour { }
}
