using UnityEngine;

namespace CoverFlow
{
    /// <summary>
    /// Places a cell from its offset to the focus (0 = centred, 1 = one step right, -1 one step
    /// left). Subclasses give the angle, position and scale for an offset.
    /// </summary>
    public class CollectionViewLayoutBase : MonoBehaviour
    {
        public virtual bool IndexWrap
        {
            get { return false; }
        }

        public void ApplyLayout(Transform cell, float indexOffset, int cellIndex)
        {
            cell.localEulerAngles = EulerAngle(indexOffset, cellIndex);
            cell.localPosition = Position(indexOffset, cellIndex);
            cell.localScale = Scale(indexOffset, cellIndex);
        }

        protected virtual Vector3 EulerAngle(float indexOffset, int cellIndex)
        {
            return Vector3.zero;
        }

        protected virtual Vector3 Position(float indexOffset, int cellIndex)
        {
            return Vector3.zero;
        }

        protected virtual Vector3 Scale(float indexOffset, int cellIndex)
        {
            return Vector3.one;
        }
    }
}
