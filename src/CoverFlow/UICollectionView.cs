using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoverFlow
{
    /// <summary>
    /// A row of cells, one per Data item, made from cellPrefab under cellRoot. One cell is current;
    /// the flow glides to it (flowSpeed cells a second) and the layout places every cell from its
    /// offset to the flow. Clicking another cell makes it current; with dragEnabled, a horizontal
    /// pointer drag scrolls the flow and the nearest cell becomes current.
    /// </summary>
    public class UICollectionView : MonoBehaviour
    {
        public UICoverflowCellBase cellPrefab;
        public CollectionViewLayoutBase layout;
        public Transform cellRoot;
        public bool dragEnabled;

        public float flowSpeed = 8f;
        // 셀 하나만큼 흐르는 드래그 거리 (화면 너비 비율)
        public float dragCellWidth = 0.2f;

        private const float DRAG_THRESHOLD = 10f;

        private readonly List<UICoverflowCellBase> cells = new List<UICoverflowCellBase>();
        private int currentIndex;
        private float flowPosition;
        private int focusedIndex = -1;

        private bool dragging;
        private bool dragMoved;
        private float dragStartX;
        private float dragStartFlow;

        public List<object> Data { get; set; }

        private bool Wrap
        {
            get { return layout != null && layout.IndexWrap; }
        }

        /// <summary>
        /// Makes one cell per Data item (re-using the cells already made) and gives each its item.
        /// </summary>
        public void UpdateAllCellsData()
        {
            int count = Data != null ? Data.Count : 0;
            Transform root = cellRoot != null ? cellRoot : transform;

            while (cells.Count < count)
            {
                UICoverflowCellBase cell = Instantiate(cellPrefab.gameObject, root).GetComponent<UICoverflowCellBase>();
                cell.OnClickEvent = OnCellClickEvent;
                cells.Add(cell);
            }
            while (cells.Count > count)
            {
                Destroy(cells[cells.Count - 1].gameObject);
                cells.RemoveAt(cells.Count - 1);
            }

            for (int i = 0; i < count; i++)
            {
                cells[i].Index = i;
                cells[i].SetData(Data[i]);
            }

            currentIndex = NormalizeIndex(currentIndex);
            focusedIndex = -1;
            UpdateLayout();
        }

        /// <summary>
        /// Makes the cell current and centres it at once.
        /// </summary>
        public void SelectCellIndex(int index)
        {
            currentIndex = NormalizeIndex(index);
            flowPosition = currentIndex;
            UpdateLayout();
        }

        protected virtual void OnCellClickEvent(object sender, EventArgs e)
        {
            UICoverflowCellBase cell = sender as UICoverflowCellBase;
            if (cell != null && cell.Index != currentIndex)
            {
                // 옆 셀을 누르면 그 셀로 흘러간다
                currentIndex = NormalizeIndex(cell.Index);
            }
        }

        private void Update()
        {
            if (cells.Count == 0)
            {
                return;
            }

            Drag();

            if (dragging == false)
            {
                float target = TargetFlow();
                float step = flowSpeed * Time.deltaTime;
                flowPosition = Mathf.Abs(target - flowPosition) <= step ? target : flowPosition + Math.Sign(target - flowPosition) * step;
            }

            UpdateLayout();
        }

        private void Drag()
        {
            if (dragEnabled == false)
            {
                dragging = false;
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                dragging = true;
                dragMoved = false;
                dragStartX = Input.mousePosition.x;
                dragStartFlow = flowPosition;
            }
            else if (dragging && Input.GetMouseButton(0))
            {
                float dx = Input.mousePosition.x - dragStartX;
                dragMoved |= Mathf.Abs(dx) > DRAG_THRESHOLD;
                if (dragMoved)
                {
                    flowPosition = dragStartFlow - dx / (Screen.width * dragCellWidth);
                    if (Wrap == false)
                    {
                        flowPosition = Mathf.Max(0f, Mathf.Min(cells.Count - 1, flowPosition));
                    }
                    currentIndex = NormalizeIndex(Mathf.RoundToInt(flowPosition));
                }
            }
            else
            {
                dragging = false;
            }
        }

        private void UpdateLayout()
        {
            int count = cells.Count;
            bool snap = dragging == false && flowPosition == TargetFlow();
            for (int i = 0; i < count; i++)
            {
                float offset = i - flowPosition;
                if (Wrap)
                {
                    offset = WrapOffset(offset, count);
                }

                cells[i].FlowIndexOffset = offset;
                cells[i].Snap = snap;
                if (layout != null)
                {
                    layout.ApplyLayout(cells[i].transform, offset, i);
                }
            }

            if (focusedIndex != currentIndex && count > 0)
            {
                focusedIndex = currentIndex;
                for (int i = 0; i < count; i++)
                {
                    cells[i].CurrentFocused(i == focusedIndex);
                }
            }
        }

        // The flow value that centres the current cell (the nearest one round the ring if wrapping).
        private float TargetFlow()
        {
            if (Wrap && cells.Count > 0)
            {
                return flowPosition + WrapOffset(currentIndex - flowPosition, cells.Count);
            }
            return currentIndex;
        }

        private int NormalizeIndex(int index)
        {
            int count = cells.Count;
            if (count == 0)
            {
                return 0;
            }
            if (Wrap)
            {
                return ((index % count) + count) % count;
            }
            return Math.Max(0, Math.Min(count - 1, index));
        }

        private static float WrapOffset(float offset, int count)
        {
            offset %= count;
            if (offset >= count * 0.5f) offset -= count;
            if (offset < -count * 0.5f) offset += count;
            return offset;
        }
    }
}
