/*
 * Test lobby that builds 120 level buttons, fetches the chosen level's spec over HTTP and opens
 * the landscape in-game scene. Start initialises DataManager, creates the buttons and sets
 * CustomSceneManager.IS_FROM_TEST_LOBBY. LoadGameData POSTs a get_data select on spec_game,
 * filtered by gid, to SettingValues.TestSpecUrl. OnLoadComplete reads the first response element's
 * result as LevelData, stores it on HomeStoryGlobalDataStorage and loads the scene.
 */
using NorlaNex;
using UnityEngine;
using UnityEngine.UI;

public  class TestIntro : MonoBehaviour
{

    [SerializeField] GameObject levelButtonContainer;
    [SerializeField] GameObject levelButtonPrefab;
    [SerializeField] Text txtLoading;
    [SerializeField] BezierMoveTween moveTest;
    LevelDataParser _levelDataParse = new LevelDataParser();

    private void Start()
    {
        Singleton<DataManager>.Instance.Init();
        Singleton<DataManager>.Instance.InitAllData();
        CreateLevelButton();
        txtLoading.text = "대기";

        CustomSceneManager.IS_FROM_TEST_LOBBY = true;
    }

    void CreateLevelButton()
    {
        for (int i = 0; i < 120; i++)
        {
            var go = Instantiate(levelButtonPrefab);
            go.transform.SetParent(this.levelButtonContainer.transform);
            go.transform.localScale = new Vector3(1, 1, 1);
            // Button i is labelled i + 1, giving levels 1 to 120. On click, the level number is
            // read back from that label, so the label and the requested level always match.
            var txt = go.transform.GetChild(0).GetComponent<Text>();
            txt.text = (i + 1).ToString();
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                LoadGameData(int.Parse(txt.text));
            });
        }
    }

    void EndInputLevel(string level)
    {
        var levelNo = int.Parse(level);
        // An input of 0 becomes level 1, and non-numeric text throws from int.Parse.
        if (levelNo == 0)
            levelNo = 1;
        LoadGameData(levelNo);
    }

    public void SetStartItem(string iid)
    {
    }

    void BezierMoveTest()
    {
        moveTest.transform.position = new Vector3(0, 0, 0);
    }

    public void LoadGameData(int level)
    {
        txtLoading.text = "로딩중";

        // Create the request, we use POST here
        var req = new BestHTTP.HTTPRequest(new System.Uri(Singleton<SettingValues>.Instance.TestSpecUrl), BestHTTP.HTTPMethods.Post, OnLoadComplete);

        JSONObject json = new JSONObject();
        json.AddField("cmd", "get_data");
        json.AddField("id", 0);
        json.AddField("sandbox", true);
        var jParam = new JSONObject();
        jParam.AddField("op", "select");
        jParam.AddField("from", "spec_game");

        var jWhere = new JSONObject();
        jWhere.AddField("gid", level);

        jParam.AddField("where", jWhere);
        json.AddField("params", jParam);

        // The whole command becomes one JSON string sent as the form field "commands". For level 7
        // that is
        // {"cmd":"get_data","id":0,"sandbox":true,"params":{"op":"select","from":"spec_game","where":{"gid":7}}}.
        string strJson = json.ToString();

        req.AddField("commands", strJson);
        req.Send();
    }

    void OnLoadComplete(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        // A null response returns quietly, so the loading label keeps the text set in
        // LoadGameData.
        if (resp == null)
            return;

        Debug.Log(resp.DataAsText);
        JSONObject jsonObject = new JSONObject(resp.DataAsText);
        // Expects a JSON array whose first element holds a "result" object with LevelData's
        // fields.
        LevelData data = JsonUtility.FromJson<LevelData>(jsonObject[0]["result"].ToString());

        // The record is only stored here, not run through LevelDataParser, before the scene
        // switch.
        Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData = data;

        Debug.Log(data);

        UnityEngine.SceneManagement.SceneManager.LoadScene( EnumSceneNames.Ingame_LandScape.ToString() );
    }
}
