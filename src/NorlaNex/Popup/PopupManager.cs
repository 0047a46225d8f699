/*
 * Keeps one current popup on screen and a stack of others waiting to return. ShowPopup creates the
 * popup under the PopupLibrary object and then either defers it onto the stack or animates the
 * current popup out, pushes it, and makes the new one current. ClosePopup accepts only the current
 * popup; when its out animation completes, it is destroyed and the top of the stack is brought
 * back with the background. AreThereActivePopups goes false only when the stack is empty and
 * nothing is current.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using NorlaNex.Pooling;
using UnityEngine;

namespace NorlaNex.Popup
{
    public class PopupManager
    {
        /// <summary>
        /// Holds both popups displaced by a newer one and deferred popups not yet shown; the top is
        /// the next to reappear.
        /// </summary>
        private readonly Stack<PopupBase> _popups = new Stack<PopupBase>();
        
        private PopupBase _currentPopup = null;

        private static PopupManager _instance = null;
        public bool AreThereActivePopups;
        private TLog myLog;

        /// <summary>
        /// Created on first access; being a plain class held in a static field, it needs no scene
        /// object and survives scene changes.
        /// </summary>
        public static PopupManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PopupManager();
                    _instance.myLog = new TLog("PopupManager");
                }

                return _instance;
            }
        }

        public PopupBase GetActivePopup()
        {
            return _currentPopup;
        }

        /// <summary>
        /// Shows the popup.
        /// </summary>
        /// <returns>The popup.</returns>
        /// <param name="popupPrefab">Popup prefab.</param>
        /// <param name="showAfterActiveIsClosed">Show after active is closed.</param>
        /// <param name="showLighterBackground">Show background as light.</param>
        /// <param name="readFromPool">Read from pool.</param>
        public GameObject ShowPopup(GameObject popupPrefab, bool showAfterActiveIsClosed = false, bool showLighterBackground = false, bool readFromPool = false, Action<PopupBase> runBeforePlayIn = null, bool showDarkBackground = true)
        {
            AudioController.Play("PopupOpen");

            if (showDarkBackground)
            {
                // The library ignores this call when the background is already active, so a second
                // popup keeps the first one's shade.
                PopupLibrary.Instance.ShowPopupBackground(showLighterBackground, delay: 0f);
            }

			AreThereActivePopups = true;
			Sequence hidePreviousTween = null;

            var newPopup = readFromPool
                ? popupPrefab.Spawn(Vector3.zero, PopupLibrary.Instance.transform)
                : UnityEngine.Object.Instantiate(popupPrefab, PopupLibrary.Instance.transform);

            var popup = newPopup.GetComponent<PopupBase>();
            // Runs for deferred popups too, so their close button is wired before they are shown.
            popup.PopupCreated();

            // With a current popup and the flag set, the new popup is pushed without being made
            // current or played in; it plays in only when it is popped after a close.
            if (_currentPopup != null & showAfterActiveIsClosed)
            {
                _popups.Push(popup);
                return newPopup;
            }


            if (_currentPopup != null)
            {
                // A popup created in this same frame is hidden with PlayPopupOutFast, which
                // returns no tween, so the new popup plays in at once.
                if (_currentPopup.FrameCreated == Time.frameCount)
                {
                    _currentPopup.PlayPopupOutFast();
                }
                else
                {
                    hidePreviousTween = _currentPopup.PlayPopupOutAnimation();
                }

                _popups.Push(_currentPopup);
            }

            _currentPopup = popup;
            if (runBeforePlayIn != null)
            {
                // Runs after the new popup has become current but before its in animation starts.
                runBeforePlayIn(_currentPopup);
            }

            if (hidePreviousTween == null)
            {
                _currentPopup.PlayPopupInAnimation();
            }
            else
            {
                // The new popup plays in only after the previous one has finished animating out, and
                // only if it is still the current one.
                hidePreviousTween.OnComplete(() =>
                {
                    if (_currentPopup == popup) popup.PlayPopupInAnimation();
                });
            }
            return newPopup;
        }

        public void ClosePopup(PopupBase popup)
        {
            AudioController.Play("PopupClose");

            if (popup != null && _currentPopup == popup)
            {
                KillPopup(popup);
            }
            else
            {
                myLog.LogError("Can't close popup! Not latest popup.");
            }
        }

        private void KillPopup(PopupBase popup)
        {
            Sequence killTween = popup.PlayPopupOutAnimation();
            // Cleared before the animation ends, so a popup shown in the meantime becomes current
            // instead of pushing the closing one.
            _currentPopup = null;

            killTween.OnComplete(() =>
            {
                if (_popups.Count <= 0 && _currentPopup == null)
                {
                    AreThereActivePopups = false;
                }

                // The background is hidden on every close unless a popup was shown during the
                // animation, and shown again below if another popup is popped.
                if (_currentPopup == null) PopupLibrary.Instance.HidePopupBackground();
                popup.OnPopupClosed();
                UnityEngine.Object.Destroy(popup.gameObject);
                if (_currentPopup == null && AreThereActivePopups && _popups.Count > 0)
                {
                    // Example: closing B over a stacked A first hides the background, then this
                    // call finds it inactive and fades it back to 0.8 while A plays in.
                    _currentPopup = _popups.Pop();
                    PopupLibrary.Instance.ShowPopupBackground();
                    _currentPopup.PlayPopupInAnimation();
                }
            });
        }

        /// <summary>
        /// Destroys only waiting popups, leaving the current one on screen, yet still hides the
        /// background; the flag stays true while a popup is current.
        /// </summary>
        public void ClearStackWithoutAnimation()
        {
            while (_popups.Count > 0)
            {
                var popup = _popups.Pop();
                if (popup != null)
                {
                    UnityEngine.Object.Destroy(popup.gameObject);
                }
            }

            if (PopupLibrary.Instance != null) PopupLibrary.Instance.HidePopupBackground();

            if (_currentPopup != null) return;

            AreThereActivePopups = false;
        }

        /// <summary>
        /// Clears all.
        /// </summary>
        public void ClearAll()
        {
            while (_popups.Count > 0)
            {
                var popup = _popups.Pop();
                if (popup != null)
                {
                    UnityEngine.Object.Destroy(popup.gameObject);
                }
            }

            if (PopupLibrary.Instance != null) PopupLibrary.Instance.HidePopupBackground();
            if (_currentPopup != null)
            {
                // Destroyed without its out animation or OnPopupClosed.
                UnityEngine.Object.Destroy(_currentPopup.gameObject);
                _currentPopup = null;
            }

            Reset();
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        private void Reset()
        {
            _currentPopup = null;
            _popups.Clear();
            AreThereActivePopups = false;
        }
    }
}
