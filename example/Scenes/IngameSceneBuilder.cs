// Scene Ingame_LandScape: the camera over the 9x9 board, GameManager with its controllers, the board,
// factories and pools, the HUD with its hard item buttons, the in-game popups, and the board as text
// for the screen print.
using System;
using System.Collections.Generic;
using System.Text;
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static class IngameSceneBuilder
    {
        public const string Name = "Ingame_LandScape";

        // The camera is centred on the board (cells 0..8, one unit apart). The HUD canvas lies on the
        // camera plane, as a "Screen Space - Camera" canvas does, so its pixel layout has world
        // positions: the goal icons and the move counter are where collected blocks fly.
        const float CameraSize = 9f;
        static readonly Vector3 Centre = new Vector3(4f, 4f, 0f);
        static float W => Screen.width;
        static float H => Screen.height;

        /// <summary>
        /// Builds the whole scene in dependency order. Assets are loaded first, then the camera,
        /// the pools and factories, and the board. The GameManager and its controllers come next,
        /// then the canvas and HUD that read the controllers, and last the popups and the loading
        /// blocker. Each object is created before any later step hands it to another component.
        /// </summary>
        public static void Build()
        {
            IngameAssets a = IngameAssets.Load();
            // PrintBoard checks the active scene and the scene objects each time it runs, so this
            // hook gives null rather than a board once another scene is active.
            Player.BoardPrinter = PrintBoard;

            GameObject cam = Ui.Obj(null, "Main Camera", Centre.x, Centre.y);
            // The MainCamera tag is what Unity's Camera.main looks up.
            cam.tag = "MainCamera";
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            // An orthographic size of 9 is half the visible height, so the view spans 18 units
            // vertically: with the camera at y 4, that is y -5 to 13 around rows 0..8.
            camera.orthographicSize = CameraSize;

            GameObject pools = Ui.Obj(null, "HSPoolManager");
            HSPoolManager poolManager = pools.AddComponent<HSPoolManager>();
            // The pool manager and the three factories below all receive the same block spec
            // database from the assets.
            Ui.Set(poolManager, "_blockSpecDB", a.specs);
            Ui.Set(poolManager, "_effectDB", a.effects);
            Ui.Obj(null, "MapDataManager").AddComponent<MapDataManager>();
            Ui.Obj(null, "IngameDataStorage").AddComponent<IngameDataStorage>();
            Ui.Obj(null, "ScoreManager").AddComponent<ScoreManager>();
            Ui.Obj(null, "IngameConfig").AddComponent<IngameConfig>();
            Ui.Obj(null, "MatchingAroundObstacleController").AddComponent<MatchingAroundObstacleController>();
            Ui.Set(Ui.Obj(null, "BlockFactory").AddComponent<BlockFactory>(), "blockSpecDB", a.specs);
            Ui.Set(Ui.Obj(null, "TileFactory").AddComponent<TileFactory>(), "blockSpecDB", a.specs);
            Ui.Set(Ui.Obj(null, "EffectFactory").AddComponent<EffectFactory>(), "blockSpecDB", a.specs);

            GameObject boardGo = Ui.Obj(null, "BlockBoard");
            BoardShaker shaker = boardGo.AddComponent<BoardShaker>();
            shaker.shakeData = a.shake;
            // The board's own transform is the only shake target, so a shake moves the whole board
            // with every block under it.
            Ui.Set(shaker, "listShakeTargets", new List<Transform> { boardGo.transform });
            // BlockBoard is added after the shaker so the shaker can be handed to it on the next
            // line.
            BlockBoard board = boardGo.AddComponent<BlockBoard>();
            board.boardShaker = shaker;
            boardGo.AddComponent<MapAppearAndDisAppearEffect>();

            // GameManager registers the controllers in this order and starts them in it: the board
            // is built (BlockPlaceController) before the slots get their combo listeners.
            GameObject gmGo = Ui.Obj(null, "GameManager");
            GameManager gm = gmGo.AddComponent<GameManager>();
            LevelDataParser parser = Ui.Obj(gmGo.transform, "LevelDataParser").AddComponent<LevelDataParser>();
            FinaleController finale = Ui.Obj(gmGo.transform, "FinaleController").AddComponent<FinaleController>();
            Ui.Set(finale, "finaleMoveCoinDB", a.finaleCoins);
            var controllers = new List<GameObject>();
            // Creates one child of GameManager named after the type and appends it to the list.
            // The list order is therefore exactly the order of the calls below, which is the
            // registration and start order the comment above relies on.
            T Controller<T>() where T : Component
            {
                GameObject go = Ui.Obj(gmGo.transform, typeof(T).Name);
                controllers.Add(go);
                return go.AddComponent<T>();
            }
            // BlockPlaceController is called first so it heads the list; moving these calls
            // changes the start order.
            BlockPlaceController place = Controller<BlockPlaceController>();
            ComboChecker combo = Controller<ComboChecker>();
            HintController hint = Controller<HintController>();
            InputController input = Controller<InputController>();
            Controller<MatchingController>();
            Controller<SpecialBlockSpawner>();
            Controller<MixBlockSpawner>();
            Controller<DropController>();
            Controller<ShuffleChecker>();
            LevelResultChecker result = Controller<LevelResultChecker>();
            TurnCompleteController turn = Controller<TurnCompleteController>();
            Controller<StartItemController>();
            Controller<IngamePopUpChecker>();
            Controller<SpecialBlockTrigger>();

            // The placer needs the board, the tile slot prefab, the spec database and the spawner
            // prefab before it builds the board.
            place.blockBoard = board;
            place.tile_prefab = a.tileSlot;
            place.blockDB = a.specs;
            place.blockSpawnerPrefab = a.spawner;
            // The one HintController is shared by the combo checker, the input controller, the
            // turn controller and, later, the hard item manager, so they all act on the same hint
            // state.
            Ui.Set(combo, "_hintController", hint);
            Ui.Set(hint, "_inputController", input);
            Ui.Set(input, "finaleController", finale);
            Ui.Set(input, "hintController", hint);
            Ui.Set(turn, "hintController", hint);
            Ui.Set(result, "finaleController", finale);
            Ui.Set(gm, "levelDataParser", parser);
            // GameManager receives the list filled by Controller<T> above, in creation order.
            Ui.Set(gm, "refControllers", controllers);

            // The canvas is W by H pixels and is placed at the board centre, on the camera's
            // plane.
            GameObject canvas = Ui.UI(null, "Canvas_Ingame", Centre.x, Centre.y, W, H);
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            // Scales pixels to world units so that the canvas height matches the camera's 18-unit
            // view. For example, with H = 1080, k = 18 / 1080 ≈ 0.0167, so 1080 pixels cover 18
            // units and the goal icons gain world positions.
            float k = 2f * CameraSize / H;
            canvas.transform.localScale = new Vector3(k, k, 1f);
            // The moves Text is passed out so the result checker gets the same Text the top bar
            // writes to.
            UIIngameMain main = Hud(canvas.transform, gm, a, out Text moveText);
            Ui.Set(gm, "uiMain", main);
            Ui.Set(result, "txtMove", moveText);

            HardItems(canvas.transform, hint, input, a);
            DebugTools(canvas.transform);

            // The library is built first, and each slot is then filled with a prefab made by the
            // methods below.
            PopupLibrary library = Popups.BuildLibrary(canvas.transform);
            library.LevelStartSlidePopUp = LevelStartSlide(a);
            library.LevelSuccessSlidePopUp = LevelSuccess();
            library.LevelFailSlidePopup = LevelFail(a);
            library.PopUpIngameMoveRewardAD = MoveRewardAD();
            library.IngameOptionPopUp = Option();
            library.IngameQuitPopUp = Quit();
            library.PopUpItemStore = ItemStore();
            library.PopUpIngameItemRewardAD = ItemRewardAD();

            // Made after the HUD, items, debug tools and popups, as a full-screen image that
            // starts hidden.
            GameObject blockerGo = Ui.UI(canvas.transform, "UILoadingBlocker", 0f, 0f, W, H);
            UILoadingBlocker blocker = blockerGo.AddComponent<UILoadingBlocker>();
            blocker.goBlocker = Ui.Img(blockerGo.transform, "LoadingBlocker", 0f, 0f, W, H).gameObject;
            blocker.goBlocker.SetActive(false);
        }

        // ---- HUD ----

        static UIIngameMain Hud(Transform canvas, GameManager gm, IngameAssets a, out Text moveText)
        {
            // HUD layout is in canvas pixels from the screen centre: the top bar sits at y 820 and
            // the bottom bar at y -820, each 260 pixels tall.
            GameObject mainGo = Ui.UI(canvas, "UIIngameMain", 0f, 0f, W, H);
            UIIngameMain main = mainGo.AddComponent<UIIngameMain>();

            GameObject top = Ui.UI(mainGo.transform, "Top", 0f, 820f, W, 260f);
            UIIngameTopController topController = top.AddComponent<UIIngameTopController>();
            Ui.Set(topController, "txtLevel", Ui.Txt(top.transform, "LevelNo", "", -420f, 60f));
            moveText = Ui.Txt(top.transform, "MovesLeft", "", -420f, -40f);
            Ui.Set(topController, "txtMove", moveText);

            UIIngameTopGoal goal = Ui.UI(top.transform, "Goals", 0f, 0f, 600f, 200f).AddComponent<UIIngameTopGoal>();
            // Four layouts, where layout n has n goal slots, so a level with n goals can use entry
            // n-1.
            goal.viewGoalItems = new UIIngameTopGoalItem[4];
            for (int n = 1; n <= 4; n++)
            {
                UIIngameTopGoalItem layout = Ui.UI(goal.transform, "GoalLayout" + n).AddComponent<UIIngameTopGoalItem>();
                GoalSlots(layout.transform, n, out Image[] icons, out Image[] done, out Text[] counts);
                Ui.Set(layout, "blockIcons", icons);
                Ui.Set(layout, "successCheckIcon", done);
                Ui.Set(layout, "txtGoalAmouts", counts);
                Ui.Set(layout, "blockAtlas", a.atlas);
                goal.viewGoalItems[n - 1] = layout;
            }
            Ui.Set(topController, "goal", goal);

            UIIngameTopScore score = Ui.UI(top.transform, "ScoreBar", 400f, 0f, 200f, 200f).AddComponent<UIIngameTopScore>();
            Slider slider = Ui.UI(score.transform, "ScoreSlider", 0f, -60f, 200f, 20f).AddComponent<Slider>();
            var medals = new GameObject[3];
            var stars = new GameObject[3];
            // Three medals on the slider and three stars above it. The stars sit at x -60, 0 and
            // 60.
            for (int i = 0; i < 3; i++)
            {
                medals[i] = Ui.Img(slider.transform, "Medal" + (i + 1), 0f, 0f, 20f, 20f).gameObject;
                stars[i] = Ui.Img(score.transform, "Star" + (i + 1), -60f + 60f * i, 60f, 50f, 50f).gameObject;
                stars[i].AddComponent<PrintedImage>();
            }
            Ui.Set(score, "scoreSlider", slider);
            Ui.Set(score, "txtScore", Ui.Txt(score.transform, "Score"));
            Ui.Set(score, "medalIcons", medals);
            Ui.Set(score, "TrophyIcons", stars);
            Ui.Set(topController, "score", score);

            GameObject bottom = Ui.UI(mainGo.transform, "Bottom", 0f, -820f, W, 260f);
            UIIngameBottomController bottomController = bottom.AddComponent<UIIngameBottomController>();
            // The array order fixes the item ids: index 0 is UIHammer with iid 1, through
            // UIColRemover with iid 4.
            var itemTypes = new[] { typeof(UIHammer), typeof(UIBomb), typeof(UIRowRemover), typeof(UIColRemover) };
            var items = new UIHardItem[4];
            for (int i = 0; i < 4; i++)
            {
                int iid = i + 1;
                // The buttons are spaced 200 pixels apart, at x -390, -190, 10 and 210. The pause
                // button at x 440 follows them.
                GameObject go = Ui.UI(bottom.transform, "Item" + iid, -390f + 200f * i, 0f, 160f, 160f);
                UIHardItem item = (UIHardItem)go.AddComponent(itemTypes[i]);
                Ui.Set(item, "_iid", iid);
                // The button calls SelectItem on its own item component.
                Button button = Ui.Btn(go.transform, "Item" + iid + "Button", item, "SelectItem");
                Ui.Set(item, "button", button);
                GameObject lockCover = Ui.Img(go.transform, "Item" + iid + "Locked").gameObject;
                lockCover.AddComponent<PrintedImage>();
                Ui.Set(item, "lockCoverObject", lockCover);
                Ui.Set(item, "txtUnLockLevel", Ui.Txt(lockCover.transform, "Item" + iid + "UnlockLevel", "Lv6", 0f, -60f));
                GameObject selected = Ui.Img(go.transform, "Item" + iid + "Selected").gameObject;
                selected.AddComponent<PrintedImage>();
                // The selection frame starts hidden.
                selected.SetActive(false);
                item.selectedEffect = selected;
                GameObject count = Ui.UI(go.transform, "Item" + iid + "CountRoot", 50f, 50f);
                Ui.Set(item, "countObject", count);
                Ui.Set(item, "txtCount", Ui.Txt(count.transform, "Item" + iid + "Count"));
                Image plus = Ui.Img(count.transform, "Item" + iid + "Plus");
                plus.gameObject.AddComponent<PrintedImage>();
                Ui.Set(item, "iconPlus", plus);
                Ui.Set(item, "iconFree", Ui.Img(count.transform, "Item" + iid + "Free"));
                items[i] = item;
            }
            Ui.Set(bottomController, "uIHardItems", items);
            // The pause button calls BtnPause on the GameManager, not on the bottom controller.
            Ui.Set(bottomController, "btnPause", Ui.Btn(bottom.transform, "PauseButton", gm, "BtnPause", null, 440f, 0f).gameObject);

            Ui.Set(main, "_uiTopController", topController);
            Ui.Set(main, "_uiBottomController", bottomController);
            // The cheat button calls ShowCheat on UIIngameMain, which is also given the cheat
            // panel built by Cheat.
            Ui.Set(main, "_btnCheat", Ui.Btn(mainGo.transform, "CheatButton", main, "ShowCheat", null, 440f, 600f));
            Ui.Set(main, "_cheat", Cheat(mainGo.transform));
            return main;
        }

        // The hard item manager (selection, description, blocker) and the factory of item prefabs.
        static void HardItems(Transform canvas, HintController hint, InputController input, IngameAssets a)
        {
            // The manager and the factory are root objects outside the canvas. Only their
            // description, spec image and blocker are under the canvas.
            GameObject itemsGo = Ui.Obj(null, "HardItemManager");
            HardItemManager itemManager = itemsGo.AddComponent<HardItemManager>();
            Ui.Set(itemManager, "hintController", hint);
            Ui.Set(itemManager, "inputController", input);
            UIIngameItemDescription desc = Ui.UI(canvas, "ItemDescription", 0f, -600f).AddComponent<UIIngameItemDescription>();
            Ui.Set(desc, "txtItemIcon", Ui.Img(desc.transform, "ItemDescIcon"));
            Ui.Set(desc, "txtItemName", Ui.Txt(desc.transform, "ItemDescName"));
            Ui.Set(desc, "txtItemDesc", Ui.Txt(desc.transform, "ItemDescText", "", 0f, -60f));
            Ui.Set(itemManager, "ItemDesc", desc);
            Ui.Set(itemManager, "ItemSpec", Ui.Img(canvas, "ItemSpec"));
            // A full-screen image that starts hidden and is handed to the manager.
            GameObject itemBlocker = Ui.Img(canvas, "ItemBlocker", 0f, 0f, W, H).gameObject;
            itemBlocker.SetActive(false);
            Ui.Set(itemManager, "blocker", itemBlocker);
            // An empty array, so no objects are set as layer-change targets.
            Ui.Set(itemManager, "changeLayerTargets", new GameObject[0]);
            HardItemFactory itemFactory = Ui.Obj(null, "HardItemFactory").AddComponent<HardItemFactory>();
            // The factory's existing prefab dictionary is filled in place with the item prefabs
            // from the assets, under the same int keys.
            var itemPrefabs = Ui.Get<RotaryHeart.Lib.SerializableDictionary.IntGameObjectDictionary>(itemFactory, "itemPrefabs");
            foreach (var item in a.hardItems)
                itemPrefabs[item.Key] = item.Value;
        }

        // n goal slots in a row: icon (printed with its sprite, the goal code), count, and done mark.
        static void GoalSlots(Transform parent, int n, out Image[] icons, out Image[] done, out Text[] counts)
        {
            icons = new Image[n];
            done = new Image[n];
            counts = new Text[n];
            for (int i = 0; i < n; i++)
            {
                // Centres n slots 130 pixels apart around x 0. For n = 3 this gives -130, 0 and
                // 130; for n = 4 it gives -195, -65, 65 and 195.
                float x = (i - (n - 1) / 2f) * 130f;
                icons[i] = Ui.Img(parent, "Goal" + (i + 1) + "Icon", x, 20f, 100f, 100f);
                icons[i].gameObject.AddComponent<PrintedImage>();
                counts[i] = Ui.Txt(parent, "Goal" + (i + 1) + "Left", "", x, -60f);
                // The done mark sits at the same spot as the count, 80 pixels under the icon.
                done[i] = Ui.Img(parent, "Goal" + (i + 1) + "Done", x, -60f, 60f, 60f);
                done[i].gameObject.AddComponent<PrintedImage>();
            }
        }

        // ---- the makers' debug tools ----

        // The cheat panel: one button per IngameCheat method (it hides itself at Start).
        static IngameCheat Cheat(Transform parent)
        {
            IngameCheat cheat = Ui.UI(parent, "IngameCheat", 0f, 0f, W, H).AddComponent<IngameCheat>();
            // Each string is the name of the IngameCheat method its button calls.
            string[] methods = { "CreateBoomerang", "CreateUFO", "CreateTNT", "CreateRocket", "CreateRope",
                "CreateAcrylic", "CreatePudding", "CreateCushion", "CreateCement", "MoveCountTo3" };
            for (int i = 0; i < methods.Length; i++)
                Ui.Btn(cheat.transform, "Cheat" + methods[i].Replace("Create", ""), cheat, methods[i], null, 420f, 450f - 100f * i);
            return cheat;
        }

        // Test's buttons, the block maker (no buttons: its methods take a cell) and the screenshot uploader.
        static void DebugTools(Transform canvas)
        {
            Test test = Ui.UI(canvas, "Test", -420f, 0f).AddComponent<Test>();
            Ui.Set(test, "inputLevel", Ui.UI(test.transform, "InputLevel").AddComponent<InputField>());
            string[] methods = { "CreateUFO", "CreateRocket", "CreateTNT", "LevelStart" };
            for (int i = 0; i < methods.Length; i++)
                Ui.Btn(test.transform, "Test" + methods[i].Replace("Create", ""), test, methods[i], null, 0f, 300f - 100f * i);
            Ui.Obj(null, "TestBlockMaker").AddComponent<TestBlockMaker>();
            Ui.Obj(null, "ScreenCaptureAndSend").AddComponent<ScreenCaptureAndSend>();
        }

        // ---- popups ----

        // A popup prefab that slides in (PopUpForIngame), with a title and the close button it hooks itself.
        static T Popup<T>(string name, string title, string closeName) where T : PopUpForIngame
        {
            // Every popup is an 800 by 1000 prefab. Its title sits at y 400 and its close button
            // at y -420.
            GameObject p = Ui.Prefab(name, 800f, 1000f);
            T popup = p.AddComponent<T>();
            if (title != null)
                Ui.Txt(p.transform, name + "Title", title, 0f, 400f);
            if (closeName != null)
                Ui.Set(popup, "btnClose", Ui.Btn(p.transform, closeName, null, null, null, 0f, -420f, collider: true));
            return popup;
        }

        /// <summary>
        /// Popup buttons call the named method on the popup itself, with an optional string
        /// argument, and always get a collider. By default they sit at x 0, y -300.
        /// </summary>
        static Button Btn(Component popup, string name, string method, string arg = null, float x = 0f, float y = -300f)
        {
            return Ui.Btn(popup.transform, name, popup, method, arg, x, y, collider: true);
        }

        // One goal layout per goal count (1..4) for the start and fail slides.
        static UIGoalItem[] GoalLayouts(Transform parent, IngameAssets a)
        {
            // Builds the same 1..4 goal-count layouts as the HUD, but with UIGoalItem so the start
            // and fail slides can each hold their own set.
            var layouts = new UIGoalItem[4];
            for (int n = 1; n <= 4; n++)
            {
                UIGoalItem layout = Ui.UI(parent, "GoalLayout" + n).AddComponent<UIGoalItem>();
                GoalSlots(layout.transform, n, out Image[] icons, out Image[] done, out Text[] counts);
                Ui.Set(layout, "blockIcons", icons);
                Ui.Set(layout, "successCheckIcon", done);
                Ui.Set(layout, "txtGoalAmouts", counts);
                Ui.Set(layout, "blockAtlas", a.atlas);
                layouts[n - 1] = layout;
            }
            return layouts;
        }

        static GameObject LevelStartSlide(IngameAssets a)
        {
            var popup = Popup<PopUpLevelStartSlidePopUp>("PopUpLevelStartSlidePopUp", "Goals", null);
            // A full-screen catcher: a tap anywhere closes the slide (unless a boost was taken).
            Button other = Ui.Btn(popup.transform, "TapToClose", popup, "ClickOnOtherArea");
            ((RectTransform)other.transform).sizeDelta = new Vector2(W, H);
            // The popup is given the catcher's Image, not the Button.
            Ui.Set(popup, "otherClickCheckButton", other.GetComponent<Image>());
            Ui.Set(popup, "_uiGoals", GoalLayouts(popup.transform, a));
            GameObject boost = Ui.UI(popup.transform, "FreeBoost", 0f, -250f);
            Ui.Txt(boost.transform, "FreeBoostText", "Start with a booster!", 0f, 60f);
            // No colliders: this popup's own slide-in never enables them again.
            Ui.Btn(boost.transform, "BoostByJewelButton", popup, "BoostByJewel", null, -150f, 0f);
            Ui.Btn(boost.transform, "BoostByADButton", popup, "BoostByAD", null, 150f, 0f);
            Ui.Set(popup, "_freeBoostRoot", boost);
            return popup.gameObject;
        }

        static GameObject LevelSuccess()
        {
            var popup = Popup<PopUpLevelSuccess>("PopUpLevelSuccess", "Level complete!", "ContinueButton");
            Ui.Txt(popup.transform, "CoinsLabel", "Coins earned", 0f, 100f);
            Ui.Set(popup, "txtObtainCoin", Ui.Txt(popup.transform, "CoinsEarned", "", 0f, 0f));
            return popup.gameObject;
        }

        static GameObject LevelFail(IngameAssets a)
        {
            var popup = Popup<PopUpLevelFailSlide>("PopUpLevelFailSlide", "Out of moves!", "GiveUpButton");
            Ui.Set(popup, "_uiGoals", GoalLayouts(popup.transform, a));
            // The offer text is fixed; the BuyMove handler decides what a purchase does.
            Ui.Txt(popup.transform, "BuyMovesText", "Play on with 5 more moves for 30 gems", 0f, -200f);
            Btn(popup, "BuyMovesButton", "BuyMove");
            return popup.gameObject;
        }

        static GameObject MoveRewardAD()
        {
            var popup = Popup<PopUpIngameMoveRewardAD>("PopUpIngameMoveRewardAD", "Free moves", "NoThanksButton");
            Ui.Txt(popup.transform, "WatchAdText", "Watch an ad for 3 more moves", 0f, 100f);
            Btn(popup, "WatchAdButton", "AddByAD");
            return popup.gameObject;
        }

        static GameObject Option()
        {
            var popup = Popup<PopUpOptionIngame>("PopUpOptionIngame", "Paused", "CloseButton");
            Ui.Txt(popup.transform, "SFXLabel", "Sound effects", -200f, 150f);
            // Each on/off pair shares one position and passes opposite string arguments to the
            // same toggle method. The two popup fields hold the two GameObjects separately.
            Ui.Set(popup, "btnSFXOn", Btn(popup, "SFXOnButton", "ToggleSFX", "false", 200f, 150f).gameObject);
            Ui.Set(popup, "btnSFXOff", Btn(popup, "SFXOffButton", "ToggleSFX", "true", 200f, 150f).gameObject);
            Ui.Txt(popup.transform, "BGMLabel", "Music", -200f, 0f);
            Ui.Set(popup, "btnBGMOn", Btn(popup, "BGMOnButton", "ToggleBGM", "false", 200f, 0f).gameObject);
            Ui.Set(popup, "btnBGMOff", Btn(popup, "BGMOffButton", "ToggleBGM", "true", 200f, 0f).gameObject);
            // Resume and quit lie on the default row y -300, at x -200 and 200.
            Btn(popup, "ResumeButton", "Resume", null, -200f);
            Btn(popup, "QuitLevelButton", "GameExit", null, 200f);
            return popup.gameObject;
        }

        static GameObject Quit()
        {
            var popup = Popup<PopUpExitIngame>("PopUpExitIngame", "Leave the level?", "CancelButton");
            Ui.Txt(popup.transform, "QuitText", "Your progress in this level will be lost.", 0f, 100f);
            Btn(popup, "QuitButton", "GameExit");
            return popup.gameObject;
        }

        static GameObject ItemStore()
        {
            var popup = Popup<PopUpIngameItemShop>("PopUpIngameItemShop", null, "CloseButton");
            Ui.Set(popup, "txtTitle", Ui.Txt(popup.transform, "ItemName", "", 0f, 300f));
            Ui.Set(popup, "txtDesc", Ui.Txt(popup.transform, "ItemDesc", "", 0f, 220f));
            var bundles = new List<ItemShopItem>();
            for (int b = 0; b < 3; b++)
            {
                // The three bundles are stacked 150 pixels apart, at y 80, -70 and -220.
                float y = 80f - 150f * b;
                ItemShopItem bundle = Ui.UI(popup.transform, "Bundle" + (b + 1), 0f, y).AddComponent<ItemShopItem>();
                var icons = new List<GameObject>();
                for (int iid = 1; iid <= 4; iid++)
                    icons.Add(Ui.Img(bundle.transform, "Bundle" + (b + 1) + "Item" + iid, -250f, 0f).gameObject);
                Ui.Set(bundle, "_itemIcons", icons);
                Ui.Set(bundle, "_txtCount", Ui.Txt(bundle.transform, "Bundle" + (b + 1) + "Count", "", -100f, 0f));
                Ui.Set(bundle, "_txtPrice", Ui.Txt(bundle.transform, "Bundle" + (b + 1) + "Price", "", 80f, 0f));
                Ui.Btn(bundle.transform, "Buy" + (b + 1), bundle, "Buy", null, 250f, 0f, collider: true);
                bundles.Add(bundle);
            }
            Ui.Set(popup, "items", bundles);
            return popup.gameObject;
        }

        static GameObject ItemRewardAD()
        {
            var popup = Popup<PopUpIngameItemRewardAD>("PopUpIngameItemRewardAD", "Free item", "NoThanksButton");
            var icons = new List<Image>();
            for (int iid = 1; iid <= 4; iid++)
            {
                // The four reward icons share one position, with ids 1..4 in list order.
                Image icon = Ui.Img(popup.transform, "RewardItem" + iid, 0f, 150f);
                icon.gameObject.AddComponent<PrintedImage>();
                icons.Add(icon);
            }
            Ui.Set(popup, "_icons", icons);
            Ui.Txt(popup.transform, "WatchAdText", "Watch an ad for one of these", 0f, 0f);
            Btn(popup, "WatchAdButton", "BoostByAD");
            return popup.gameObject;
        }

        // ---- the board as text ----

        // Level, moves, score and goals left, then the board's block codes, row 8 at the top:
        // ".." an empty cell, "##" no cell, "||" a sleeping (pipe) cell; HP after the code; a
        // block cover (rope, pudding, acrylic) shows in place of its block, which the line under
        // the board names. Marks on the cell's tiles: "~" ice cover (then its HP if above 1),
        // "^" hidden goal (sofa), "*" splash paint, "_" water; last "!" while the hint pulses the
        // block (scaled below 1).
        public static string PrintBoard()
        {
            // Gives null in any other scene, and also before the map is loaded or while it has no
            // slots, so a caller must handle null.
            if (SceneManager.GetActiveScene().name != Name)
                return null;
            MapDataManager map = Object.FindObjectOfType<MapDataManager>();
            IngameDataStorage data = Object.FindObjectOfType<IngameDataStorage>();
            if (map == null || data == null || data.loadedLevelData == null || map.GetAllSlots().Count == 0)
                return null;
            ScoreManager score = Object.FindObjectOfType<ScoreManager>();
            var sb = new StringBuilder();
            sb.Append("board: level ").Append(data.loadedLevelData.gid)
              .Append(", moves ").Append(data.moveCount.Value)
              .Append(", score ").Append(score != null ? score.totalScore.Value : 0)
              .Append(", goals left");
            foreach (var goal in data.goalBlocks)
            {
                // TryGetValue leaves left at 0 when the key is missing. A goal K with 3 left of 10
                // prints " K 3/10".
                data.collectGoals.TryGetValue(goal.Key, out int left);
                sb.Append(' ').Append(goal.Key).Append(' ').Append(left).Append('/').Append(goal.Value);
            }
            InputController input = Object.FindObjectOfType<InputController>();
            // As InputController reads touches: between turns, not locked, no popup open.
            bool open = input != null && TurnCompleteController.IS_TURN_COMPLETE && input.CurrentState != INPUT_STATE.LOCK
                && PopupManager.Instance.GetActivePopup() == null;
            // The status ends the header line, and the board rows follow.
            sb.Append(open ? ", input open" : ", input locked").Append('\n');
            var cells = new string[GameDefine.MAX_COL];
            // Rows are counted down from MAX_ROW - 1, so the top row prints first, as the board
            // appears on screen.
            for (int row = GameDefine.MAX_ROW - 1; row >= 0; row--)
            {
                for (int col = 0; col < GameDefine.MAX_COL; col++)
                    cells[col] = Cell(map.getTileSlot(col, row)).PadRight(4);
                sb.Append(row).Append("  ").Append(string.Join(" ", cells).TrimEnd()).Append('\n');
            }
            for (int col = 0; col < GameDefine.MAX_COL; col++)
                cells[col] = col.ToString().PadRight(4);
            // The column index line is indented 3 spaces to match a one-digit row number plus its
            // two spaces.
            sb.Append("   ").Append(string.Join(" ", cells).TrimEnd()).Append('\n');
            var covered = new List<string>();
            // The covered list walks all slots and names the block that getBlock returns under
            // each cover, as "col,row code".
            foreach (TileSlot slot in map.GetAllSlots())
                if (slot.GetCover() != null)
                    covered.Add(slot.col + "," + slot.row + " " + slot.getBlock().code);
            if (covered.Count > 0)
                sb.Append("under covers: ").Append(string.Join("; ", covered)).Append('\n');
            return sb.ToString();
        }

        static string Cell(TileSlot slot)
        {
            // A missing slot and a BLOCKING slot both print as "##".
            if (slot == null || slot.currentState == TILE_SLOT_STATE.BLOCKING)
                return "##";
            if (slot.IsSleep)
                return "||";
            Tile tile = slot.GetConnectedTile();
            // Builds the tile marks in a fixed order: ice, then hidden goal, then splash or water.
            // For example, a hide cover with HP 2 on a goal tile with splash paint gives "~2^*". A
            // cover with HP 1 gives just "~".
            string ice = (slot.GetConnectedTileCover() is TileHideCover cover ? "~" + (cover.hp > 1 ? cover.hp.ToString() : "") : "")
                + (slot.GetTileModeGoalTile() != null ? "^" : "")
                + (tile is TileSplash ? "*" : tile is TileWater ? "_" : "");
            Block block = slot.getBlock();
            if (block == null)
                return ".." + ice;
            // When a block has a cover, the cover's code and HP print instead of the block's.
            if (block.GetBlockCover() != null)
                block = block.GetBlockCover();
            string code = block.code;
            // A rocket appends 0 for COL direction, 1 for any other, and then its matching code.
            if (block is BlockRocket rocket)
                code += (rocket.GetDirection() == BLOCK_ROCKET_DIRECTION.COL ? "0" : "1") + rocket.Matching_Code;
            else if (block is SpecialBlock && !(block is BlockUFO))
                code += block.Matching_Code;
            else if (block is IHPBlock hp && (hp.GetHP() > 1 || block is BlockCover))
                code += hp.GetHP();
            // The "!" follows the tile marks and depends only on the block's x scale being under
            // 1.
            return code + ice + (block.transform.localScale.x < 1f ? "!" : "");
        }
    }
}
