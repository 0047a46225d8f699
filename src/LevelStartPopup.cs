using NorlaNex;
using NorlaNex.Popup;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class LevelStartPopup : SimplePopup
{
    Dictionary<string, string> dicGoalData = new Dictionary<string, string>();

    [SerializeField]
    PopupTween tween;

    [SerializeField]
    GameObject[] goalObjects;
    [SerializeField]
    Text textTitle;

    [SerializeField]
    SpriteAtlas blockAtlas;
    public void OnStartLevel()
    {
        Close();

        // The popup is closed before the life check, so it has already closed when there are no
        // lives left; the tutorial is advanced only once a life is used.
        if (Singleton<LifeSystem>.Instance.UseLife() == false)
        {
            Debug.LogError("라이프 부족");
            Close();
            return;
        }

        TutorialManager.Instance.MoveNextStep(Enum_TutorialCode.FirstSlot);

        // The blocker also disables the back button for the duration of the scene switch.
        Singleton<UILoadingBlocker>.Instance.ShowLoadingBlocker();

        SceneController.SwitchScene(EnumSceneNames.Ingame_LandScape, null, true);
    }

    public override void PlayPopupInAnimation()
    {
        //현재 진행중인 스토리의 레벨을 가져옴
        Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData = DataManager.LevelData.GetLevelData(DataManager.UserInfo.GetCurrentGameLevel());

        // Colliders stay off until the tween callback, so the buttons can't be pressed while the
        // popup is still animating in.
        DisableColliders();

        SetLevelInfo(Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData);
        
        tween.ShowPopup(() =>
        {
            EnableColliders();
        });
    }

    void SetLevelInfo(LevelData loadLevelData)
    {
        // The title shows the level's gid in the format "LEVEL {0}", so gid 12 renders as "LEVEL
        // 12".
        textTitle.text = string.Format("LEVEL {0}", loadLevelData.gid);

        ParseGoalData(loadLevelData.goal_data);

        UISetGoalIcons();
    }

    void ParseGoalData(string goal_data)
    {
        // goal_data is a '/'-separated list of name_count pairs. For example, "A_10/B_5" gives the
        // entries A→"10" and B→"5". The count stays a string and is shown as is.
        string[] lines = goal_data.Split('/');
        dicGoalData.Clear();

        for (int i = 0; i < lines.Length; i++)
        {
            // An empty segment stops parsing, so a trailing '/' is harmless, but any pairs after
            // an empty segment are ignored.
            if (lines[i].Length == 0)
                break;

            string[] splitStr = lines[i].Split('_');
            // Segments without an '_' are skipped. Only the first two parts are used, so "A_10_x"
            // reads as A→"10".
            if (splitStr.Length > 1)
            {
                string blockName = splitStr[0];
                string needBlockCount = splitStr[1];
                Debug.LogFormat("block:{0}, count:{1}", blockName, needBlockCount);
                // A repeated block name keeps its last count; a second parse on the same instance
                // starts from an empty table.
                dicGoalData[blockName] = needBlockCount;
            }
        }
    }

    void UISetGoalIcons()
    {
        int index = 0;
        // Icons follow the dictionary's enumeration order, which is not a guaranteed order.
        foreach (string blockName in dicGoalData.Keys)
        {
            // At most four goals are shown (indexes 0 to 3). goalObjects must hold at least four
            // entries, or as many as there are goals if fewer.
            if (index > 3)
                return;

            goalObjects[index].SetActive(true);
            goalObjects[index].GetComponentInChildren<Image>().sprite = blockAtlas.GetSprite(blockName);
            goalObjects[index].GetComponentInChildren<Text>().text = dicGoalData[blockName];

            ++index;
        }
    }

}
