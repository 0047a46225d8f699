// Scene _2_Lobby: the home-story episode view with its decoration slots, the lobby bars, the item
// select window, cutscenes, blueprint, tutorial, particle pool, popups and the loading blocker.
using CoverFlow;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Example
{
    /// <summary>
    /// Builds the lobby in one pass: each helper below returns the component it made, and Build
    /// hands those components to their owners through Ui.Set, so a helper must run before the Set
    /// calls that use its result.
    /// </summary>
    public static class LobbySceneBuilder
    {
        public const string Name = "_2_Lobby";

        /// <summary>
        /// Both are read from Screen on every use, so each full-screen rect takes the pixel size of
        /// the screen at the moment Build runs.
        /// </summary>
        static float W => Screen.width;
        static float H => Screen.height;

        public static void Build()
        {
            EpisodeAssets.Register();

            GameObject cam = Ui.Obj(null, "Main Camera");
            // The MainCamera tag is what lets Camera.main find this camera.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            MultiScaleCameraHomeStory scaler = cam.AddComponent<MultiScaleCameraHomeStory>();
            scaler.scalePolicy = ScalePolicy.FIXED_WIDTH;
            scaler.desiredWidth = 1080f;
            scaler.desiredHeight = 1920f;

            GameObject canvas = Ui.Canvas("Canvas_Lobby");
            Transform root = canvas.transform;

            // Episode view: background, then the slots that the container makes from prefSlotItem.
            GameObject episodeGo = Ui.UI(root, "EpisodeDataContainer", 0f, 0f, W, H);
            UIEpisodeDataContainer container = episodeGo.AddComponent<UIEpisodeDataContainer>();
            // The background is a button whose click goes to the container's OnClickBackground;
            // Ui.Btn is given no size here, so it is stretched to the full screen on the next
            // line.
            Button mainBG = Ui.Btn(episodeGo.transform, "MainBG", container, "OnClickBackground");
            ((RectTransform)mainBG.transform).sizeDelta = new Vector2(W, H);
            // The container gets the slot template from SlotItemPrefab, not live slots.
            container.prefSlotItem = SlotItemPrefab();

            // Lobby bars (they slide out while a slot, cutscene or window is open).
            GameObject mainGo = Ui.UI(root, "UILobbyMain", 0f, 0f, W, H);
            UILobbyMain main = mainGo.AddComponent<UILobbyMain>();
            // Top and Bottom both cover the whole screen, so the offsets of their children count
            // from the same frame; UILobbyMain later receives both rects as topObjects and
            // bottomObjects.
            GameObject top = Ui.UI(mainGo.transform, "Top", 0f, 0f, W, H);
            GameObject bottom = Ui.UI(mainGo.transform, "Bottom", 0f, 0f, W, H);

            GameObject info = Ui.UI(top.transform, "TopUIGroupInfo", 0f, 860f, W, 200f);
            UITopUIGroupInfo topInfo = info.AddComponent<UITopUIGroupInfo>();
            // This one Text goes to two owners: topInfo gets it as heartCount and lifeTimer as
            // textLifeCount below, so both write into the same label.
            Text lifeCount = Ui.Txt(info.transform, "LifeCount", "", -420f, 0f);
            Ui.Set(topInfo, "heartCount", lifeCount);
            Ui.Set(topInfo, "coinCount", Ui.Txt(info.transform, "CoinCount", "", -60f, 0f));
            Ui.Set(topInfo, "cashCount", Ui.Txt(info.transform, "CashCount", "", 200f, 0f));

            GameObject timerGo = Ui.UI(top.transform, "LifeTimer", -420f, 800f);
            UILifeTimer lifeTimer = timerGo.AddComponent<UILifeTimer>();
            // The same add-life button is handed over twice below, once as the Button and once as
            // its GameObject.
            Button addLife = Ui.Btn(timerGo.transform, "AddLifeButton", lifeTimer, "OnAddLifeButton", null, 100f, 0f);
            Ui.Set(lifeTimer, "textLifeCount", lifeCount);
            Ui.Set(lifeTimer, "textTime", Ui.Txt(timerGo.transform, "LifeTime", "", 0f, -40f));
            Ui.Set(lifeTimer, "addLifeButton", addLife);
            Ui.Set(lifeTimer, "addLifeButtonObject", addLife.gameObject);
            Ui.Set(lifeTimer, "unlimitedIcon", Ui.Img(timerGo.transform, "UnlimitedIcon").gameObject);

            Button option = Ui.Btn(top.transform, "OptionButton", main, "OnOptionButton", null, 440f, 860f);
            Button shop = Ui.Btn(top.transform, "JewelShopButton", main, "OnOpenJewelShop", null, 320f, 860f);

            // Level start and episode select get no click target here; they are wired to
            // LobbyScene with Ui.Wire at the end of Build, once that component exists.
            Button levelStart = Ui.Btn(bottom.transform, "LevelStartButton", null, null, null, 0f, -820f);
            Text playLevelNo = Ui.Txt(levelStart.transform, "PlayLevelNo");
            Button episodeSelect = Ui.Btn(bottom.transform, "EpisodeSelectButton", null, null, null, -380f, -820f);
            Button bluePrint = Ui.Btn(bottom.transform, "BluePrintButton", main, "OnShowBluePrint", null, 380f, -820f);
            GameObject packGo = Ui.UI(bottom.transform, "StarterPack", -400f, -600f);
            LobbyStaterPackButton pack = packGo.AddComponent<LobbyStaterPackButton>();
            Ui.Set(pack, "txtTime", Ui.Txt(packGo.transform, "StarterPackButtonTime", "", 0f, -60f));
            Ui.Btn(packGo.transform, "StarterPackButton", pack, "PopUpStarterPack");

            Ui.Set(main, "topObjects", (RectTransform)top.transform);
            Ui.Set(main, "bottomObjects", (RectTransform)bottom.transform);
            // These five buttons go to UILobbyMain as one array in this order; the starter pack
            // button is not among them.
            Ui.Set(main, "buttons", new[] { option, shop, levelStart, episodeSelect, bluePrint });
            Ui.Set(main, "topUIGroupInfo", topInfo);

            // These parts are added to the canvas after the lobby bars, and in UGUI a later
            // sibling is drawn over an earlier one.
            UISlotItemSelectWindow select = SelectWindow(root);
            UICutscene cutscene = Cutscene(root);
            UIBluePrintEffect blueprint = BluePrint(root);
            // The same blueprint effect is given to both UILobbyMain and the episode container.
            Ui.Set(main, "bluePrintEffect", blueprint);

            // The container receives the background's Image, not the Button that carries it.
            Ui.Set(container, "mainBG", mainBG.GetComponent<Image>());
            Ui.Set(container, "uiCutscene", cutscene);
            Ui.Set(container, "bluePrintEffect", blueprint);

            Tutorial(root, levelStart.gameObject);
            Particles(root);
            // The popup library is created after the tutorial and the particle pool, so it sits
            // above them in sibling order.
            Popups.BuildLibrary(root);

            GameObject blockerGo = Ui.UI(root, "UILoadingBlocker", 0f, 0f, W, H);
            UILoadingBlocker blocker = blockerGo.AddComponent<UILoadingBlocker>();
            // The blocker image covers the full screen, and it is built hidden.
            blocker.goBlocker = Ui.Img(blockerGo.transform, "LoadingBlocker", 0f, 0f, W, H).gameObject;
            blocker.goBlocker.SetActive(false);

            // The lobby controller sits on the last object, so its Start (which may open the starter
            // pack popup) runs after LobbyStaterPackButton.Start has made the offer's countdown.
            LobbyScene lobby = Ui.UI(root, "LobbyScene", 0f, 0f, W, H).AddComponent<LobbyScene>();
            // Ui.Wire hooks the two bottom buttons that were left without a target to LobbyScene
            // methods.
            Ui.Wire(levelStart, lobby, "OnLevelStart");
            Ui.Wire(episodeSelect, lobby, "OnOpenEpisodeSelect");
            Ui.Set(lobby, "playLevelNo", playLevelNo);
            Ui.Set(lobby, "episodeDataContainer", container);
            Ui.Set(lobby, "uiSlotItemSelectWindow", select);
            // LobbyScene receives the episode select window as a prefab, not as a live window.
            Ui.Set(lobby, "prefEpisodeSelectWindow", EpisodeSelectWindowPrefab());
        }

        // One decoration slot: its picture, a button over it, the activated icon, and the drag-and-drop
        // icon (active in the prefab: the slot's state machine looks its UIDragDrop up when it is made).
        static GameObject SlotItemPrefab()
        {
            // The slot is 200 by 200, and its picture, button and drop area take the same size.
            GameObject s = Ui.Prefab("SlotItem", 200f, 200f);
            UIEpisodeSlotItem item = s.AddComponent<UIEpisodeSlotItem>();
            item.decorationImage = Ui.Img(s.transform, "DecorationImage", 0f, 0f, 200f, 200f);
            // The slot button and the activated SlotIcon both call OnClickIcon, so a click on
            // either reaches the same handler.
            item.slotButton = Ui.Btn(s.transform, "SlotButton", item, "OnClickIcon");
            ((RectTransform)item.slotButton.transform).sizeDelta = new Vector2(200f, 200f);

            item.goIconActivated = Ui.UI(s.transform, "IconActivated");
            item.slotIcon = Ui.Btn(item.goIconActivated.transform, "SlotIcon", item, "OnClickIcon").GetComponent<Image>();
            // The activated icon starts hidden in the prefab.
            item.goIconActivated.SetActive(false);

            GameObject selectable = Ui.UI(s.transform, "IconSelectable");
            item.goIconSelectable = selectable;
            UIDropArea drop = Ui.UI(selectable.transform, "DropArea", 0f, 0f, 200f, 200f).AddComponent<UIDropArea>();
            GameObject pointer = Ui.Img(selectable.transform, "DropPointer", 0f, 120f, 60f, 60f).gameObject;
            // DragIcon at (-250, 225) and Info at (-250, 350) sit in one column to the upper left
            // of the slot, 125 apart vertically.
            GameObject dragGo = Ui.UI(selectable.transform, "DragIcon", -250f, 225f, 150f, 150f);
            UIDragDrop drag = dragGo.AddComponent<UIDragDrop>();
            item.slotIconDrag = Ui.Img(dragGo.transform, "DragIconImage", 0f, 0f, 150f, 150f);
            GameObject infoGo = Ui.UI(selectable.transform, "Info", -250f, 350f, 300f, 120f);
            item.textItemName = Ui.Txt(infoGo.transform, "ItemName", "", 0f, 30f);
            item.textPrice = Ui.Txt(infoGo.transform, "Price", "", 0f, -30f);
            // UIDragDrop gets the drop area, the pointer shown over it, and the rects of the drag
            // image and the info box.
            Ui.Set(drag, "targetDropArea", drop);
            Ui.Set(drag, "drapAreaPointer", pointer);
            Ui.Set(drag, "iconImage", (RectTransform)item.slotIconDrag.transform);
            Ui.Set(drag, "infoObject", (RectTransform)infoGo.transform);
            // DragBinding is given the same UIDragDrop and the rect of the same drop area.
            DragBinding binding = dragGo.AddComponent<DragBinding>();
            binding.target = drag;
            binding.dropTarget = (RectTransform)drop.transform;
            return s;
        }

        static UISlotItemSelectWindow SelectWindow(Transform root)
        {
            // The window is a full-width strip 500 tall, centered 650 below the middle of the
            // canvas.
            GameObject go = Ui.UI(root, "SlotItemSelectWindow", 0f, -650f, W, 500f);
            UISlotItemSelectWindow window = go.AddComponent<UISlotItemSelectWindow>();
            GameObject ui = Ui.UI(go.transform, "SelectWindowUI", 0f, 0f, W, 500f);
            var icons = new Image[3];
            var frames = new Transform[3];
            // For i = 0, 1, 2 the frames sit at x = -300, 0 and 300, and each passes its index as
            // the string "0", "1" or "2" to OnSelectObject.
            for (int i = 0; i < 3; i++)
            {
                Button frame = Ui.Btn(ui.transform, "Item" + (i + 1), window, "OnSelectObject", i.ToString(), -300f + 300f * i, 50f);
                frames[i] = frame.transform;
                icons[i] = Ui.Img(frame.transform, "Item" + (i + 1) + "Icon");
            }
            // The marker is a child of the first frame, so it starts on item 1.
            Transform marker = Ui.Img(frames[0], "SelectMarker").transform;
            Ui.Btn(ui.transform, "ConfirmButton", window, "OnConfirmButton", null, 200f, -170f);
            Ui.Btn(ui.transform, "CancelButton", window, "OnCancelButton", null, -200f, -170f);
            Ui.Set(window, "imageSelectable", icons);
            Ui.Set(window, "imageSelectableBG", frames);
            Ui.Set(window, "goUIObjects", ui);
            Ui.Set(window, "selectMarker", marker);
            Ui.Set(window, "openEffectPos", Ui.UI(go.transform, "OpenEffectPos").transform);
            Ui.Set(window, "closeEffectPos", Ui.UI(go.transform, "CloseEffectPos").transform);
            // Only the inner UI is hidden; the window object itself stays active.
            ui.SetActive(false);
            return window;
        }

        static UICutscene Cutscene(Transform root)
        {
            GameObject go = Ui.UI(root, "Cutscene", 0f, 0f, W, H);
            UICutscene cutscene = go.AddComponent<UICutscene>();
            // The next button covers the whole screen, so a click anywhere advances the cutscene.
            Button next = Ui.Btn(go.transform, "CutsceneNext", cutscene, "OnClick");
            ((RectTransform)next.transform).sizeDelta = new Vector2(W, H);
            Image blocker = next.GetComponent<Image>();
            // With its Image disabled the button has no graphic to receive raycasts, so clicks
            // pass through it until the image is turned on.
            blocker.enabled = false;
            // The letterbox bars rest out of view (top at +150, bottom at -150) and slide in by 300.
            GameObject topBar = Ui.UI(go.transform, "TopBar", 0f, 150f, W, H);
            // Each bar image is placed half a screen height from its bar's center (+H/2 for the
            // top, -H/2 for the bottom), and each image is 300 tall.
            Ui.Img(topBar.transform, "TopBarImage", 0f, H / 2f, W, 300f);
            GameObject bottomBar = Ui.UI(go.transform, "BottomBar", 0f, -150f, W, H);
            Ui.Img(bottomBar.transform, "BottomBarImage", 0f, -H / 2f, W, 300f);

            GameObject speakGo = Ui.UI(go.transform, "CharacterSpeaking", 0f, -500f, W, 400f);
            UICharacterSpeaking speaking = speakGo.AddComponent<UICharacterSpeaking>();
            GameObject balloon = Ui.Img(speakGo.transform, "MessageBG", 0f, 0f, 900f, 300f).gameObject;
            // Zero scale keeps the balloon and the character invisible while their objects stay
            // active.
            balloon.transform.localScale = Vector3.zero;
            Image character = Ui.Img(speakGo.transform, "Character", -700f, 0f, 300f, 400f);
            character.transform.localScale = Vector3.zero;
            Ui.Set(speaking, "messageBG", (RectTransform)balloon.transform);
            Ui.Set(speaking, "speakerName", Ui.Txt(balloon.transform, "SpeakerName", "", 0f, 100f));
            Ui.Set(speaking, "messageText", Ui.Txt(balloon.transform, "Message", "", 0f, -20f));
            Ui.Set(speaking, "characterImage", character);
            Ui.Set(speaking, "tweenTextBaloon", balloon.transform);
            Ui.Set(speaking, "tweenCharacter", character.transform);
            // The character atlas is a new, empty SpriteAtlas.
            Ui.Set(speaking, "characterAtlas", new SpriteAtlas());
            speakGo.SetActive(false);

            Ui.Set(cutscene, "blocker", blocker);
            Ui.Set(cutscene, "topBlocker", topBar.transform);
            Ui.Set(cutscene, "bottomBlocker", bottomBar.transform);
            Ui.Set(cutscene, "uiCharacterSpeaking", speaking);
            // The whole cutscene starts inactive; the component returned here can still be passed
            // to Ui.Set.
            go.SetActive(false);
            return cutscene;
        }

        static UIBluePrintEffect BluePrint(Transform root)
        {
            GameObject go = Ui.UI(root, "BluePrintEffect", 0f, 0f, W, H);
            UIBluePrintEffect effect = go.AddComponent<UIBluePrintEffect>();
            // The close button covers the full screen and also serves as the effect's goBlocker.
            Button close = Ui.Btn(go.transform, "BluePrintClose", effect, "UIClose");
            ((RectTransform)close.transform).sizeDelta = new Vector2(W, H);
            effect.goBlocker = close.gameObject;
            Image back = Ui.Img(go.transform, "Back", 0f, 0f, 900f, 1200f);
            back.gameObject.AddComponent<PrintedImage>();
            GameObject backMask = Ui.UI(go.transform, "BackMask", 0f, 0f, 900f, 1200f);
            GameObject grad = Ui.UI(go.transform, "GradOutter", 0f, 0f, 900f, 60f);
            // Front is offset by exactly half its own size (450 of 900, 600 of 1200).
            Image front = Ui.Img(go.transform, "Front", 450f, 600f, 900f, 1200f);
            Ui.Set(effect, "_Front", front.transform);
            Ui.Set(effect, "_Back", back.transform);
            Ui.Set(effect, "_GradOutter", grad.transform);
            Ui.Set(effect, "_BackMask", backMask.transform);
            Ui.Set(effect, "imageBack", back);
            Ui.Set(effect, "imageFront", front);
            // Both the close blocker and the effect root start inactive.
            close.gameObject.SetActive(false);
            go.SetActive(false);
            return effect;
        }

        // The first-slot tutorial: it starts inactive, and its Awake looks for the slot tag that the
        // episode view adds just before activating it.
        static void Tutorial(Transform root, GameObject startButton)
        {
            GameObject go = Ui.UI(root, "TutorialManager", 0f, 0f, W, H);
            TutorialManager manager = go.AddComponent<TutorialManager>();
            // The tutorial blocker is a full-screen image that the manager receives as a
            // GameObject.
            Image blocker = Ui.Img(go.transform, "TutorialBlocker", 0f, 0f, W, H);
            GameObject stepGo = Ui.UI(go.transform, "Tutorial_FirstSlot", 0f, 0f, W, H);
            Tutorial_FirstSlot firstSlot = stepGo.AddComponent<Tutorial_FirstSlot>();
            Ui.Set(manager, "blocker", blocker.gameObject);
            Ui.Set(manager, "first_step", firstSlot);

            // Both finger prefabs get an Image, while the DragAnimation prefab below gets none.
            GameObject finger = Ui.Prefab("Finger", 120f, 120f);
            finger.AddComponent<Image>();
            GameObject startFinger = Ui.Prefab("StartButtonFinger", 120f, 120f);
            startFinger.AddComponent<Image>();
            Ui.Set(firstSlot, "prefDragAnimation", Ui.Prefab("DragAnimation", 120f, 120f));
            Ui.Set(firstSlot, "prefFinger", finger);
            // Step 3 gets an empty array rather than null, and step 4 gets only the level start
            // button passed in.
            Ui.Set(firstSlot, "step3Targets", new GameObject[0]);
            Ui.Set(firstSlot, "prefStartButtonFinger", startFinger);
            Ui.Set(firstSlot, "step4Targets", new[] { startButton });
            stepGo.SetActive(false);
        }

        static void Particles(Transform root)
        {
            ParticlePoolManager pool = Ui.UI(root, "ParticlePoolManager").AddComponent<ParticlePoolManager>();
            // The pool gets four effect prefabs, each one second long; only SlotLoop loops.
            pool.Particle_SlotOpen = Effect("FX_SlotOpen", 1f, false);
            pool.Particle_SlotClose = Effect("FX_SlotClose", 1f, false);
            pool.Particle_SlotLoop = Effect("FX_SlotLoop", 1f, true);
            pool.Particle_NotEnoughCoin = Effect("FX_NotEnoughCoin", 1f, false);
        }

        static UIEffectPlayer Effect(string name, float duration, bool loop)
        {
            GameObject p = Ui.Prefab(name, 200f, 200f);
            UIEffectPlayer player = p.AddComponent<UIEffectPlayer>();
            ParticleSystem particle = p.AddComponent<ParticleSystem>();
            // MainModule is a struct, but its setters write straight to the particle system, so
            // the settings do not have to be assigned back.
            ParticleSystem.MainModule settings = particle.main;
            settings.duration = duration;
            settings.loop = loop;
            Ui.Set(player, "particle", particle);
            return player;
        }

        // Episode select: a cover flow of one cell per episode.
        static UIEpisodeSelectWindow EpisodeSelectWindowPrefab()
        {
            // The window prefab is screen-sized, and its title and close button sit 800 above and
            // below its center.
            GameObject w = Ui.Prefab("UIEpisodeSelectWindow", W, H);
            UIEpisodeSelectWindow window = w.AddComponent<UIEpisodeSelectWindow>();
            Ui.Txt(w.transform, "EpisodeSelectTitle", "Choose an episode", 0f, 800f);
            GameObject flow = Ui.UI(w.transform, "CoverFlow", 0f, 0f, W, 900f);
            UICoverFlowView view = flow.AddComponent<UICoverFlowView>();
            view.layout = flow.AddComponent<CoverFlowLayout>();
            // The layout puts the focused cell 0.3 screen widths right of the root.
            view.cellRoot = Ui.UI(flow.transform, "Cells", -0.3f * W, 0f).transform;
            view.cellPrefab = EpisodeCellPrefab();
            Ui.Set(window, "coverFlow", view);
            Ui.Btn(w.transform, "CloseEpisodeSelect", window, "OnClose", null, 0f, -800f);
            return window;
        }

        static UIEpisodeSelectCell EpisodeCellPrefab()
        {
            GameObject c = Ui.Prefab("EpisodeCell", 600f, 800f);
            UIEpisodeSelectCell cell = c.AddComponent<UIEpisodeSelectCell>();
            // Each cell carries its own Canvas, which the cell receives as myCanvas.
            Ui.Set(cell, "myCanvas", c.AddComponent<Canvas>());
            // The card and the EnterEpisode button both call the cell's OnClick; the disabled
            // variant is a plain image at the same spot as the enter button.
            Ui.Btn(c.transform, "EpisodeCard", cell, "OnClick");
            Ui.Set(cell, "episodeImage", Ui.Img(c.transform, "EpisodeImage", 0f, 100f, 560f, 500f));
            Ui.Set(cell, "bgAtlas", new SpriteAtlas());
            Ui.Set(cell, "textTitle", Ui.Txt(c.transform, "EpisodeTitle", "", 0f, -200f));
            Ui.Set(cell, "textDesc", Ui.Txt(c.transform, "EpisodeDesc", "", 0f, -260f));
            GameObject complete = Ui.Img(c.transform, "EpisodeComplete").gameObject;
            complete.AddComponent<PrintedImage>();
            GameObject locked = Ui.Img(c.transform, "EpisodeLocked").gameObject;
            locked.AddComponent<PrintedImage>();
            Ui.Set(cell, "completeObj", complete);
            Ui.Set(cell, "lockObj", locked);
            Ui.Set(cell, "buttonEnterEnabled", Ui.Btn(c.transform, "EnterEpisode", cell, "OnClick", null, 0f, -340f).gameObject);
            Ui.Set(cell, "buttonEnterDisabled", Ui.Img(c.transform, "EnterEpisodeDisabled", 0f, -340f).gameObject);
            return cell;
        }
    }
}
