/*
 * Holds one tutorial step's settings and applies them when the scenario coroutine reaches the
 * step. It raises chosen overlay canvases, places the shared blocker, creates finger pointers over
 * targets and forces a sorting order on target canvases. Each setter returns early on missing
 * data, so a step with nothing set only hides the blocker. Fingers are instantiated as children of
 * this step, so they hide with it when the coroutine deactivates the step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepInfo : MonoBehaviour
{
    /// <summary>
    /// -999 means the targets' sorting is left untouched.
    /// </summary>
    public int TargetDepth = -999;

    public TutorialBlockerInfo blockInfo;
    public TutorialSpeakerInfo speakerInfo;
    public Canvas[] showingObjects;

    List<GameObject> createdObjects;
    
    public GameObject prefFinger;
    public GameObject[] fingerTargets;

    /// <summary>
    /// 오브젝트들 sortingorder 세팅해준다.
    /// </summary>
    public void SetObjectsSortingOrder()
    {
        if (showingObjects == null)
        {
            return;
        }

        for (int i = 0; i < showingObjects.Length; i++)
        {
            if (showingObjects[i].renderMode != RenderMode.ScreenSpaceOverlay)
            {
                Debug.LogError("RenderMode is not ScreenSpaceOverlay. This script works on only ScreenSpaceOverlay mode.");
                continue;
            }

            // Adds to the existing order rather than setting it, so applying the same step twice
            // raises it twice.
            showingObjects[i].sortingOrder += DefineValues.TutorialSortingOrderPlus;        //DND 카드보다 높는 sorting order를 준다.
        }
    }

    public void SetBlocker(GameObject goBlocker)
    {
        // Missing blocker data, or a step without the circle, hides the shared blocker.
        if (blockInfo == null || !blockInfo.showTargetCircle)
        {
            goBlocker.SetActive(false);
            return;
        }

        goBlocker.SetActive(true);
        // blockingEnable decides whether the blocker image catches raycasts.
        goBlocker.GetComponent<Image>().raycastTarget = blockInfo.blockingEnable;
        goBlocker.transform.localScale = Vector3.one * blockInfo.scale;
        // The Vector2 becomes a world position with z 0, and the whole-number scale is applied
        // uniformly.
        goBlocker.transform.position = blockInfo.pos;
    }

    public void ShowFingers()
    {
        if (fingerTargets == null)
        {
            return;
        }

        for (int i = 0; i < fingerTargets.Length; i++)
        {
            // One finger per target. ShowFinger moves it to the target's world position and
            // multiplies its scale by CanvasScaleFactor.
            GameObject createdFinger = CreatedObject(prefFinger);
            ShowFinger(fingerTargets[i].transform, createdFinger.transform);
        }
    }

    public void SetTargetDepth()
    {
        if(TargetDepth == -999)
        {
            return;
        }

        foreach(var target in fingerTargets)
        {
            var canvas = target.GetComponent<Canvas>();
            if(canvas == null)
            {
                continue;
            }

            // Targets without their own Canvas are skipped above. The rest get overrideSorting, so
            // TargetDepth applies regardless of the parent canvas.
            canvas.overrideSorting = true;
            canvas.sortingOrder = TargetDepth;
        }
    }

    void ShowFinger(Transform target, Transform trFInger)
    {
        trFInger.position = target.position;
        trFInger.localScale *= DefineValues.CanvasScaleFactor;
    }

    public void SetSpeaker()
    {
        if(speakerInfo == null)
        {
            return;
        }

        Debug.LogError("아직 준비 안됨");
    }

    GameObject CreatedObject(GameObject pref)
    {
        // The list is created on first use, and every instantiated object is recorded in it.
        if(createdObjects == null)
        {
            createdObjects = new List<GameObject>();
        }


        GameObject go = Instantiate(pref, this.transform);
        createdObjects.Add(go);

        return go;
    }
}
