/*
 * Runs one tutorial at a time. CreateTutorial registers a scenario per code. TutorialStart checks
 * the player's saved progress, turns on the blocker and back-button block, and gives the scenario
 * SetEndTutorial as its end callback. While a tutorial runs, MoveNextStep lets game code advance
 * it, but only when the code matches. SetEndTutorial saves progress, releases the blocker and back
 * button, clears the current scenario and then calls the callback given to TutorialStart. Instance
 * points to whichever TutorialManager ran Awake last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    GameObject blocker;
    Dictionary<Enum_TutorialCode, TutorialSenarioBase> dicTutorialInfo;

    [SerializeField]
    Tutorial_FirstSlot first_step;

    bool isTutorialInProgress;
    public bool IsTutorialInProgress {
        get {
            return isTutorialInProgress;
        }
    }

    private TutorialSenarioBase currentTutorial;
    public static TutorialManager Instance;

    Action onEndCallBack;

    private void Awake()
    {
        Instance = this;

        blocker.SetActive(false);
        isTutorialInProgress = false;
        dicTutorialInfo = new Dictionary<Enum_TutorialCode, TutorialSenarioBase>();		
    }

    public void CreateTutorial(Enum_TutorialCode code, params GameObject[] objs)
    {
        // Only FirstSlot is handled, reusing the scene's Tutorial_FirstSlot; other codes are
        // ignored. Dictionary.Add throws if the same code is registered twice.
        if(code == Enum_TutorialCode.FirstSlot)
        {
            Debug.Log("원래는 인스턴스를 여기서 생성해야 한다. ASO ver 에선 그냥 하나 만들어두고 간다.");
            first_step.gameObject.SetActive(true);
            dicTutorialInfo.Add(code, first_step);
            first_step.code = code;
            
        }
    }

    public bool TutorialStart(Enum_TutorialCode code, Action onEndCallBack = null)
    {
        // The callback is stored before the progress check, so a refused start still replaces any
        // earlier callback.
        this.onEndCallBack = onEndCallBack;

        if(DataManager.UserInfo.TutorialAvailibilityCheck(code) == false)
        {
            Debug.LogError("이미 진행 했는데 왜 다시 들어왔지?? : " + code.ToString());
            return false;
        }

        Debug.Log("Start tutorial : " + code.ToString());

        SetStartTutorial();
        // The code must already be registered by CreateTutorial. Otherwise the dictionary indexer
        // throws KeyNotFoundException, and by then the blocker is already on.
        currentTutorial = dicTutorialInfo[code];
        currentTutorial.StartTutorial(blocker, SetEndTutorial);
        return true;
    }

    /// <summary>
    /// 이 튜토리얼 진행해야 하냐?
    /// </summary>
    public bool TutorialAvailibilityCheck(Enum_TutorialCode code)
    {
        return DataManager.UserInfo.TutorialAvailibilityCheck(code);
    }

    private void SetStartTutorial()
    {
        isTutorialInProgress = true;
        blocker.SetActive(true);

        Singleton<BackButtonHandler>.Instance.BlockBackButton(true);

    }

    public void SetEndTutorial()
    {
        // Saves the finished code before currentTutorial is cleared below. Called with no tutorial
        // running, this line throws on the null reference.
        DataManager.UserInfo.UpdateTutorialProgress(currentTutorial.code);

        isTutorialInProgress = false;
        blocker.SetActive(false);

        Singleton<BackButtonHandler>.Instance.BlockBackButton(false);
        currentTutorial = null;
        
        if(onEndCallBack != null)
        {
            onEndCallBack.Invoke();
        }
    }

    /// <summary>
    /// 지금 튜토리얼 스텝이 이거면 다음으로 넘겨라.
    /// </summary>
    public bool MoveNextStep(Enum_TutorialCode code)
    {
        // Returns false when nothing is running or a different tutorial is current, so stray calls
        // are ignored.
        if (currentTutorial == null || currentTutorial.code != code)
        {
            return false;
        }

        currentTutorial.MoveNext();
        return true;
    }

}

public enum Enum_TutorialCode
{
    FirstSlot            = 5,
}
