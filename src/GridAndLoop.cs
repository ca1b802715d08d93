using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// A scrolling grid that recycles its children: with N children stacked as rows of
    /// itemHeight, the grid's scroll offset (its local y) picks the first row shown, and child k
    /// shows the row r of that window with r % N == k. WrapContent moves each child to its row and
    /// hands it to onInitializeItem(child, r / N, r). Rows go from 0 to maxIndex - 1.
    /// </summary>
    public class GridAndLoop : MonoBehaviour
    {
        public delegate void OnInitializeItem(GameObject item, int wrapIndex, int realIndex);

        public OnInitializeItem onInitializeItem;

        public float itemHeight = 100f;

        public int maxIndex;

        void Start()
        {
            WrapContent();
        }

        public void WrapContent()
        {
            int count = transform.childCount;
            if (count == 0)
            {
                return;
            }
            int first_row = Mathf.Max(0, Mathf.FloorToInt(transform.localPosition.y / itemHeight));
            if (maxIndex > 0)
            {
                first_row = Mathf.Min(first_row, Mathf.Max(0, maxIndex - count));
            }
            for (int r = first_row; r < first_row + count; r++)
            {
                Transform child = transform.GetChild(r % count);
                child.localPosition = new Vector3(child.localPosition.x, -r * itemHeight, child.localPosition.z);
                if (onInitializeItem != null)
                {
                    onInitializeItem(child.gameObject, r / count, r);
                }
            }
        }
    }
}
