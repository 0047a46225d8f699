/*
 * Plays staged open and close animations on up to six optional popup parts with coroutines and
 * DOTween, then calls back. Every part is null-checked, so any subset may be assigned. Both entry
 * points use StartCoroutine, so this GameObject must be active when they are called.
 */
using System;
using System.Collections;

using DG.Tweening;

using UnityEngine;

public class PopupTween : MonoBehaviour
{
    public GameObject MainBG;
    public GameObject UITop;
    public GameObject UiMid;
    public GameObject UIBot;
    public GameObject CharFemale;
    public GameObject CharMale;

    /// <summary>
    /// 팝업 열릴 떄 연출처리
    /// </summary>
    /// <param name="callback">연출이 끝나고 호출</param>
    public void ShowPopup(Action callback)
    {
        StartCoroutine(ShowTweenStart(callback));
    }

    /// <summary>
    /// 팝업 닫힐 때 연출처리
    /// </summary>
    /// <param name="callback">연출이 끝나고 호출(GameObject를 Disable 시킬 것)</param>
    public void ClosePopup(Action callback)
    {
        StartCoroutine(ShowTweenClose(callback));
    }

    private IEnumerator ShowTweenStart(Action callback)
    {
        // Start state: the background is squashed to a thin horizontal strip, the three UI blocks
        // are shrunk to 1%, and both characters sit below at y -755.
        if (MainBG != null) MainBG.transform.localScale = new Vector3(1, 0.025f, 0.1f);
        if (UITop != null) UITop.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        if (UiMid != null) UiMid.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        if (UIBot != null) UIBot.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        if (MainBG != null) MainBG.transform.DOScale(1f, 0.15f).SetEase(Ease.Linear);
        if (CharFemale != null) CharFemale.transform.localPosition = new Vector3(-608f, -755f, 0.1f);
        if (CharMale != null) CharMale.transform.localPosition = new Vector3(642f, -755f, 0.1f);

        // The 0.2s wait lets the 0.15s background grow finish before the blocks appear.
        yield return new WaitForSeconds(0.2f);

        if (UITop != null) UITop.SetActive(true);
        if (UiMid != null) UiMid.SetActive(true);
        if (UIBot != null) UIBot.SetActive(true);
        if (CharFemale != null) CharFemale.SetActive(true);
        if (CharMale != null) CharMale.SetActive(true);

        if (UITop != null) UITop.transform.localScale = new Vector3(1f, 0.025f, 0.1f);
        if (UITop != null) UITop.transform.DOScale(1f, 0.08f).SetEase(Ease.Linear);
        if (CharFemale != null) CharFemale.transform.DOLocalMoveY(425f, 0.4f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.08f);
        // The male character starts 0.08s after the female and rises to y 490, against her 425.
        if (CharMale != null) CharMale.transform.DOLocalMoveY(490f, 0.4f).SetEase(Ease.OutCirc);

        yield return new WaitForSeconds(0.05f);

        if (UiMid != null) UiMid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);

        yield return new WaitForSeconds(0.05f);

        // The callback fires right after this, about 0.38s in (0.2 + 0.08 + 0.05 + 0.05), while
        // the character slides and both bounce scales are still running.
        if (UIBot != null) UIBot.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);


        //End
        callback?.Invoke();
    }

    private IEnumerator ShowTweenClose(Action callback)
    {
        if (UITop != null) UITop.SetActive(false);
        if (UiMid != null) UiMid.SetActive(false);
        if (UIBot != null) UIBot.SetActive(false);
        if (CharFemale != null) CharFemale.SetActive(false);
        if (CharMale != null) CharMale.SetActive(false);
        // All parts vanish at once; only the background shrinks vertically, over 0.2s.
        if (MainBG != null) MainBG.transform.DOScaleY(0f, 0.2f).SetEase(Ease.InBack);        
        // The callback runs one frame later, before the 0.2s shrink has ended.
        yield return null;

        callback?.Invoke();
    }
}
