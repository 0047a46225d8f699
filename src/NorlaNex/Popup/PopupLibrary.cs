/*
 * Scene-wide holder of popup prefabs and the shared dimming background, reached through a static
 * Instance set in Awake and cleared in OnDestroy. The show and hide methods keep a logical on or
 * off flag that turns repeated calls into no-ops, and one fade tween at a time, killing a running
 * fade before starting another.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace NorlaNex.Popup
{
    public class PopupLibrary : MonoBehaviour
    {
        public static PopupLibrary Instance { get; private set; }

        public Image PopupBackground;
        public GameObject ExitPopup;
        public GameObject ErrorPopup;

        public GameObject EpisodeRewardPopup;
        public GameObject LevelStartPopup;
        public GameObject OptionPopup;
        public GameObject BonusLifePopup;

        public GameObject LevelStartSlidePopUp;
        public GameObject IngameOptionPopUp;
        public GameObject LevelFailSlidePopup;
        public GameObject IngameQuitPopUp;
        public GameObject LevelSuccessSlidePopUp;

        public GameObject PopUpJewelStore;
        public GameObject PopUpItemStore;
        public GameObject PopUpStaterPack;
        public GameObject PopUpIngameItemRewardAD;
        public GameObject PopUpIngameMoveRewardAD;
        public GameObject PopUpConnectionLost;

        /// <summary>
        /// Set back to null when a fade completes, so a non-null playing tween means a fade is
        /// partway through.
        /// </summary>
        private Tween _backgroundFadeTween;

        /// <summary>
        /// Flips as soon as a show or hide starts, before any fade ends.
        /// </summary>
        private bool _isBackgroundActive;

        public void Awake()
        {
            Instance = this;
        }

		private void OnDestroy()
		{
            Instance = null;
        }

		public void ShowPopupBackgroundFast()
        {
            if (_isBackgroundActive)
            {
                return;
            }

            _isBackgroundActive = true;

            if (_backgroundFadeTween != null && _backgroundFadeTween.IsPlaying())
            {
                _backgroundFadeTween.Kill();
            }

            PopupBackground.enabled = true;
            // Jumps straight to 80 percent black with no tween.
            PopupBackground.color = new Color(0f, 0f, 0f, 0.8f);
        }

        public void ShowPopupBackground(bool lighter = false, float duration = 0.3f, float delay = 0f)
        {
            if (_isBackgroundActive)
            {
                return;
            }

            _isBackgroundActive = true;

            if (_backgroundFadeTween != null && _backgroundFadeTween.IsPlaying())
            {
                _backgroundFadeTween.Kill();
            }
            else
            {
                // Starts from transparent only when no fade was running; after a fade is killed,
                // the new fade continues from whatever color it reached.
                PopupBackground.color = new Color(0f, 0f, 0f, 0f);
            }

            PopupBackground.enabled = true;
            // Fades to alpha 0.2 when lighter, otherwise 0.8, over duration seconds after delay,
            // 0.3 and 0 by default.
            _backgroundFadeTween = PopupBackground.DOColor(new Color(0f, 0f, 0f, lighter ? 0.2f : 0.8f), duration)
                .SetDelay(delay).OnComplete(() =>
                {
                    _backgroundFadeTween = null;
                });
        }

        public void HidePopupBackground()
        {
            if (!_isBackgroundActive)
            {
                return;
            }

            _isBackgroundActive = false;

            if (_backgroundFadeTween != null && _backgroundFadeTween.IsPlaying())
            {
                _backgroundFadeTween.Kill();
            }
            // The image is disabled only when this 0.25 second fade completes, so a show that
            // kills it first leaves the image enabled.
            _backgroundFadeTween = PopupBackground.DOColor(new Color(0f, 0f, 0f, 0f), 0.25f);
            _backgroundFadeTween.OnComplete(() =>
            {
                PopupBackground.enabled = false;
                _backgroundFadeTween = null;
            });
        }
    }
}
