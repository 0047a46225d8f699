/*
 * Popup that ignores the back button and has no transition animation: showing just enables
 * colliders and marks it played in, and hiding disables colliders and returns an empty sequence
 * that restores its start position on completion.
 */
using UnityEngine;
using DG.Tweening;

namespace NorlaNex.Popup
{
    public class FullScreenPopup : DefaultPopup
    {
        public override bool IgnoreBackButton()
        {
            return true;
        }

        public override void PlayPopupInAnimation()
        {
            EnableColliders();
            PlayedIn();
        }

        public override Sequence PlayPopupOutAnimation()
        {
            DisableColliders();
            Sequence sequence = DOTween.Sequence();
            sequence.OnComplete(ReturnToStartPosition);

            return sequence;
        }
    }
}
