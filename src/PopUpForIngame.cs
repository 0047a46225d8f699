/*
 * Base class for in-game popups that slide vertically. PopupCreated disables colliders and parks
 * the popup above the screen using its rect height. PlayPopupInAnimation slides it to the centre
 * in 0.5 s with OutCubic easing and re-enables colliders when the slide ends.
 * PlayPopupOutAnimation returns a 0.4 s slide to the mirrored position below the screen.
 * Subclasses inherit the optional close-button wiring and these animations; several of them
 * override or call Close.
 */
using DG.Tweening;
using NorlaNex;
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.UI;

public class PopUpForIngame : DefaultPopup
{
    #region 내부 변수들

    //-------------------------------------
    //	내부 Path
    //-------------------------------------
    //-------------------------------------
    //	내부 클래스
    //-------------------------------------
    //-------------------------------------
    //	Enum 변수들
    //-------------------------------------
    //-------------------------------------
    //	대체 변수들
    //-------------------------------------
    //-------------------------------------
    //		External 연결
    //-------------------------------------
    //-------------------------------------
    //private 변수들
    //-------------------------------------
    public static bool ISPOPUP;

    #endregion

    #region inspector References

    //-------------------------------------
    //		외부 참조 변수
    //-------------------------------------
    //-------------------------------------
    //		내부 참조 변수
    //-------------------------------------
    [SerializeField] Button btnClose;
    /// <summary>
    /// Set in PopupCreated and read by PlayPopupOutAnimation, so the out animation's offset depends
    /// on PopupCreated having run first.
    /// </summary>
    protected Rect _rect;

    //-------------------------------------
    //		내부 참조 UI
    //-------------------------------------

    #endregion

    #region Protected Overrides

    //-------------------------------------
    //		Initialize
    //-------------------------------------
    public override void Awake()
    {
        gameObject.SetActive(true);

        // The close button is optional. When it is assigned, it calls Close, which subclasses such
        // as PopUpIngameItemShop override.
        if (GameObjectUtil.ISNotNull(btnClose))
            btnClose.onClick.AddListener(Close);
    }

    public override void PopupCreated()
    {
        myLog = new TLog(GetType().ToString(), true);

        base.PopupCreated();
        FrameCreated = Time.frameCount;

        // Colliders stay off until the slide-in's OnComplete, so input cannot reach the popup
        // while it moves in.
        DisableColliders();

        _rect = this.gameObject.GetComponent<RectTransform>().rect;
        // Start height is half the rect above Screen.height. For example, Screen.height 1920 and a
        // rect height of 600 give y = 1920 + 300 = 2220, with z = 1.
        this.gameObject.transform.localPosition = new Vector3(0, Screen.height + _rect.height / 2, 1);
    }

    public override void PlayPopupInAnimation()
    {
        transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f)
               .SetEase(Ease.OutCubic).OnComplete(EnableColliders);
    }

    public override Sequence PlayPopupOutAnimation()
    {
        // Mirrors the start offset to a negative y. The sequence is returned rather than finished
        // here, so the caller controls what follows it.
        var height = Screen.height + _rect.height * 0.5f;
        var pos = new Vector3(0, -height, 1);

        Sequence disappearSequence = DOTween.Sequence();
        disappearSequence.Append(transform
                              .DOLocalMove(pos, 0.4f));

        return disappearSequence;
    }

    //-------------------------------------
    //		로비에서 뒤로가기
    //-------------------------------------
    public override void OnPopupClosed()
    {
        base.OnPopupClosed();
    }
    //-------------------------------------
    //		애니메이션
    //-------------------------------------

    #endregion

    #region Public 함수들
    //-------------------------------------
    //		GameManager 참조 
    //-------------------------------------
    #endregion

    #region Private 함수들

    #endregion

    #region 콜백 함수들
    #endregion

    #region 코루틴
    #endregion
}
