/*
 * Lays out cover-flow cells from each cell's fractional offset from the focused index. Cells slide
 * horizontally in proportion to screen width, shrink as they move away from the centre, and get no
 * rotation.
 */
using System;
using UnityEngine;

namespace CoverFlow
{
    public class CoverFlowLayout : CollectionViewLayoutBase
    {
        [SerializeField] private float sideGaps = 0.2f;
        [SerializeField] private float centralGap = 0.3f;

        [SerializeField] private float sideAngles;
        [SerializeField] private float sideScale = 0.8f;
        [SerializeField] private float centralScale = 1f;
        [SerializeField] private bool wrap;

        /// <summary>
        /// Passes the serialized wrap flag through to the base layout.
        /// </summary>
        public override bool IndexWrap
        {
            get { return wrap; }
        }


        protected override Vector3 EulerAngle(float indexOffset, int cellIndex)
        {
            return Vector3.zero;
        }

        protected override Vector3 Position(float indexOffset, int cellIndex)
        {
            return new Vector3(TranslationX(indexOffset), 0, 0);
        }

        protected override Vector3 Scale(float indexOffset, int cellIndex)
        {
            return Vector3.one * Scaling(indexOffset);
        }

        /// <summary>
        /// A cell one or more indices away takes sideScale. Closer in, the distance is capped at
        /// sideScale and the scale rises linearly toward the centre. With the defaults, offset 0
        /// gives 1 + 0.2 * 0.8 = 1.16, offset 0.5 gives 1.06, and 0.8 up to just under 1 gives 1.0.
        /// </summary>
        private float Scaling(float indexOffset)
        {
            if (indexOffset >= 1 || indexOffset <= -1)
            {
                return sideScale;
            }

            float offset = Math.Abs(indexOffset);
            if (offset > sideScale)
            {
                offset = sideScale;
            }

            return centralScale + (centralScale - sideScale) * (sideScale - offset);
        }


        /// <summary>
        /// Offset is measured in screen widths. With the defaults, offset 0 sits at 0.3 of the
        /// width and offset 1 at 0.5, so each index step moves sideGaps widths.
        /// </summary>
        private float TranslationX(float indexOffset)
        {
            return (indexOffset * sideGaps + centralGap) * Screen.width;
        }
    }
}
