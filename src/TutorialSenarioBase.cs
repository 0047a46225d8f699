/*
 * Base for a tutorial scenario. Subclasses fill tutorialStepList after base.Awake, and
 * StartTutorial plays the steps in order through CoTutorialStep. Each step object is activated and
 * configured, then the coroutine waits frame by frame until MoveNext is called, deactivates the
 * step and moves to the next one. After the last step it calls the subclass's EndTutorial, which
 * must report completion, because the base ignores the onTutorialEnd argument. TutorialSpeakerInfo
 * and TutorialBlockerInfo are plain data holders read by TutorialStepInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class TutorialSenarioBase : MonoBehaviour
{
    public Enum_TutorialCode code;
    Dictionary<GameObject, SortingInfo> dicModifiedObjects;
    GameObject circleBlocker;

    [SerializeField]
    protected List<TutorialStepInfo> tutorialStepList;
    bool IsAbleToMoveNext;

    public abstract void EndTutorial();
    protected virtual void Awake()
    {
        dicModifiedObjects = new Dictionary<GameObject, SortingInfo>();
        // Replaces any list set in the Inspector, so steps come only from code that runs after
        // this.
        tutorialStepList = new List<TutorialStepInfo>();
    }

    public virtual void StartTutorial(GameObject blocker, Action onTutorialEnd)
    {
        // The blocker is shared: every step repositions or hides the same object.
        circleBlocker = blocker;
        StartCoroutine(CoTutorialStep());
    }


    /// <summary>
    /// 다음 스탭으로 가라?
    /// </summary>
    public void MoveNext()
    {
        // Only sets a flag; the step advances on the coroutine's next frame.
        IsAbleToMoveNext = true;
    }

    /// <summary>
    /// 튜토리얼 한번에 하나만 실행될 수 있다.
    /// </summary>
    IEnumerator CoTutorialStep()
    {
        int nTotalSteps = tutorialStepList.Count;

        int currentStepIdx = 0;
        while(currentStepIdx < nTotalSteps)
        {
            // Cleared as each step begins, so several MoveNext calls during one wait advance only
            // one step.
            IsAbleToMoveNext = false;
            TutorialStepInfo thisStep = tutorialStepList[currentStepIdx];
            thisStep.gameObject.SetActive(true);

            thisStep.SetObjectsSortingOrder();
            thisStep.SetBlocker(circleBlocker);
            thisStep.SetSpeaker();
            thisStep.ShowFingers();
            thisStep.SetTargetDepth();
            
            while (IsAbleToMoveNext == false)
            {
                yield return null;
            }

            thisStep.gameObject.SetActive(false);
            currentStepIdx++;
        }

        // With an empty list, this runs at once, inside the StartCoroutine call.
        EndTutorial();
    }
}





public class TutorialSpeakerInfo
{
    public string spriteName;
    public string description;
    public Vector2 pos;
}

public class TutorialBlockerInfo
{
    public bool showTargetCircle;
    public bool blockingEnable;
    public Vector2 pos;
    public int scale;
}
