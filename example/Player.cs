// The Unity player's part: scene registration, settings, the typed commands, and the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Turns typed commands into game input and prints the screen as text. Execute parses a line
    /// and injects input through Input, Engine or a button's onClick. It then runs frames for
    /// SettleSeconds and returns Screen(). The static members (RegisterScenes, ApplySettings, Run)
    /// are called before an instance's Loop, as Program does. Instances keep no fields, so every
    /// Screen or FindButton call rescans the live scene.
    /// </summary>
    public class Player
    {
        // Set by the level scene: the board as text, printed after the rest of the screen.
        public static Func<string> BoardPrinter;

        // Simulated time run after each command, so that the game settles before the screen is read.
        public const float SettleSeconds = 0.5f;

        /// <summary>
        /// Maps each builder's Name to its Build so that SceneManager.LoadScene can find the scene
        /// by name. Program calls this before its first LoadScene.
        /// </summary>
        public static void RegisterScenes()
        {
            SceneManager.RegisterScene(InitSceneBuilder.Name, InitSceneBuilder.Build);
            SceneManager.RegisterScene(LoginSceneBuilder.Name, LoginSceneBuilder.Build);
            SceneManager.RegisterScene(LobbySceneBuilder.Name, LobbySceneBuilder.Build);
            SceneManager.RegisterScene(IngameSceneBuilder.Name, IngameSceneBuilder.Build);
            SceneManager.RegisterScene(TestIntroSceneBuilder.Name, TestIntroSceneBuilder.Build);
        }

        // The server addresses, as the settings object of a scene would hold them, and whether the network is up.
        public static void ApplySettings(string serverUrl)
        {
            SettingValues settings = Singleton<SettingValues>.Instance;
            settings.GameServerUrl = serverUrl;
            settings.LevelSpecUrl = serverUrl + "/spec";
            settings.TestSpecUrl = serverUrl + "/spec";
            settings.ScreenshotUploadUrl = serverUrl + "/upload";
            // The check is exact string equality with Program.NoServerUrl. Only the --no-server
            // case reports NotReachable; any other URL reports reachable over the local network.
            Application.internetReachability = serverUrl == Program.NoServerUrl ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        // Runs frames for that much simulated time (or until the game quits).
        public static void Run(float seconds)
        {
            // The end time is fixed once. With the clock at 10.0 and seconds 0.5, frames step
            // while the clock is below 10.499999. The tiny margin keeps a rounding residue from
            // adding one extra frame. Zero or negative seconds step no frame. Quit is checked
            // before each frame.
            double end = Time.realtimeSinceStartup + seconds - 1e-6;
            while (Time.realtimeSinceStartup < end && !Engine.QuitRequested)
                Engine.Step();
        }

        // Runs one command line; returns what to print (an error line, or the screen).
        public string Execute(string line)
        {
            // Splitting on spaces and tabs and dropping empty entries makes "click   Ok" two
            // words. A blank line returns "", so Loop prints nothing for it.
            string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            // Only FormatException is turned into an error line here. It comes from the Int and
            // Float parses, e.g. "tap 2 x".
            try
            {
                // Each command checks its word count first and returns a usage line without
                // touching the game. The input commands also return their own error before Run, so
                // a failed command runs no frames.
                switch (words[0])
                {
                    case "click":
                        if (words.Length != 2) return "usage: click NAME";
                        // Click returns null on success and an explanation otherwise. Tap and Drag
                        // below follow the same convention.
                        string error = Click(words[1]);
                        if (error != null) return error;
                        Run(SettleSeconds);
                        break;
                    case "tap":
                        if (words.Length != 3) return "usage: tap COL ROW";
                        error = Tap(Int(words[1]), Int(words[2]));
                        if (error != null) return error;
                        Run(SettleSeconds);
                        break;
                    case "drag":
                        if (words.Length != 4) return "usage: drag NAME DX DY";
                        error = Drag(words[1], Float(words[2]), Float(words[3]));
                        if (error != null) return error;
                        Run(SettleSeconds);
                        break;
                    case "key":
                        // Escape is held for exactly one frame and released on the next. Code
                        // polling the key on that frame sees a single press.
                        if (words.Length != 2 || words[1] != "escape") return "usage: key escape";
                        Input.SetKey(KeyCode.Escape, true);
                        Engine.Step();
                        Input.SetKey(KeyCode.Escape, false);
                        Engine.Step();
                        Run(SettleSeconds);
                        break;
                    case "wait":
                        if (words.Length != 2) return "usage: wait SECONDS";
                        // Runs exactly the given time with no SettleSeconds added. For example,
                        // "wait 2" steps 2 simulated seconds.
                        Run(Float(words[1]));
                        break;
                    case "focus":
                        if (words.Length != 2 || (words[1] != "on" && words[1] != "off")) return "usage: focus off|on";
                        Engine.SetFocus(words[1] == "on");
                        Run(SettleSeconds);
                        break;
                    case "quit":
                        // Returns "quit" directly, without a screen.
                        Application.Quit();
                        return "quit";
                    default:
                        return "unknown command: " + words[0] + " (click, tap, drag, key, wait, focus, quit)";
                }
            }
            catch (FormatException)
            {
                return "bad number in: " + line.Trim();
            }
            // If the game asked to quit during this command's frames, a "quit" line follows the
            // screen.
            return Engine.QuitRequested ? Screen() + "quit\n" : Screen();
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same on every machine; a comma is not read
        /// as a decimal point.
        /// </summary>
        static int Int(string s) => int.Parse(s, CultureInfo.InvariantCulture);
        static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        // ---- input ----

        string Click(string name)
        {
            // A real Button found by FindButton takes precedence. The immediate-mode GUI names in
            // GUI.Drawn (printed as "(gui)") are tried only when no button is found.
            Button button = FindButton(name, out string error);
            if (button == null && GUI.Drawn.Contains(name))
            {
                // Only records the press. The frames that Execute runs after Click returns are
                // where it can take effect.
                GUI.Pressed = name;
                return null;
            }
            // FindButton's error says why there is no button: the name is absent, the index is too
            // large, the button is not clickable, or it is blocked.
            if (button == null)
                return error;
            try
            {
                // Calls the listeners directly instead of going through a pointer raycast.
                // Clickable and Blocked in FindButton stand in for what the raycast would refuse.
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                // What Unity's event system would log (the game may have turned its logger off).
                Console.Error.WriteLine("Exception in the click on " + name + ": " + e);
            }
            // Returns null even if a listener threw, so Execute still settles and prints the
            // screen.
            return null;
        }

        // A touch on a board cell: the cell's slot, through the camera, pressed and released over two frames.
        string Tap(int col, int row)
        {
            // Uses the first MapDataManager the engine finds; scenes without a board get an error
            // line.
            MapDataManager map = UnityEngine.Object.FindObjectOfType<MapDataManager>();
            if (map == null)
                return "no board in this scene";
            TileSlot slot = map.getTileSlot(col, row);
            if (slot == null)
                return $"no cell {col} {row}";
            if (Camera.main == null)
                return "no main camera";
            // Converts the slot's world position to screen pixels through the main camera, which
            // is where a real touch would land.
            Vector3 screen = Camera.main.WorldToScreenPoint(slot.transform.position);
            Input.SetMousePosition(screen);
            // Down and up happen on separate frames, so the game sees a press and then a release.
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.SetMouseButton(0, false);
            Engine.Step();
            return null;
        }

        // A pointer drag from the object's screen position: press, ten moves, release; an EventTrigger
        // on the object (DragBinding) gets its begin, drag and end calls.
        string Drag(string name, float dx, float dy)
        {
            // Picks the first active object with the name. A later one replaces it only if the
            // current pick has no DragBinding and the later one has. For example, with two active
            // "Icon" objects where only the second has a binding, the second is dragged.
            GameObject go = null;
            DragBinding binding = null;
            foreach (GameObject g in Engine.SceneObjects())
            {
                if (g.name != name || !g.activeInHierarchy)
                    continue;
                DragBinding b = g.GetComponent<DragBinding>();
                if (go == null || (binding == null && b != null))
                {
                    go = g;
                    binding = b;
                }
            }
            if (go == null)
                return "no active object named " + name;
            // The same loading, popup and cutscene cover rules as for buttons apply.
            if (Blocked(go, out string why))
                return why;
            // The transform position, with z cleared, is used as the mouse position as is, without
            // the camera conversion Tap does.
            Vector3 start = go.transform.position;
            start.z = 0f;
            Input.SetMousePosition(start);
            Input.SetMouseButton(0, true);
            Engine.Step();
            // BeginDrag fires after the press frame, so the game has seen the button go down.
            binding?.BeginDrag();
            const int moves = 10;
            // Move i lands at i/10 of the offset. With dx = 100, x goes 10, 20, and so on to 100,
            // so the last move ends exactly at start plus (dx, dy). Drag fires after each frame.
            for (int i = 1; i <= moves; i++)
            {
                Input.SetMousePosition(start + new Vector3(dx * i / moves, dy * i / moves, 0f));
                Engine.Step();
                binding?.Drag();
            }
            // The button is released and EndDrag fires before the release frame is stepped.
            Input.SetMouseButton(0, false);
            binding?.EndDrag();
            Engine.Step();
            return null;
        }

        // ---- what is on screen ----

        static string Base(string name) => name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7) : name;

        /// <summary>
        /// Only Collider2D components on the button's own object are checked. Any one that is
        /// disabled makes the button unclickable; a button with no colliders passes on the first
        /// three checks alone.
        /// </summary>
        static bool Clickable(Button b)
        {
            if (b == null || !b.isActiveAndEnabled || !b.interactable)
                return false;
            foreach (Collider2D c in b.GetComponents<Collider2D>())
                if (!c.enabled)
                    return false;
            return true;
        }

        /// <summary>
        /// Null means the object belongs to the scene rather than to any popup.
        /// </summary>
        static PopupBase PopupOf(GameObject go)
        {
            return go.GetComponentInParent<PopupBase>();
        }

        // The loading blocker covers everything; an open popup (with its dark background) covers what is not in it,
        // and the full-screen cutscene what is under it.
        static bool Blocked(GameObject go, out string why)
        {
            // why stays null when nothing blocks. The loading blocker is checked first, so its
            // message wins over a popup's.
            why = null;
            UILoadingBlocker loading = UnityEngine.Object.FindObjectOfType<UILoadingBlocker>();
            if (loading != null && loading.goBlocker != null && loading.goBlocker.activeInHierarchy)
            {
                why = "the loading blocker is up";
                return true;
            }
            // Only the active popup counts as the top. An object in a waiting popup also fails
            // this test because its popup is not the top.
            PopupBase top = PopupManager.Instance.GetActivePopup();
            if (top != null && PopupOf(go) != top)
            {
                why = go.name + " is behind the popup " + Base(top.name);
                return true;
            }
            UICutscene cutscene = UnityEngine.Object.FindObjectOfType<UICutscene>();
            // The cutscene rule applies only when no popup is active. Then anything not inside the
            // found UICutscene is covered.
            if (top == null && cutscene != null && go.GetComponentInParent<UICutscene>() != cutscene)
            {
                why = go.name + " is behind the cutscene";
                return true;
            }
            return false;
        }

        // NAME or NAME#k (the k-th button of that name as the screen lists them).
        Button FindButton(string name, out string error)
        {
            // Handles the "NAME#k" suffix. "Ok#2" gives name "Ok" and index 2. A leading "#2"
            // keeps the whole name because hash must be greater than 0. A non-numeric suffix keeps
            // the whole name too. "Ok#0" and "Ok#-1" strip the suffix but act as no index, since
            // only index > 0 selects.
            error = null;
            int index = 0;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
                name = name.Substring(0, hash);
            // ListedButtons is the same order Labels numbers in, so "#k" here matches the k
            // printed on screen.
            List<Button> listed = ListedButtons().Where(b => b.name == name).ToList();
            if (listed.Count == 0)
            {
                error = "no active button named " + name;
                return null;
            }
            List<Button> candidates;
            if (index > 0)
            {
                if (index > listed.Count)
                {
                    error = $"only {listed.Count} buttons named {name}";
                    return null;
                }
                // An explicit index considers only that one button. If it is off, the error says
                // why instead of falling back to another button of the same name.
                candidates = new List<Button> { listed[index - 1] };
            }
            else
            {
                // The newest popup first, then the rest of the screen.
                PopupBase top = PopupManager.Instance.GetActivePopup();
                // Buttons in the shown popup are tried first, then all others, each group keeping
                // screen order. The first that is clickable and not blocked wins.
                candidates = listed.Where(b => top != null && PopupOf(b.gameObject) == top)
                    .Concat(listed.Where(b => top == null || PopupOf(b.gameObject) != top)).ToList();
            }
            // Each rejected candidate overwrites error. After the loop, the message describes the
            // last button tried.
            foreach (Button b in candidates)
            {
                if (!Clickable(b))
                {
                    error = name + " is not clickable now";
                    continue;
                }
                // Blocked resets error to null when nothing blocks, so a returned button never
                // comes with an error.
                if (Blocked(b.gameObject, out error))
                    continue;
                return b;
            }
            return null;
        }

        // Active buttons in screen order: the scene, then each open popup (the shown one last).
        List<Button> ListedButtons()
        {
            // Interactable is not required, so disabled buttons are still listed and numbered.
            // Labels marks them "(off)".
            var list = new List<Button>();
            foreach (Section s in Sections())
                foreach (GameObject g in s.objects)
                {
                    Button b = g.GetComponent<Button>();
                    if (b != null && b.isActiveAndEnabled)
                        list.Add(b);
                }
            return list;
        }

        /// <summary>
        /// popup is null for the scene's own section.
        /// </summary>
        class Section
        {
            public PopupBase popup;
            public readonly List<GameObject> objects = new List<GameObject>();
        }

        /// <summary>
        /// Splits the active objects by their owning popup. Each section keeps the order in which
        /// Engine.SceneObjects yields them.
        /// </summary>
        static List<Section> Sections()
        {
            var scene = new Section();
            var popups = new Dictionary<PopupBase, Section>();
            PopupBase shown = PopupManager.Instance.GetActivePopup();
            foreach (GameObject g in Engine.SceneObjects())
            {
                // Inactive objects are skipped entirely, including objects under an inactive
                // parent.
                if (!g.activeInHierarchy)
                    continue;
                PopupBase p = PopupOf(g);
                if (p == null)
                {
                    scene.objects.Add(g);
                    continue;
                }
                if (!popups.TryGetValue(p, out Section s))
                    popups[p] = s = new Section { popup = p };
                s.objects.Add(g);
            }
            // The scene comes first, then the popups that are not shown, then the shown popup
            // last. With no popup shown, every popup falls in the middle group.
            var result = new List<Section> { scene };
            result.AddRange(popups.Values.Where(s => s.popup != shown));
            result.AddRange(popups.Values.Where(s => s.popup == shown));
            return result;
        }

        // The screen: scene name, then one line per visible text, button, marked image, decoration slot
        // and drag handle; each open popup with its own lines (the shown one last); then the board.
        // Buttons sharing a name are numbered NAME#k, which click accepts.
        public string Screen()
        {
            var sb = new StringBuilder();
            sb.Append("== scene ").Append(SceneManager.GetActiveScene().name).Append('\n');
            PopupBase shown = PopupManager.Instance.GetActivePopup();
            // Labels are computed once and shared with the slot lines, so every printed "#k"
            // agrees with FindButton.
            Dictionary<Button, string> labels = Labels();
            // All slots not yet open are printed as one line, placed where the first of them
            // appears.
            bool lockedListed = false;
            foreach (Section s in Sections())
            {
                string indent = "";
                if (s.popup != null)
                {
                    sb.Append("popup ").Append(Base(s.popup.name)).Append(s.popup == shown ? "" : " (waiting)").Append('\n');
                    indent = "  ";
                }
                foreach (GameObject g in s.objects)
                {
                    // Slots are looked for only outside popups. The slot's own object prints the
                    // slot line. Its descendants print nothing here, because their buttons are
                    // already in that line.
                    UIEpisodeSlotItem slot = s.popup == null ? g.GetComponentInParent<UIEpisodeSlotItem>() : null;
                    if (slot != null && slot.gameObject == g)
                    {
                        // Slots not open yet share one line: "name #k" (k as in SlotButton#k).
                        if (SlotState(slot) == EnumEpisodeSlotState.NotActivated.ToString())
                        {
                            if (!lockedListed)
                                sb.Append(LockedSlotsLine(s.objects, labels)).Append('\n');
                            lockedListed = true;
                        }
                        else
                            sb.Append(SlotLine(slot, s.objects, labels)).Append('\n');
                    }
                    else if (slot == null)
                    {
                        Text t = g.GetComponent<Text>();
                        // Empty texts are skipped, and line breaks become spaces so that each text
                        // stays on one line.
                        if (t != null && t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text))
                            sb.Append(indent).Append(g.name).Append(": ").Append(t.text.Replace("\n", " ")).Append('\n');
                        // Only images marked with PrintedImage are printed, followed by the sprite
                        // name when there is one.
                        Image img = g.GetComponent<PrintedImage>() != null ? g.GetComponent<Image>() : null;
                        if (img != null && img.enabled)
                            sb.Append(indent).Append("image ").Append(g.name)
                              .Append(img.sprite != null && !string.IsNullOrEmpty(img.sprite.name) ? " " + img.sprite.name : "").Append('\n');
                        Button b = g.GetComponent<Button>();
                        if (b != null && labels.TryGetValue(b, out string label))
                            sb.Append(indent).Append("button ").Append(label).Append('\n');
                    }
                    // Checked outside the slot branch, so drag handles inside a slot are printed
                    // too. The offset is from the object to its dropTarget. With the object at
                    // (100, 50) and the target at (300, -20), the line says "drop at 200 -70", and
                    // "drag NAME 200 -70" ends there.
                    DragBinding drag = g.GetComponent<DragBinding>();
                    if (drag != null && drag.dropTarget != null)
                    {
                        Vector3 d = drag.dropTarget.position - g.transform.position;
                        sb.Append(indent).Append("drag ").Append(g.name).Append(": drop at ")
                          .Append(Mathf.RoundToInt(d.x)).Append(' ').Append(Mathf.RoundToInt(d.y)).Append('\n');
                    }
                }
            }
            // GUI names come after every section, without indent. Click falls back to them by
            // name.
            foreach (string gui in GUI.Drawn)
                sb.Append("button ").Append(gui).Append(" (gui)\n");
            if (BoardPrinter != null)
            {
                // The board comes last, and a missing trailing newline is added.
                string board = BoardPrinter();
                if (!string.IsNullOrEmpty(board))
                    sb.Append(board.EndsWith("\n") ? board : board + "\n");
            }
            return sb.ToString();
        }

        // Each listed button's label: its name, numbered when several share it, "(off)" when it
        // can't be pressed now.
        Dictionary<Button, string> Labels()
        {
            // Numbering follows the listed order and applies only to names that occur more than
            // once. Three "Close" buttons become Close#1, Close#2 and Close#3, while a single
            // "Play" stays "Play".
            List<Button> listed = ListedButtons();
            var counts = listed.GroupBy(b => b.name).ToDictionary(g => g.Key, g => g.Count());
            var seen = new Dictionary<string, int>();
            var labels = new Dictionary<Button, string>();
            foreach (Button b in listed)
            {
                string label = b.name;
                if (counts[b.name] > 1)
                {
                    // TryGetValue leaves k at 0 the first time, so numbering starts at 1.
                    seen.TryGetValue(b.name, out int k);
                    seen[b.name] = ++k;
                    label += "#" + k;
                }
                // Uses the same Clickable and Blocked checks as FindButton, so "(off)" marks
                // exactly the buttons that click would refuse.
                labels[b] = Clickable(b) && !Blocked(b.gameObject, out _) ? label : label + " (off)";
            }
            return labels;
        }

        // The slot's state machine state (not shown on screen as such, but by its icons).
        static string SlotState(UIEpisodeSlotItem slot)
        {
            try
            {
                // Reads the non-public instance property currentState by reflection and returns
                // its value's name.
                var p = typeof(UIEpisodeSlotItem).GetProperty("currentState",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                return p.GetValue(slot).ToString();
            }
            catch (Exception)
            {
                // Any failure, such as the property being absent or its value null, gives "?".
                return "?";
            }
        }

        /// <summary>
        /// Uses the slot info's itemName, or else the object name with a trailing "(Clone)"
        /// removed.
        /// </summary>
        static string SlotName(UIEpisodeSlotItem slot) => slot.MySlotInfo != null ? slot.MySlotInfo.itemName : Base(slot.name);

        static string LockedSlotsLine(List<GameObject> objects, Dictionary<Button, string> labels)
        {
            var names = new List<string>();
            foreach (GameObject g in objects)
            {
                // Rescans the whole section, so one call lists every slot not yet open.
                UIEpisodeSlotItem slot = g.GetComponent<UIEpisodeSlotItem>();
                if (slot == null || SlotState(slot) != EnumEpisodeSlotState.NotActivated.ToString())
                    continue;
                // Appends the slot button's label from the "#" on. For example, the label
                // "SlotButton#3 (off)" turns a slot named "Well" into "Well #3 (off)". A slot
                // without a button or label gets its bare name.
                string label = slot.slotButton != null && labels.TryGetValue(slot.slotButton, out string l) ? l : "";
                int hash = label.IndexOf('#');
                names.Add(SlotName(slot) + (hash >= 0 ? " " + label.Substring(hash) : ""));
            }
            return "slots not open: " + string.Join(", ", names);
        }

        // One decoration slot: name, state, price, the chosen item, and its buttons.
        static string SlotLine(UIEpisodeSlotItem slot, List<GameObject> objects, Dictionary<Button, string> labels)
        {
            var sb = new StringBuilder("slot ");
            DecorationItemSlot info = slot.MySlotInfo;
            sb.Append(SlotName(slot)).Append(": ").Append(SlotState(slot));
            if (info != null)
            {
                sb.Append(" price ").Append(info.price);
                // The selected index is zero-based and printed one-based. A negative index means
                // nothing is chosen, and no item is printed.
                if (info.GetCurrentSelectedItemIdx >= 0)
                    sb.Append(" item ").Append(info.GetCurrentSelectedItemIdx + 1);
            }
            foreach (GameObject g in objects)
            {
                Button b = g.GetComponent<Button>();
                // Only buttons whose nearest slot ancestor is this slot are listed, so a button in
                // a nested slot goes with the inner slot.
                if (b != null && labels.TryGetValue(b, out string label) && g.GetComponentInParent<UIEpisodeSlotItem>() == slot)
                    sb.Append(" | ").Append(label);
            }
            return sb.ToString();
        }

        // Reads commands until the end of input or quit; the screen after each.
        public void Loop(TextReader input, TextWriter output)
        {
            // The first screen is printed before any command is read.
            output.Write(Screen());
            output.Flush();
            string line;
            // Quit is checked before each read, so no line is read once the game asked to quit.
            // Reading also stops at the end of input.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                // Blank lines and lines starting with "#" are skipped without being echoed.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                output.Write("> " + line.Trim() + "\n");
                string result = Execute(line);
                // Adds a newline unless the result already ends with one or is empty.
                output.Write(result.EndsWith("\n") || result.Length == 0 ? result : result + "\n");
                output.Flush();
            }
        }
    }
}
