/*
 * Shows an image as a page being turned. UIOpen moves the front page toward the world origin,
 * LateUpdate folds the mask and gradient to follow it, and UIClose moves it back to where Awake
 * found it. A 4-second Invoke closes it on its own, and the back button can close it sooner.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIBluePrintEffect : UIObjectBase
{
    public GameObject goBlocker;

    [SerializeField]
    private Transform _Front;
    [SerializeField]
    private Transform _Back;
    [SerializeField]
    private Transform _GradOutter;
    [SerializeField]
    private Transform _BackMask;

    [SerializeField]
    private Image imageBack;
    [SerializeField]
    private Image imageFront;

    private const float OpenTweenTime = 2.0f;
    private const float CloseTweenTime = 1.0f;
    private const float AutoCloseTime = 4.0f;

    private Vector3 _originPos;

    public override void Awake()
    {
        base.Awake();

        _originPos = _Front.position;
    }


    void LateUpdate()
    {
        _Back.position = Vector3.zero;
        _Back.eulerAngles = Vector3.zero;

        Vector3 vDir = _Front.localPosition;

        // This is the angle of the front page's local offset, in degrees. Only values strictly
        // between 0 and 90 are handled, so positions on an axis or outside that quadrant leave the
        // pieces unchanged.
        float frontAngle = Mathf.Atan2(vDir.y, vDir.x) * 180 / Mathf.PI;

        if (!(frontAngle > 0 && frontAngle < 90))
        {
            return;
        }

        // Example: front at local (1, 1) gives 45°, so pageAngle is -90, the mask is rotated -45
        // and the gradient 45, both halfway between back and front.
        float pageAngle = ((90 - frontAngle) * -2);

        _Front.eulerAngles = new Vector3(0, 0, pageAngle);

        _BackMask.position = (_Back.position + _Front.position) * 0.5f;
        _BackMask.eulerAngles = new Vector3(0, 0, pageAngle * 0.5f);

        _GradOutter.position = _BackMask.position;
        _GradOutter.eulerAngles = new Vector3(0, 0, pageAngle * 0.5f + 90);

        _Back.position = Vector3.zero;
        _Back.eulerAngles = Vector3.zero;
    }

    public void SetImage(Sprite front)
    {
        imageBack.sprite = front;
    }

    public override void UIOpen()
    {
        goBlocker.SetActive(true);
        this.gameObject.SetActive(true);

        _Front.DOKill();
        _Front.DOMove(Vector3.zero, OpenTweenTime);

        //단축키 등록
        RegisterCloseButtonEvent(UIClose);

        Invoke("UIClose", AutoCloseTime);
        UILobbyMain.Instance.HideObjects();
    }

    public override void UIClose()
    {
        // Cancels the pending auto-close so a manual close is not followed by a second one.
        CancelInvoke();

        //단축키 제거
        RemoveCloseButtonEvent();

        _Front.DOKill();
        _Front.DOMove(_originPos, CloseTweenTime).OnComplete(() =>
        {
            this.gameObject.SetActive(false);
            goBlocker.SetActive(false);
            UILobbyMain.Instance.ShowObjects();
        });
    }
}
