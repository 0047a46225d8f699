using DG.Tweening;
using UnityEngine;

namespace NorlaNex.Popup
{
    /// <summary>
    /// A popup that waits at startPos, grows from nothing while moving to the centre, and shrinks
    /// back out to startPos. Its colliders are off while it is not fully in, so its buttons can't
    /// be pressed.
    /// </summary>
    public class SimplePopup : PopupBase
    {
        protected TLog myLog;

        // 팝업이 들어오기 전과 나간 뒤에 있는 위치 (기본은 프리팹 위치)
        public Vector3 startPos;

        private const float IN_DURATION = 0.3f;
        private const float OUT_DURATION = 0.2f;

        private Sequence inSequence;

        public virtual void Awake()
        {
            myLog = new TLog(GetType().ToString(), true);
            startPos = transform.localPosition;
        }

        public override void PopupCreated()
        {
            base.PopupCreated();
            FrameCreated = Time.frameCount;

            DisableColliders();
            ReturnToStartPosition();
        }

        public override void PlayPopupInAnimation()
        {
            DisableColliders();
            KillIn();
            transform.localScale = Vector3.zero;

            inSequence = DOTween.Sequence();
            inSequence.Append(transform.DOScale(1f, IN_DURATION).SetEase(Ease.OutCubic));
            inSequence.Insert(0f, transform.DOLocalMove(Vector3.zero, IN_DURATION));
            inSequence.AppendCallback(EnableColliders);
            inSequence.AppendCallback(PlayedIn);
        }

        /// <summary>
        /// Shrinks to nothing, then goes back to startPos, where it waits hidden until it plays in
        /// again or is destroyed.
        /// </summary>
        public override Sequence PlayPopupOutAnimation()
        {
            DisableColliders();
            KillIn();

            // PopupManager sets its own OnComplete on the returned sequence, so the return to the
            // start position is a callback inside it.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(0f, OUT_DURATION).SetEase(Ease.InBack));
            sequence.AppendCallback(ReturnToStartPosition);
            return sequence;
        }

        /// <summary>
        /// Out at once, for a popup replaced in the frame it was created; its scale is left alone so
        /// a subclass's own in animation still shows it.
        /// </summary>
        public override void PlayPopupOutFast()
        {
            DisableColliders();
            KillIn();
            ReturnToStartPosition();
        }

        /// <summary>
        /// Called once the popup is fully in; leaves it at the centre at full size.
        /// </summary>
        protected virtual void PlayedIn()
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
        }

        public void ReturnToStartPosition()
        {
            transform.localPosition = startPos;
        }

        public void EnableColliders()
        {
            SetColliders(true);
        }

        public void DisableColliders()
        {
            SetColliders(false);
        }

        private void SetColliders(bool on)
        {
            foreach (Collider2D col in GetComponentsInChildren<Collider2D>(true))
            {
                col.enabled = on;
            }
        }

        // A popup sent out while still coming in must not finish coming in afterwards.
        private void KillIn()
        {
            if (inSequence != null)
            {
                inSequence.Kill();
                inSequence = null;
            }
        }
    }
}
