/*
 * Lobby controller that slides the top and bottom bars out of view or back with DOTween, turns
 * lobby buttons off once hidden and on again once shown, refreshes the top counters, and sends
 * button presses to popups. A static Instance points to the lobby that ran Awake most recently.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using NorlaNex.Popup;
using UniRx;

public class UILobbyMain : MonoBehaviour
{
    /// <summary>
    /// Holds the latest hide or show sequence; each call replaces it.
    /// </summary>
    Sequence inSequence;

    [SerializeField]
    RectTransform topObjects;
    [SerializeField]
    RectTransform bottomObjects;

    [SerializeField]
    Button[] buttons;

    [SerializeField]
    UITopUIGroupInfo topUIGroupInfo;

    [SerializeField]
    UIBluePrintEffect bluePrintEffect;

    /// <summary>
    /// The top bar moves up by this amount, and the bottom bar moves down by it plus 60, so 240
    /// units.
    /// </summary>
    const float MoveSize = 180f;
    const float TweenDuration = 0.5f;

    public static UILobbyMain Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void HideObjects()
    {
        
        // Both tweens start at time 0, so the bars move together over 0.5s; OnComplete is set on
        // the sequence, so buttons turn off only after the slide ends.
        inSequence = DOTween.Sequence();
        inSequence.Append(topObjects.DOLocalMoveY(MoveSize, TweenDuration));
        inSequence.Insert(0, bottomObjects.DOLocalMoveY(-MoveSize-60f, TweenDuration)).OnComplete(OnCompleteHideTween);
    }

    public void ShowObjects()
    {
        // Bars return to local Y 0, and buttons come back only when the tween finishes, while the
        // counters refresh at once.
        inSequence = DOTween.Sequence();
        inSequence.Append(topObjects.DOLocalMoveY(0, TweenDuration));
        inSequence.Insert(0, bottomObjects.DOLocalMoveY(0, TweenDuration)).OnComplete(OnCompleteSwhoTween);
        UpdateUIInfo();
    }

    void OnCompleteHideTween()
    {
        DisableColliders();
           
    }

    void OnCompleteSwhoTween()
    {
        EnableColliders();
        
    }

    /// <summary>
    /// Turning the Button component off stops it from reacting to clicks; a null array or null
    /// slots are skipped.
    /// </summary>
    void EnableColliders()
    {
        if (buttons == null)
            return;
        
        for (int i = 0; i < buttons.Length; i++)
        {
            Button btn = buttons[i];
            if (btn != null)
            {
                btn.enabled = true;
            }
        }
    }

    void DisableColliders()
    {
        if (buttons == null)
            return;
        
        for (int i = 0; i < buttons.Length; i++)
        {
            Button btn = buttons[i];
            if (btn != null)
            {
                btn.enabled = false;
            }
        }
    }

    public void UpdateUIInfo()
    {
        topUIGroupInfo.UpdateInfo();
    }

    #region 버튼 동작
    public void OnOptionButton()
    {       
        var popup = PopupManager.Instance.ShowPopup(PopupLibrary.Instance.OptionPopup, true).GetComponent<OptionPopup>();
    }

    /// <summary>
    /// When offline it shows the connection-lost popup; if IAP is not ready it starts
    /// initialization and returns, so the store opens only on a later tap once IAP is ready.
    /// </summary>
    public void OnOpenJewelShop()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupManager.Instance.ShowPopup(PopupLibrary.Instance.PopUpConnectionLost, true);
            return;
        }

        if(!Singleton<IAPManager>.Instance.IsReady)
        {
            Singleton<IAPManager>.Instance.Initialize();
            return;
        }

        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.PopUpJewelStore, true);
    }

    public void OnShowBluePrint()
    {
        bluePrintEffect.UIOpen();
    }
    #endregion
}
