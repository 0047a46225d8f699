using System;
using UnityEngine;

namespace CoverFlow
{
    /// <summary>
    /// One cell of a UICollectionView. The view sets Index, FlowIndexOffset and Snap, and hooks
    /// OnClickEvent; a click (OnClick, wired to the cell's button) raises it.
    /// </summary>
    public class UICoverflowCellBase : MonoBehaviour
    {
        public EventHandler OnClickEvent;

        public int Index { get; internal set; }
        public object Data { get; private set; }

        // 포커스까지의 거리 (0 = 가운데)
        public float FlowIndexOffset { get; internal set; }

        // 흐름이 멈춰 이 셀들이 제자리에 있을 때 true
        public bool Snap { get; internal set; }

        public virtual string CellName
        {
            get { return GetType().Name; }
        }

        public virtual void SetData(object data)
        {
            Data = data;
        }

        public virtual void CurrentFocused(bool isFocused)
        {
        }

        public virtual void OnClick()
        {
            if (OnClickEvent != null)
            {
                OnClickEvent(this, EventArgs.Empty);
            }
        }
    }
}
