/*
 * Builds the first-slot tutorial's four steps in code during Awake, and reports the tutorial's
 * start and end to the launch-funnel analytics. Steps run in the order they are added. First comes
 * a centered circle step that does not block input, then two steps with no blocker or fingers,
 * then a final step that circles and points fingers at step4Targets while blocking input. It keeps
 * the end callback from TutorialManager itself and calls it from EndTutorial.
 */
using System;
using UnityEngine;

public class Tutorial_FirstSlot : TutorialSenarioBase
{
    [SerializeField]
    GameObject prefDragAnimation;

    [SerializeField]
    GameObject prefFinger;


    [SerializeField]
    GameObject[] step3Targets;

    [SerializeField]
    GameObject prefStartButtonFinger;
    [SerializeField]
    GameObject[] step4Targets;

    Action onTutorialEnd;

    protected override void Awake()
    {
        // Must come first, because base.Awake creates the step list that the blocks below append
        // to.
        base.Awake();

        //STEP 0. 배경 깔아주는 스탭임.
        {
            GameObject go_stepRoot0 = new GameObject("Step0");    //  Create GameObject
            go_stepRoot0.transform.SetParent(this.transform);
            TutorialStepInfo step0 = go_stepRoot0.AddComponent<TutorialStepInfo>();

            //blockerInfo
            step0.blockInfo = new TutorialBlockerInfo();
            // Screen.width / 2 is integer division, so a width of 1081 centers at 540.
            step0.blockInfo.pos = new Vector2(Screen.width / 2, Screen.height / 2);
            step0.blockInfo.scale = 1;
            step0.blockInfo.showTargetCircle = true;
            // The circle is shown but is not a raycast target, so input passes through during this
            // step.
            step0.blockInfo.blockingEnable = false;


            //speakerInfo
            step0.speakerInfo = null;

            tutorialStepList.Add(step0);
        }

        {
            GameObject go_stepRoot2 = new GameObject("Step2");    //  Create GameObject
            // Later step roots start inactive, and CoTutorialStep activates each in turn.
            go_stepRoot2.SetActive(false);
            go_stepRoot2.transform.SetParent(this.transform);
            TutorialStepInfo step2 = go_stepRoot2.AddComponent<TutorialStepInfo>();

            step2.blockInfo = null;

            //speakerInfo
            step2.speakerInfo = null;
            //targets
            TutorialObjectTag objTag = FindObjectOfType<TutorialObjectTag>();
            // Needs a TutorialObjectTag in the scene at Awake. With none, FindObjectOfType returns
            // null and this line throws.
            GameObject[] objectSlotCanvas = new GameObject[] { objTag.gameObject };
            step2.fingerTargets = null;
            step2.prefFinger = null;
            tutorialStepList.Add(step2);

        }

        {
            GameObject go_stepRoot4 = new GameObject("Step4");    //  Create GameObject
            go_stepRoot4.SetActive(false);
            go_stepRoot4.transform.SetParent(this.transform);
            TutorialStepInfo step4 = go_stepRoot4.AddComponent<TutorialStepInfo>();

            step4.blockInfo = null;


            //speakerInfo
            step4.speakerInfo = null;
            //targets
            step4.fingerTargets = null;
            step4.prefFinger = null;
            tutorialStepList.Add(step4);
        }

        {
            GameObject go_stepRoot5 = new GameObject("Step5");    //  Create GameObject
            go_stepRoot5.SetActive(false);
            go_stepRoot5.transform.SetParent(this.transform);
            TutorialStepInfo step5 = go_stepRoot5.AddComponent<TutorialStepInfo>();

            // STEP5. 손가락 튀어나옴
            step5.blockInfo = new TutorialBlockerInfo();
            // Reads step4Targets[0] during Awake, so the circle sits where the first target is at
            // that moment, and the array must not be empty.
            step5.blockInfo.pos = (Vector2)step4Targets[0].transform.position;
            step5.blockInfo.scale = 1;
            step5.blockInfo.showTargetCircle = true;
            step5.blockInfo.blockingEnable = true;


            //speakerInfo
            step5.speakerInfo = null;
            //targets
            step5.fingerTargets = step4Targets;
            step5.prefFinger = prefStartButtonFinger;
            // SetTargetDepth will force every step4Targets canvas to this order while the step
            // shows.
            step5.TargetDepth = 31;
            tutorialStepList.Add(step5);
        }
    }


    public override void StartTutorial(GameObject blocker, Action onTutorialEnd)
    {
        Debug.Log("Tutorial_FirstSlot 시작");

        AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("04. Tutorial Started");

        this.onTutorialEnd = onTutorialEnd;
        // Passes null up because the base ignores it; the real callback is kept here for
        // EndTutorial.
        base.StartTutorial(blocker, null);
    }

    public override void EndTutorial()
    {
        AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("05. Tutorial Ended");

        if (onTutorialEnd != null)
        {
            onTutorialEnd();
        }
    }
}
