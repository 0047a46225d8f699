/*
 * Shows the level-clear banner and dispatches COMPLETE once it is gone. Play picks the super-clear
 * variant when moveCount is 0 or below, and the normal one otherwise. The normal path slides the
 * object from y=800 to 0 in 0.5 s, waits 1 s, then slides it to -800 in 0.5 s, for 2 s in all. The
 * super path shows the banner and the blocker at the origin for 2.5 s. Both paths hide their
 * banner and the object before dispatching, so listeners get COMPLETE with the effect already
 * hidden.
 */
using DG.Tweening;
using NorlaNex;
using System;
using UniRx;
using UnityEngine;

public class LevelClearTextEffect : EventDispatcher
{
    [SerializeField] GameObject NormalClear;
    [SerializeField] GameObject SuperClear;
    [SerializeField] GameObject Blocker;

    void Awake()
    {
        NormalClear.SetActive(false);
        SuperClear.SetActive(false);
    }

	public void Play()
	{
        this.gameObject.SetActive(true);

        if (Singleton<IngameDataStorage>.Instance.moveCount.Value > 0)
        {
            PlayNormalClear();
        }
        else
        {
            PlaySuperClear();
        }
    }

    public void PlayNormalClear()
    {
        NormalClear.SetActive(true);

        this.transform.localPosition = new Vector3(0, 800);

        var seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMoveY(0, 0.5f));
        seq.Append(transform.DOLocalMoveY(-800, 0.5f).SetDelay(1f));

        seq.OnComplete(()=> { this.gameObject.SetActive(false);
            NormalClear.SetActive(false);

            DispatchEvent(COMPLETE);

        });
    }

	public void PlaySuperClear()
	{
        Blocker.SetActive(true);
        SuperClear.SetActive(true);

        this.transform.localPosition = Vector3.zero;

        // AddTo(this) ties the timer to this component, so the COMPLETE callback is dropped if the
        // component is destroyed first.
        Observable.Timer(System.TimeSpan.FromSeconds(2.5))
        .Subscribe(__ => { 
            this.gameObject.SetActive(false);
            SuperClear.SetActive(false);
            Blocker.SetActive(false);
            DispatchEvent(COMPLETE);
        }).AddTo(this);
    }
}
