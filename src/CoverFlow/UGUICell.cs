/*
 * Shows a cover-flow cell as a UI Image whose colour comes from UGUICellData, and lifts the
 * focused cell by raising its Canvas sorting order. SetData must run before CurrentFocused,
 * because it records the baseline sorting order that focus changes work from.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CoverFlow
{
    public class UGUICell : UICoverflowCellBase
    {
        /// <summary>
        /// Payload for SetData; any other data type leaves the image colour unchanged.
        /// </summary>
        public class UGUICellData
        {
            private Color m_color;

            public Color MainColor
            {
                get { return m_color; }
                set { m_color = value; }
            }
        }

        public Text textForTest;
        [SerializeField] private Canvas myCanvas;
        private int defaultSortingOrder;

        public override string CellName
        {
            get { return "UGUICell"; }
        }

        private Image image;

        public override void SetData(object data)
        {
            base.SetData(data);
            // A null image marks the first call, so the Image lookup and baseline capture happen
            // once per cell.
            if (image == null)
            {
                // Sorting order is read on the first SetData, before any focus, and is the
                // baseline that CurrentFocused raises and restores.
                defaultSortingOrder = myCanvas.sortingOrder;
                image = GetComponent<Image>();
            }

            UGUICellData UGuiData = data as UGUICellData;
            if (UGuiData != null)
            {
                image.color = UGuiData.MainColor;
            }
        }

        public override void CurrentFocused(bool isSelected)
        {
            if (isSelected)
            {
                // One above the baseline draws the focused cell over cells still at the baseline
                // order.
                myCanvas.sortingOrder = defaultSortingOrder + 1;
            }
            else
            {
                myCanvas.sortingOrder = defaultSortingOrder;
            }

            // The label is rewritten on every focus change, selected or not, with the cell's index
            // and name.
            textForTest.text = string.Format("{0} : {1}", Index, CellName);
        }
    }
}
