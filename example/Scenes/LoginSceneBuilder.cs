// Scene _1_Login: the title canvas "Canvas_Login" with LoginScene and its start button. The canvas
// survives the switch to the lobby, which removes it once its data is ready.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class LoginSceneBuilder
    {
        public const string Name = "_1_Login";

        public static void Build()
        {
            GameObject canvas = Ui.Canvas("Canvas_Login");
            canvas.AddComponent<DontDestroy>();
            LoginScene login = canvas.AddComponent<LoginScene>();

            Ui.Img(canvas.transform, "TitleBG", 0f, 0f, Screen.width, Screen.height);
            Ui.Txt(canvas.transform, "Title", "CoCo Town", 0f, 400f);
            Button start = Ui.Btn(canvas.transform, "StartButton", login, "OnStartButtonClick", null, 0f, -500f);
            Ui.Set(login, "startButton", start.gameObject);

            GameObject ui = Ui.Canvas("Canvas_LoginPopups");
            Popups.BuildLibrary(ui.transform);
        }
    }
}
