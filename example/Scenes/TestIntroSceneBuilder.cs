// Scene TestIntro: the makers' test lobby. TestIntro fills the container with 120 level buttons
// (LevelButton#1..#120, from the prefab: a Button with its number as child 0 Text); a button asks the
// level spec server for that level and starts it.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class TestIntroSceneBuilder
    {
        public const string Name = "TestIntro";

        public static void Build()
        {
            GameObject canvas = Ui.Canvas("Canvas_TestIntro");
            TestIntro intro = canvas.AddComponent<TestIntro>();
            Ui.Set(intro, "levelButtonContainer", Ui.UI(canvas.transform, "LevelButtons", 0f, 0f, Screen.width, Screen.height));
            Ui.Set(intro, "txtLoading", Ui.Txt(canvas.transform, "Loading", "", 0f, 850f));
            Ui.Set(intro, "moveTest", Ui.UI(canvas.transform, "MoveTest").AddComponent<BezierMoveTween>());

            GameObject prefab = Ui.Prefab("LevelButton", 100f, 100f);
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>();
            Ui.Txt(prefab.transform, "LevelNo");
            Ui.Set(intro, "levelButtonPrefab", prefab);
        }
    }
}
