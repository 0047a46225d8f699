/*
 * Routes the device Escape key to a stack of registered actions, run newest first, after checking
 * the active popup. When the stack is empty it falls back to opening the option popup or closing
 * an exit popup. Input is ignored until StartBackButtonEvent clears the block flag that Awake
 * sets, and starts the single polling coroutine. BlockBackButton can suspend input again at any
 * time. Callers push actions with RegisterEvent and take them off with RemoveEvent,
 * RemoveEventPop, RemoveAllEvents or ExecuteAll, which all share one list whose end is the top.
 */
using NorlaNex;
using NorlaNex.Popup;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BackButtonHandler : Singleton<BackButtonHandler>
{
    #region 멤버 변수, 프로퍼티
    [SerializeField]
    private bool bBlockButton;
    public bool IsBackButtonBlocking
    {
        get { return bBlockButton; }
    }
    /// <summary>
    /// RegisterEvent keeps duplicates out, so Remove on a found element removes that exact entry.
    /// </summary>
    List<Action> delegates = new List<Action>();
    /// <summary>
    /// Guards against starting CoUpdate twice; nothing here resets it.
    /// </summary>
    bool isInitialized = false;
    #endregion

    #region public 함수
     /// <summary>
     /// Starts blocked so a back press during startup does nothing until a scene calls
     /// StartBackButtonEvent.
     /// </summary>
     void Awake()
    {
        bBlockButton = true;
    }
    public void BlockBackButton(bool bSet)
    {
        bBlockButton = bSet;
    }

    public void RegisterEvent(Action dele)
    {
        // Delegate equality compares target and method, so registering the same handler twice
        // keeps one entry at its first position.
        if (delegates.Any(x => x == dele))
        {
            // 이미 추가되어있다면...
        }
        else
        {
            delegates.Add(dele);
        }
    }
    /// <summary>
    /// Each call unblocks input; only the first call starts CoUpdate.
    /// </summary>
    public void StartBackButtonEvent()
    {
        BlockBackButton(false);
        if (isInitialized)
        {
            return;
        }

        isInitialized = true;
        StartCoroutine(CoUpdate());
    }
    public void RemoveAllEvents()
	{
		Debug.LogFormat("[BackButtonHandler] RemoveAllEvents {0}", delegates.Count);
		delegates.Clear();
    }
    public void RemoveEventPop()
    {
        if (delegates.Any())
        {
            Action lastEvent = delegates.LastOrDefault();
            delegates.Remove(lastEvent);
        }
    }
    public void RemoveEvent(Action dele)
    {
        if (dele == null)
            return;

        // Matches by target and method rather than by reference, and takes the last match so the
        // most recently pushed equal entry goes; an unknown handler is ignored.
        Action target = delegates.LastOrDefault(x => (x.Target == dele.Target) && (x.Method == dele.Method));
        if (target == null)
            return;

        delegates.Remove(target);
    }
    public void ExecuteAll()
    {
        // Pops from the end so actions run newest first; each one is invoked before it is removed,
        // and the loop ends only when the list is empty.
        while (delegates.Count > 0)
        {
            Action lastEvent = delegates.LastOrDefault();
            Debug.Log(lastEvent.ToString());
            lastEvent.Invoke();
            delegates.Remove(lastEvent);
        }
    }
    #endregion

    #region Coroutine
    IEnumerator CoUpdate()
    {
        // Cached so each pause after a handled press reuses one instance.
        WaitForSeconds wait = new WaitForSeconds(0.3f);
        while (true)
        {
            // While blocked the key is not read at all, one frame at a time.
            if (bBlockButton)
            {
                yield return null;
            }
            else
            {
                // GetKeyUp is true only in the frame of release, which is why idle frames yield
                // null rather than a longer wait.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    PopupBase activePopup = PopupManager.Instance.GetActivePopup();

                    if (activePopup != null)
                    {
                        // A popup that asks to ignore the back key swallows the press, except exit
                        // and error popups, which go on to the handling below.
                        if (activePopup.IgnoreBackButton()
                            && !activePopup.name.StartsWith("ExitPopup")
							&& !activePopup.name.StartsWith("ErrorPopup")
                            )
                        {
                            // Back 키를 무시하라고 설정되어있다면 뒤로가기 실행을 할 수 없겠죠.
                            yield return null;
                            continue;
                        }
                    }

                    if (delegates.Any())
                    {
                        // Removed before Invoke, so if the action registers itself again during
                        // its run, it is added back on top for the next press.
                        Action lastEvent = delegates.LastOrDefault();
                        delegates.Remove(lastEvent);
                        lastEvent.Invoke();

                        // Pauses 0.3 seconds before the next press is read.
                        yield return wait;
                        continue;
                    }
                    else
                    {
                        // 종료 팝업 띄운다.
                        Debug.Log("종료 팝업 뜬다.");

                        // 이미 열려있는 팝업이 없다면 종료 팝업을 띄운다.
                        if (activePopup == null)
                        {
                            // With no popup open outside the landscape in-game scene the option
                            // popup opens; inside that scene the press does nothing.
                            if (SceneController.ThisSceneName != EnumSceneNames.Ingame_LandScape)
                            {
                                var popup = PopupManager.Instance.ShowPopup(PopupLibrary.Instance.OptionPopup, true, false, false,
                                    null, true).GetComponent<OptionPopup>();

                                popup.OnPopupClosedAction = () => {
                                    Debug.Log("종료 팝업 OnComplete.");
                                };
                            }
                        }
						else if (activePopup.name.StartsWith("ExitPopup"))
                        {
							// 닫으면 된다.
							activePopup.Close();
                        }
                        yield return wait;
                    }
                }
                // Reached after every handled press and every idle frame, so a handled press costs
                // the pause plus one frame.
                yield return null;
            }
        }
    }
    #endregion
}
