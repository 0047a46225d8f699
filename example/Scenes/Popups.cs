// The PopupLibrary of a scene with the popup prefabs of the lobby (the level scene adds its own).
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Example
{
    // Marks an image whose sprite the screen print shows (e.g. a goal icon).
    public class PrintedImage : MonoBehaviour
    {
    }

    /// <summary>
    /// Builds a PopupLibrary whose popup fields are filled with freshly made prefabs, so each call
    /// creates a separate set of them.
    /// </summary>
    public static class Popups
    {
        /// <summary>
        /// The library and its background are screen-sized and are placed under the canvas the
        /// caller passes in.
        /// </summary>
        public static PopupLibrary BuildLibrary(Transform canvas)
        {
            GameObject go = Ui.UI(canvas, "PopupLibrary", 0f, 0f, Screen.width, Screen.height);
            PopupLibrary library = go.AddComponent<PopupLibrary>();

            Image background = Ui.Img(go.transform, "PopupBackground", 0f, 0f, Screen.width, Screen.height);
            // The background is fully transparent black and starts disabled.
            background.color = new Color(0f, 0f, 0f, 0f);
            background.enabled = false;
            library.PopupBackground = background;

            // The nine popup fields of the library are each filled by the builder of the same
            // name.
            library.LevelStartPopup = LevelStart();
            library.BonusLifePopup = BonusLife();
            library.OptionPopup = Option();
            library.PopUpJewelStore = JewelStore();
            library.PopUpStaterPack = StarterPack();
            library.EpisodeRewardPopup = EpisodeReward();
            library.ErrorPopup = Error();
            library.PopUpConnectionLost = ConnectionLost();
            library.ExitPopup = Exit();
            return library;
        }

        /// <summary>
        /// This helper finds the button's target with GetComponent&lt;PopupBase&gt;, so the popup
        /// component must be added before the first call, or the target is null; every button it
        /// makes gets a collider and defaults to the spot 350 below the center.
        /// </summary>
        static Button Btn(GameObject popup, string name, string method, string arg = null, float x = 0f, float y = -350f)
        {
            Component target = popup.GetComponent<PopupBase>();
            return Ui.Btn(popup.transform, name, target, method, arg, x, y, collider: true);
        }

        static GameObject LevelStart()
        {
            // These buttons are parented to UIBot rather than the popup root, so they call Ui.Btn
            // directly instead of the local Btn helper.
            GameObject p = Ui.Prefab("LevelStartPopup");
            LevelStartPopup popup = p.AddComponent<LevelStartPopup>();
            PopupTween tween = p.AddComponent<PopupTween>();
            tween.MainBG = Ui.Img(p.transform, "MainBG", 0f, 0f, 800f, 1000f).gameObject;
            // The three groups sit at y = 400, 0 and -350: title on top, goals in the middle,
            // buttons at the bottom.
            tween.UITop = Ui.UI(p.transform, "UITop", 0f, 400f);
            tween.UiMid = Ui.UI(p.transform, "UiMid", 0f, 0f);
            tween.UIBot = Ui.UI(p.transform, "UIBot", 0f, -350f);

            Text title = Ui.Txt(tween.UITop.transform, "LevelTitle");
            var goals = new GameObject[4];
            // For i = 0 to 3 the goal slots sit at x = -300, -100, 100 and 300, and each starts
            // hidden.
            for (int i = 0; i < 4; i++)
            {
                goals[i] = Ui.UI(tween.UiMid.transform, "Goal" + i, -300f + 200f * i, 0f);
                Ui.Img(goals[i].transform, "Goal" + i + "Icon").gameObject.AddComponent<PrintedImage>();
                Ui.Txt(goals[i].transform, "Goal" + i + "Count", "", 0f, -80f);
                goals[i].SetActive(false);
            }
            Ui.Btn(tween.UIBot.transform, "PlayButton", popup, "OnStartLevel", null, 0f, 0f, collider: true);
            // The close button is placed at (300, 500) inside UIBot, which itself sits at -350.
            Ui.Btn(tween.UIBot.transform, "CloseButton", popup, "Close", null, 300f, 500f, collider: true);

            Ui.Set(popup, "tween", tween);
            Ui.Set(popup, "goalObjects", goals);
            Ui.Set(popup, "textTitle", title);
            Ui.Set(popup, "blockAtlas", new SpriteAtlas());
            return p;
        }

        static GameObject BonusLife()
        {
            GameObject p = Ui.Prefab("BonusLifePopup");
            BonusLifePopup popup = p.AddComponent<BonusLifePopup>();
            Ui.Txt(p.transform, "BonusLifeTitle", "Out of lives? Get 5 more!", 0f, 300f);
            popup.claimButton = Btn(p, "ClaimButton", "OnClaimButton").gameObject;
            popup.adRewardButton = Btn(p, "AdRewardButton", "OnADRewardButton").gameObject;
            Btn(p, "CloseButton", "Close", null, 300f, 450f);
            return p;
        }

        static GameObject Option()
        {
            GameObject p = Ui.Prefab("OptionPopup");
            OptionPopup popup = p.AddComponent<OptionPopup>();
            Ui.Txt(p.transform, "OptionTitle", "Options", 0f, 400f);
            Ui.Txt(p.transform, "SFXLabel", "Sound effects", -200f, 150f);
            // Each on and off pair shares one position; the on button passes "false" and the off
            // button "true", so each one asks for the opposite state.
            Ui.Set(popup, "btnSFXOn", Btn(p, "SFXOnButton", "OnToggleSFX", "false", 200f, 150f).gameObject);
            Ui.Set(popup, "btnSFXOff", Btn(p, "SFXOffButton", "OnToggleSFX", "true", 200f, 150f).gameObject);
            Ui.Txt(p.transform, "BGMLabel", "Music", -200f, 0f);
            Ui.Set(popup, "btnBGMOn", Btn(p, "BGMOnButton", "OnToggleBGM", "false", 200f, 0f).gameObject);
            Ui.Set(popup, "btnBGMOff", Btn(p, "BGMOffButton", "OnToggleBGM", "true", 200f, 0f).gameObject);
            Btn(p, "ExitGameButton", "OnGameExit", null, 0f, -250f);
            Btn(p, "CloseButton", "Close", null, 300f, 450f);
            return p;
        }

        static GameObject JewelStore()
        {
            GameObject p = Ui.Prefab("PopUpJewelStore");
            PopUpJewelStore popup = p.AddComponent<PopUpJewelStore>();
            Ui.Txt(p.transform, "JewelStoreTitle", "Gem shop", 0f, 400f);
            string[] names = { "60", "150", "500", "1300" };
            string[] fields = { "text60", "text110", "text230", "text500" };
            for (int i = 0; i < 4; i++)
            {
                // For i = 0 to 3 the rows fall at y = 250, 100, -50 and -200; each buy button
                // passes its row index as a string to OnPurchase.
                float y = 250f - 150f * i;
                Ui.Txt(p.transform, "Gems" + names[i], names[i] + " gems", -250f, y);
                Ui.Set(popup, fields[i], Ui.Txt(p.transform, "Price" + names[i], "", 0f, y));
                Btn(p, "Buy" + names[i], "OnPurchase", i.ToString(), 250f, y);
            }
            Btn(p, "CloseButton", "Close", null, 300f, 450f);
            return p;
        }

        static GameObject StarterPack()
        {
            GameObject p = Ui.Prefab("PopUpStaterPack");
            PopUpStaterPack popup = p.AddComponent<PopUpStaterPack>();
            Ui.Txt(p.transform, "StarterPackTitle", "Starter pack: 2 hammers, 2 bombs, 110 gems", 0f, 300f);
            Ui.Set(popup, "txtTime", Ui.Txt(p.transform, "StarterPackTime", "", 0f, 150f));
            Btn(p, "BuyButton", "Buy");
            // PopUpForIngame hooks its close button itself.
            Ui.Set(popup, "btnClose", Ui.Btn(p.transform, "CloseButton", null, null, null, 300f, 450f, collider: true));
            return p;
        }

        static GameObject EpisodeReward()
        {
            // Unlike the other popups, this prefab is given the full screen size.
            GameObject p = Ui.Prefab("EpisodeRewardPopup", Screen.width, Screen.height);
            p.AddComponent<EpisodeRewardPopup>();
            Ui.Txt(p.transform, "RewardTitle", "Episode complete!", 0f, 300f);
            Ui.Txt(p.transform, "RewardDesc", "Reward: 1 hour of unlimited lives and 100 coins", 0f, 150f);
            Btn(p, "ClaimButton", "OnClaimButton");
            return p;
        }

        static GameObject Error()
        {
            GameObject p = Ui.Prefab("ErrorPopup");
            ErrorPopup popup = p.AddComponent<ErrorPopup>();
            popup.errorMessage = Ui.Txt(p.transform, "ErrorMessage", "", 0f, 150f);
            Btn(p, "OkButton", "Close");
            return p;
        }

        static GameObject ConnectionLost()
        {
            GameObject p = Ui.Prefab("PopUpConnectionLost");
            // The connection-lost popup has no class of its own and uses DefaultPopup.
            p.AddComponent<DefaultPopup>();
            Ui.Txt(p.transform, "ConnectionLostMessage", "No connection. Check your network and try again.", 0f, 150f);
            Btn(p, "OkButton", "Close");
            return p;
        }

        static GameObject Exit()
        {
            GameObject p = Ui.Prefab("ExitPopup");
            p.AddComponent<ExitPopup>();
            Ui.Txt(p.transform, "ExitMessage", "Quit the game?", 0f, 150f);
            // Both buttons keep the default height of -350 and are split to x = -200 and 200.
            Btn(p, "ExitButton", "OnApplicationQuit", null, -200f);
            Btn(p, "CloseButton", "Close", null, 200f);
            return p;
        }
    }
}
