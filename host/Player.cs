using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BRIREVAN;
using BRIREVAN.UI;
using Object = UnityEngine.Object;
using Screen = BRIREVAN.UI.Screen;

namespace Host
{
    /// <summary>
    /// The host's EventSystem module: runs the UI actions of the input lines inside a frame's
    /// Update, as Unity delivers pointer input, so what they start (scene loads, coroutines)
    /// follows Unity's frame order. Kept across scene loads.
    /// </summary>
    public class UIDriver : MonoBehaviour
    {
        internal static readonly Queue<System.Action> Pending = new Queue<System.Action>();

        private void Update()
        {
            while (Pending.Count > 0)
            {
                Pending.Dequeue()();
            }
        }
    }

    /// <summary>
    /// Plays the Unity player's part: sets the data folders, the screen and the layers, registers
    /// the scenes and prefabs, loads the first scene and runs the frame loop; then works the
    /// program with input lines (see Run). The program's own command-line flags are read by the
    /// program itself from the process command line.
    /// </summary>
    public static class Player
    {
        /// <summary>Frames run after each input line so the program settles (one simulated second).</summary>
        private const int FramesPerLine = 60;

        /// <summary>Where Run and Show write (the log goes to standard error).</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>The --script file of the last Start, or null for standard input.</summary>
        public static string Script { get; private set; }

        /// <summary>True once the program has quit (quit, ScreenActions.OnExit, -batchmode).</summary>
        public static bool HasQuit => Engine.HasQuit;

        /// <summary>
        /// Starts the program: host options --data DIR (default ./data) and --script FILE; returns
        /// when the Start screen is open (or the program quit, as with -batchmode).
        /// </summary>
        public static void Start(string[] args)
        {
            string dataFolder = Path.Combine(Environment.CurrentDirectory, "data");
            Script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataFolder = Path.GetFullPath(args[++i]);
                }
                else if (args[i] == "--script" && i + 1 < args.Length)
                {
                    Script = Path.GetFullPath(args[++i]);
                }
            }
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = dataFolder;
            Application.dataPath = Path.Combine(dataFolder, "Data");
            Application.platform = RuntimePlatform.LinuxPlayer;
            UnityEngine.Screen.Restore(1280, 720);
            LayerMask.SetLayerName(8, "Tokens");
            LayerMask.SetLayerName(9, "Tiles");

            Scenes.Register();
            Prefabs.Register();

            var driver = new GameObject("Host");
            driver.AddComponent<UIDriver>();
            Object.DontDestroyOnLoad(driver);

            SceneManager.LoadScene(Scenes.First);
            Engine.Step();
            Engine.SetFocused(true);
            Engine.RunUntil(() => CurrentScreen() != null && CurrentScreen().State == ScreenState.Active, 600);
            Settle();
        }

        /// <summary>
        /// Ends the run as the end of the process would, so Start can run again: clears the world
        /// (every object, coroutine, the clock) and the event listeners, as plain objects of the
        /// program (CampaignProgress, campaigns) stay subscribed for the life of the process.
        /// </summary>
        public static void Reset()
        {
            UIDriver.Pending.Clear();
            Engine.Reset();
            // The last run's CampaignProgress ends here as it would with its process: finalized
            // now, its finalizer (Dispose) can't clear the next run's CampaignProgress.Instance.
            BRIREVAN.Campaigns.CampaignProgress.Instance = null;
            ClearListeners();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            ClearListeners();
        }

        private static void ClearListeners()
        {
            typeof(BRIREVAN.Events.EventManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, null);
        }

        /// <summary>The screen the ScreenController has open, if any.</summary>
        public static Screen CurrentScreen()
        {
            var screenManager = ScreenManager.Instance;
            return screenManager != null && screenManager.screenController != null ? screenManager.screenController.CurrentScreen : null;
        }

        /// <summary>
        /// Runs one input line, then frames until the program settles. Lines: click NAME [ARG|N],
        /// toggle NAME [N] on|off, slider NAME VALUE, dropdown NAME INDEX, tap X Y, drag X1 Y1 X2 Y2,
        /// key KEYCODE, action NAME [VALUE], pad NAME [VALUE] PADNAME, wait N | wait Ns, show, quit (N: the Nth control of
        /// that name, e.g. a list's rows). Returns false once the program has quit.
        /// </summary>
        public static bool Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return !Engine.HasQuit;
            }
            Out.WriteLine("> " + line);
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string arg = w.Length > 1 ? string.Join(" ", w.Skip(1)) : "";
            try
            {
                switch (w[0].ToLowerInvariant())
                {
                    case "click":
                        Click(w.Length > 2 ? $"{w[1]}({w[2]})" : arg, w.Length > 2 ? w[1] : null, w.Length > 2 ? w[2] : null);
                        break;
                    case "toggle":
                        {
                            // toggle NAME [N] on|off: the Nth of the toggles of that name
                            string state = w[w.Length - 1];
                            SetToggle(w[1], w.Length > 3 ? int.Parse(w[2], CultureInfo.InvariantCulture) : 1,
                                state.Equals("on", StringComparison.OrdinalIgnoreCase) || state == "1" || state.Equals("true", StringComparison.OrdinalIgnoreCase));
                        }
                        break;
                    case "slider":
                        {
                            var slider = Find<Slider>(w[1]);
                            float value = float.Parse(w[2], CultureInfo.InvariantCulture);
                            InFrame(() => slider.value = value);
                        }
                        break;
                    case "dropdown":
                        {
                            var dropdown = Find<TMP_Dropdown>(w[1]);
                            int index = int.Parse(w[2], CultureInfo.InvariantCulture);
                            InFrame(() => dropdown.value = index);
                        }
                        break;
                    case "tap":
                        Tap(Coordinate(w, 1));
                        break;
                    case "drag":
                        Drag(Coordinate(w, 1), Coordinate(w, 3));
                        break;
                    case "key":
                        Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                        break;
                    case "action":
                        Action(w[1], w.Length > 2 ? float.Parse(w[2], CultureInfo.InvariantCulture) : 1f);
                        break;
                    case "pad":
                        {
                            // pad ACTION [VALUE] NAME: the rest of the line is the pad's name
                            float value = 1f;
                            bool valued = w.Length > 3 && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                            Action(w[1], valued ? value : 1f, string.Join(" ", w.Skip(valued ? 3 : 2)));
                        }
                        break;
                    case "wait":
                        if (arg.EndsWith("s"))
                        {
                            Engine.RunSeconds(float.Parse(arg.TrimEnd('s'), CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            Engine.RunFrames(int.Parse(arg, CultureInfo.InvariantCulture));
                        }
                        return !Engine.HasQuit;
                    case "show":
                        Out.Write(Show());
                        return !Engine.HasQuit;
                    case "quit":
                        Application.Quit();
                        Engine.Step();
                        return false;
                    default:
                        Out.WriteLine($"unknown command: {w[0]}");
                        return !Engine.HasQuit;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                Out.WriteLine($"error: {e.Message}");
                return !Engine.HasQuit;
            }
            Settle();
            return !Engine.HasQuit;
        }

        /// <summary>
        /// Runs FramesPerLine frames, then, while a board is busy (loading, moving, resolving,
        /// filling, levelling up), more frames until it waits for the player again (at most ten
        /// simulated seconds).
        /// </summary>
        private static void Settle()
        {
            Engine.RunFrames(FramesPerLine);
            Engine.RunUntil(() =>
            {
                var board = Object.FindObjectOfType<BRIREVAN.Boards.Board>();
                return board == null || Waiting.Contains(board.State);
            }, 600);
        }

        /// <summary>Board states in which the board waits for the player.</summary>
        private static readonly BRIREVAN.BoardState[] Waiting =
        {
            BRIREVAN.BoardState.Ready, BRIREVAN.BoardState.Select, BRIREVAN.BoardState.Selecting,
            BRIREVAN.BoardState.Unselecting, BRIREVAN.BoardState.GameOver, BRIREVAN.BoardState.LevelUpDone,
        };

        // ---------------- UI ----------------

        /// <summary>
        /// The nth (from 1) active object of that name (case ignored) with a T, the open screen's
        /// first, those in a list's cells in the list's order.
        /// </summary>
        private static T Find<T>(string name, int nth = 1) where T : Component
        {
            Screen current = CurrentScreen();
            T found = Object.FindObjectsOfType<T>()
                .Where(c => string.Equals(c.gameObject.name, name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(c => current != null && c.transform.IsChildOf(current.transform) ? 0 : 1)
                .ThenBy(ListIndex)
                .ElementAtOrDefault(nth - 1);
            if (found == null)
            {
                throw new InvalidOperationException($"no active {typeof(T).Name} named {name}");
            }
            return found;
        }

        /// <summary>The row of the list cell (EnhancedScroller cell view) a component is in, or -1.</summary>
        private static int ListIndex(Component c)
        {
            var cell = c.GetComponentInParent<EnhancedUI.EnhancedScroller.EnhancedScrollerCellView>();
            return cell != null ? cell.dataIndex : -1;
        }

        /// <summary>
        /// Clicks a button, toggle or dropdown as the pointer would (through the EventSystem's
        /// handlers): "click NAME ARG" is the one named NAME(ARG), else the ARG-th named NAME.
        /// </summary>
        private static void Click(string name, string plainName, string nth)
        {
            Selectable target;
            try
            {
                target = Find<Selectable>(name);
            }
            catch (InvalidOperationException) when (plainName != null)
            {
                target = Find<Selectable>(plainName, int.TryParse(nth, out int n) ? n : 1);
            }
            InFrame(() => ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler));
        }

        /// <summary>Does a UI action inside the next frame's Update, where Unity's EventSystem delivers pointer input.</summary>
        private static void InFrame(System.Action action)
        {
            UIDriver.Pending.Enqueue(action);
            Engine.Step();
        }

        private static void SetToggle(string name, int nth, bool on)
        {
            var toggle = Find<Toggle>(name, nth);
            if (toggle.isOn != on)
            {
                InFrame(() => ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler));
            }
        }

        // ---------------- pointer, keys, actions ----------------

        private static Vector2 Coordinate(string[] w, int at)
        {
            return new Vector2(float.Parse(w[at], CultureInfo.InvariantCulture), float.Parse(w[at + 1], CultureInfo.InvariantCulture));
        }

        /// <summary>The screen point of a board coordinate ("x:y" is the token's local position on the board).</summary>
        private static Vector3 BoardToScreen(Vector2 coordinate)
        {
            var board = Object.FindObjectOfType<BRIREVAN.Boards.Board>();
            if (board == null)
            {
                throw new InvalidOperationException("no board in the open scene");
            }
            Camera camera = Camera.main;
            if (camera == null)
            {
                throw new InvalidOperationException("no main camera");
            }
            Vector3 world = board.transform.TransformPoint(new Vector3(coordinate.x, coordinate.y, 0f));
            return camera.WorldToScreenPoint(world);
        }

        private static void Tap(Vector2 at)
        {
            Input.mousePosition = BoardToScreen(at);
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.SetMouseButton(0, false);
            Engine.Step();
        }

        private static void Drag(Vector2 from, Vector2 to)
        {
            Vector3 a = BoardToScreen(from), b = BoardToScreen(to);
            Input.mousePosition = a;
            Input.SetMouseButton(0, true);
            Engine.Step();
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Input.mousePosition = a + (b - a) * ((float)i / steps);
                Engine.Step();
            }
            Input.SetMouseButton(0, false);
            Engine.Step();
        }

        private static void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Step();
            Input.SetKey(key, false);
            Engine.Step();
        }

        /// <summary>Presses a Rewired action of player 0 (a value below 0 is its negative button) for one frame, on the keyboard or the pad of that name.</summary>
        private static void Action(string name, float value, string pad = null)
        {
            Rewired.Player input = Rewired.ReInput.players.GetPlayer(0);
            input.SetAxis(name, value, pad);
            Engine.Step();
            input.SetAxis(name, 0f, pad);
            Engine.Step();
        }

        // ---------------- show ----------------

        /// <summary>The open scene: the current scene's id, the active screens and the level-up panel with their controls and texts, other texts, the board and the players' scores.</summary>
        public static string Show()
        {
            var s = new StringBuilder();
            MenuManager menu = MenuManager.Instance;
            s.AppendLine($"scene: {(menu != null && menu.CurrentScene != null ? menu.CurrentScene.ScreenId.ToString() : "none")}");
            Screen[] screens = Object.FindObjectsOfType<Screen>();
            foreach (Screen screen in screens)
            {
                s.AppendLine($"screen: {screen.id} ({screen.GetType().Name}){(screen == CurrentScreen() ? "" : " " + screen.State)}");
                ShowControls(s, screen.gameObject, "  ");
            }
            foreach (var panel in Object.FindObjectsOfType<BRIREVAN.Levels.LevelUpPanel>())
            {
                s.AppendLine($"panel: {panel.gameObject.name}");
                ShowControls(s, panel.gameObject, "  ");
            }
            var texts = Texts(null).Where(t => t.Item1.GetComponentInParent<Screen>() == null && t.Item1.GetComponentInParent<BRIREVAN.Levels.LevelUpPanel>() == null
                && t.Item1.GetComponentInParent<BRIREVAN.Tokens.Token>() == null).ToList();
            foreach (var t in texts)
            {
                s.AppendLine($"text {PathOf(t.Item1.transform)}: \"{t.Item2}\"");
            }

            var board = Object.FindObjectOfType<BRIREVAN.Boards.Board>();
            if (board != null)
            {
                s.AppendLine($"board: {board.GetType().FullName} state {board.State}");
                if (board.Tokens != null)
                {
                    foreach (var pair in board.Tokens.OrderByDescending(p => new BRIREVAN.Coordinate(p.Key).Position.y).ThenBy(p => new BRIREVAN.Coordinate(p.Key).Position.x))
                    {
                        var token = pair.Value;
                        s.AppendLine(token == null ? $"  {pair.Key} -" : $"  {pair.Key} {token.Kind} {token.Flavor} {token.Number}");
                    }
                }
            }
            GameManager game = GameManager.Instance;
            if (game != null && game.Campaign != null && game.Campaign.Players != null)
            {
                s.AppendLine("score: " + string.Join(", ", game.Campaign.Players.Select(p => $"{p.Id} {p.Score}")));
            }
            return s.ToString();
        }

        private static void ShowControls(StringBuilder s, GameObject root, string indent)
        {
            // a name that several buttons share (a list's cells) is shown once with their count
            var buttons = root.GetComponentsInChildren<Button>().GroupBy(b => b.gameObject.name)
                .Select(g => g.Count() > 1 ? $"{g.Key} x{g.Count()}" : g.Key).ToList();
            var open = buttons.Where(n => n.StartsWith("OpenScreen(")).Select(n => n.Substring(11).TrimEnd(')')).ToList();
            var plain = buttons.Where(n => !n.StartsWith("OpenScreen(")).ToList();
            if (open.Count > 0)
            {
                plain.Add("OpenScreen " + string.Join("|", open));
            }
            if (plain.Count > 0)
            {
                s.AppendLine($"{indent}buttons: {string.Join(", ", plain)}");
            }
            foreach (Toggle t in root.GetComponentsInChildren<Toggle>())
            {
                s.AppendLine($"{indent}toggle {t.gameObject.name}: {(t.isOn ? "on" : "off")}");
            }
            foreach (Slider t in root.GetComponentsInChildren<Slider>())
            {
                s.AppendLine($"{indent}slider {t.gameObject.name}: {t.value.ToString(CultureInfo.InvariantCulture)}");
            }
            foreach (TMP_Dropdown t in root.GetComponentsInChildren<TMP_Dropdown>())
            {
                string caption = t.value >= 0 && t.value < t.options.Count ? t.options[t.value].text : "";
                s.AppendLine($"{indent}dropdown {t.gameObject.name}: {t.value} \"{caption}\" ({t.options.Count} options)");
            }
            foreach (InputField t in root.GetComponentsInChildren<InputField>())
            {
                s.AppendLine($"{indent}input {t.gameObject.name}: \"{t.text}\"");
            }
            foreach (var t in Texts(root).OrderBy(t => ListIndex(t.Item1)))
            {
                s.AppendLine($"{indent}text {t.Item1.gameObject.name}: \"{t.Item2}\"");
            }
        }

        /// <summary>The active texts (Text and TMP_Text) with something to show, under root or everywhere.</summary>
        private static List<Tuple<Component, string>> Texts(GameObject root)
        {
            IEnumerable<Component> all = root != null
                ? root.GetComponentsInChildren<Text>().Cast<Component>().Concat(root.GetComponentsInChildren<TMP_Text>())
                : Object.FindObjectsOfType<Text>().Cast<Component>().Concat(Object.FindObjectsOfType<TMP_Text>());
            return all.Select(c => Tuple.Create(c, c is Text t ? t.text : ((TMP_Text)c).text))
                .Where(t => !string.IsNullOrEmpty(t.Item2))
                .ToList();
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
        }
    }
}
