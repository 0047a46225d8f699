/*
 * Keeps the life display in step with LifeSystem by polling it every 0.05 seconds from a coroutine
 * started in Start. The coroutine runs until its GameObject is deactivated or destroyed. Each tick
 * picks one of three layouts: the unlimited-life countdown first, then the full-lives count,
 * otherwise the regeneration countdown with the current count. The add-life button, which opens
 * the bonus life popup, is shown only when no lives are left.
 */
using NorlaNex.Popup;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILifeTimer : MonoBehaviour
{
    [SerializeField]
    Text textLifeCount;
    [SerializeField]
    Text textTime;
    [SerializeField]
    Button addLifeButton;
    [SerializeField]
    GameObject addLifeButtonObject;
    [SerializeField]
    GameObject unlimitedIcon;

    void Start()
    {
        StartCoroutine(CoTimer());
    }

    IEnumerator CoTimer()
    {
        // One WaitForSeconds instance is reused, so the loop allocates nothing per tick.
        WaitForSeconds wait = new WaitForSeconds(0.05f);
        while (true)
        {
            // Unlimited life takes precedence even when lives are full.
            if(Singleton<LifeSystem>.Instance.UnlimitedLifeTimeLeft > 0)
            {
                UIShowUnlimitedLife();
            }
            else if(Singleton<LifeSystem>.Instance.CurrentLifeCount >= DefineValues.MAX_LIFE)
            {
                UIShowMaxLife();
            }
            else
            {
                UIShowTimeCounter();
            }

            yield return wait;
        }
    }

    void UIShowUnlimitedLife()
    {
        textTime.enabled = true;
        textTime.text = GlobalFunctions.GetTimeString(Singleton<LifeSystem>.Instance.UnlimitedLifeTimeLeft);
        textLifeCount.gameObject.SetActive(false);
        addLifeButtonObject.SetActive(false);
        addLifeButton.enabled = false;
        unlimitedIcon.SetActive(true);
    }

    void UIShowTimeCounter()
    {
        textTime.enabled = true;
        textTime.text = GlobalFunctions.GetTimeString(Singleton<LifeSystem>.Instance.LifeRemainSec);
        textLifeCount.gameObject.SetActive(true);
        unlimitedIcon.SetActive(false);

        textLifeCount.text = Singleton<LifeSystem>.Instance.CurrentLifeCount.ToString();

        // The add-life button is offered only at exactly zero lives.
        if(Singleton<LifeSystem>.Instance.CurrentLifeCount == 0)
        {
            addLifeButtonObject.SetActive(true);
            addLifeButton.enabled = true;
        }
        else
        {
            addLifeButtonObject.SetActive(false);
            addLifeButton.enabled = false;
        }
    }

    void UIShowMaxLife()
    {
        // At full lives no countdown is shown.
        textTime.enabled = false;
        textLifeCount.text = Singleton<LifeSystem>.Instance.CurrentLifeCount.ToString();
        textLifeCount.gameObject.SetActive(true);
        unlimitedIcon.SetActive(false);
        addLifeButtonObject.SetActive(false);
        addLifeButton.enabled = false;
    }

    public void OnAddLifeButton()
    {
        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.BonusLifePopup, true, false, false, null, true);
    }
}
