/*
 * Plays a cutscene made of speaking lines between two sliding cover bars. UIOpen hides the lobby
 * and slides the bars in over one second. When they finish, it shows the first line through the
 * shared UICharacterSpeaking panel. Each click advances one line once that panel's intro is done.
 * A click after the last line calls UIClose, which slides the bars out. At the end of that slide
 * it clears isPlaying and runs the oldest action that AddNextOrPlay queued while the cutscene was
 * playing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using NorlaNex;
using NorlaNex.Pooling;
public class UICutscene : UIObjectBase
{
    [SerializeField]
    Image blocker;

    readonly int CoverMoveSize = 150;
    [SerializeField]
    Transform topBlocker;
    [SerializeField]
    Transform bottomBlocker;

    [SerializeField]
    UICharacterSpeaking uiCharacterSpeaking;

    Sequence inSequence = null;

    CutsceneDataContainer cutsceneInfo = null;

    /// <summary>
    /// Index of the next script line to show, not the one on screen. It is incremented right after
    /// each SetInfo.
    /// </summary>
    int nCurrentCutsceneIdx = 0;

    bool isPlaying = false;
    /// <summary>
    /// Actions requested during playback wait here. Each close dequeues and runs only one of them,
    /// so any others stay queued until a later close.
    /// </summary>
    Queue<Action> nextActionQueue = new Queue<Action>();
    /// <summary>
    /// Set for the whole one-second close slide, so extra clicks on the last line do not start a
    /// second close.
    /// </summary>
    bool isClosing = false;

    override public void Awake()
    {
        base.Awake();
    }

    public void SetCutSceneInfo(CutsceneDataContainer cutsceneInfo)
    {
        this.cutsceneInfo = cutsceneInfo;
    }

    // true : nextAction 실행됨. false : 실행 대기 중.
    public bool AddNextOrPlay(Action nextAction)
    {
        // The caller learns from the return value whether its action ran now or was deferred until
        // the cutscene closes.
        if (isPlaying)
        {
            nextActionQueue.Enqueue(nextAction);
            return false;
        }
        nextAction();
        return true;
    }

    override public void UIOpen()
    {
        UILobbyMain.Instance.HideObjects();

        isPlaying = true;

        nCurrentCutsceneIdx = 0;
        this.gameObject.SetActive(true);
        blocker.enabled = true;

        inSequence = DOTween.Sequence();
        {
            // Insert at time 0 makes the top bar move together with the bottom bar. The bottom bar
            // moves up 150 while the top bar moves down 150, and OnComplete is attached to the
            // whole sequence.
            inSequence.Append(bottomBlocker.DOLocalMoveY(CoverMoveSize, 1.0f));
            inSequence.Insert(0.0f,
            topBlocker.DOLocalMoveY(-CoverMoveSize, 1.0f))
            .OnComplete(OnCompleteBlockerTween);
        }

        // For example, cutsceneID 500312 gives 500312 / 100 = 5003 by integer division, and 5003 %
        // 5000 = 3, so the event string ends in "EP3".
        int epNum = cutsceneInfo.cutsceneID / 100 % 5000;
        AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL_OBJ("Cutscene Started-EP" + epNum);
    }

    public void OnClick()
    {
        // Clicks are ignored while the bars are still sliding in, because the first line appears
        // only when that tween completes.
        if (inSequence.IsPlaying())
        {
            return;
        }

        if (nCurrentCutsceneIdx >= cutsceneInfo.cutsceneScripts.Length && false == isClosing)
        {
            UIClose();
            return;
        }

        if (uiCharacterSpeaking.IsAbleToMoveNext())
        {
            ShowCharacterSpeaking();
        }
    }

    public void OnCompleteBlockerTween()
    {
        ShowCharacterSpeaking();
    }

    void ShowCharacterSpeaking()
    {
        if (nCurrentCutsceneIdx >= cutsceneInfo.cutsceneScripts.Length)
        {
            myLog.LogError("Error");
        }

        uiCharacterSpeaking.SetInfo(cutsceneInfo.cutsceneScripts[nCurrentCutsceneIdx]);
        nCurrentCutsceneIdx++;
    }

    override public void UIClose()
    {
        isClosing = true;
        if (inSequence != null && inSequence.IsPlaying())
        {
            inSequence.Kill();
        }
        Sequence seq = DOTween.Sequence();
        {
            seq.Append(bottomBlocker.DOLocalMoveY(-CoverMoveSize, 1.0f));
            // Both bar tweens last one second. The cleanup is attached to the top bar's tween, so
            // it runs when both have finished.
            seq.Insert(0.0f,
            topBlocker.DOLocalMoveY(CoverMoveSize, 1.0f)
            .OnComplete(() =>
            {
                int epNum = cutsceneInfo.cutsceneID / 100 % 5000;
                AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL_OBJ("Cutscene Ended-EP" + epNum);
                isClosing = false;
                blocker.enabled = false;
                this.gameObject.SetActive(false);
                isPlaying = false;
                if (nextActionQueue.Count > 0)
                {
                    nextActionQueue.Dequeue()();
                }
            }));
        }
        // The speaking panel and lobby objects are reset at once, while the bars are still sliding
        // out.
        uiCharacterSpeaking.UIClose();
        UILobbyMain.Instance.ShowObjects();
    }
}
