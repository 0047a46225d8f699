using System;
using NorlaNex;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes by name, and whether the level was started from the test lobby.
/// </summary>
public static class CustomSceneManager
{
    public static bool IS_FROM_TEST_LOBBY = false;

    /// <summary>
    /// A game scene (EnumSceneNames) goes through SceneController; any other name is loaded
    /// directly. No loading scene is shown in between.
    /// </summary>
    public static void ChangeScene(string scene, string loadingScene)
    {
        EnumSceneNames sceneName;
        if (Enum.TryParse(scene, out sceneName))
            SceneController.SwitchScene(sceneName);
        else
            SceneManager.LoadScene(scene);
    }
}
