/*
 * Abstract popup driven by PopupManager: subclasses supply the in animation, a fast hide, and an
 * out animation whose returned Sequence the manager chains further steps onto. PopupCreated wires
 * the close button to Close, which unwires it and asks the manager to close this popup; the
 * manager does so only if it is the current one.
 */
using DG.Tweening;

namespace NorlaNex.Popup
{
    public abstract class PopupBase : UIObject
    {
        public int FrameCreated { get; protected set; }
        public abstract void PlayPopupInAnimation();

        public abstract Sequence PlayPopupOutAnimation();
        public abstract void PlayPopupOutFast();

        public virtual void OnPopupClosed() { }

        public virtual void Close()
        {
            RemoveCloseButtonEvent();
            PopupManager.Instance.ClosePopup(this);
        }

        public virtual void PopupCreated()
        {
            RegisterCloseButtonEvent(Close);
        }

        public virtual void HideSelf()
        {
            gameObject.SetActive(false);
        }

        public virtual void ShowSelf()
        {
            gameObject.SetActive(true);
        }

		public virtual bool IgnoreBackButton()
		{
            return false;
		}
	}
}
