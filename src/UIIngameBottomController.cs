/*
 * Bottom in-game bar. It forwards level start to each of its item slots and plays a bounce
 * scale-in. The pause and level-finish handlers have empty bodies.
 */
using NorlaNex.Popup;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIIngameBottomController : MonoBehaviour
{
    [SerializeField] private UIHardItem[] uIHardItems;
    [SerializeField] private GameObject btnPause;
    
    private void Start()
    {
    }
    public void LevelStart()
    {

        for (int i = 0; i < uIHardItems.Length; i++)
        {
            uIHardItems[i].LevelStart();
        }
        
    }

    public void ShowTween()
    {
        // Scales to full size over one second with a bounce. The starting scale comes from
        // whatever it was before.
        transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutBounce);
    }

    public void BtnPauseHandler()
    {
    }

    public void LevelFinish()
    {
    }
}
