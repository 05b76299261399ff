using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BRIREVAN;
using BRIREVAN.Animations;
using BRIREVAN.Controllers;
using BRIREVAN.Scenes;
using BRIREVAN.UI;
using Screen = BRIREVAN.UI.Screen;

namespace Host
{
    /// <summary>
    /// The scenes the program loads by name, each built as its scene file would load: "Start" (the
    /// first scene), "ScreenManager", one scene per screen the application manifest lists, and
    /// the campaign's board scene "BoardBraletix".
    /// </summary>
    public static class Scenes
    {
        /// <summary>The scene the player loads first.</summary>
        public const string First = "Start";

        /// <summary>The ScreenIds the manifest lists, in its order.</summary>
        public static List<ScreenId> ManifestScreens { get; private set; } = new List<ScreenId>();

        public static void Register()
        {
            SceneManager.RegisterScene(First, () => BuildSceneBase(ScreenId.Start, ScreenFlags.NotStackable, ScreenId.Start));
            SceneManager.RegisterScene("ScreenManager", BuildScreenManager);

            ApplicationManifest manifest = ApplicationManifest.Load(null);
            ManifestScreens = manifest.Screens.Select(s => s.Id).ToList();
            foreach (var scene in manifest.Scenes)
            {
                var sceneName = scene.Name;
                var ids = scene.Screens.Select(s => s.Id).ToList();
                SceneManager.RegisterScene(sceneName, () => Builder.Root(sceneName, root =>
                {
                    foreach (ScreenId id in ids)
                    {
                        BuildScreen(root, id);
                    }
                }));
            }

            SceneManager.RegisterScene(BoardBraletixScene.Name, BoardBraletixScene.Build);
        }

        /// <summary>
        /// The objects every full scene holds (the first scene, "Start" and the board scene): the
        /// GameManager (kept across loads; a second one removes itself) with the command player's
        /// objects (Playback.Build) and the NetworkManager (so a LAN connection outlives the scene
        /// loads), MenuManager, EventSystem,
        /// AnimationRunner, ObjectPool, EasyTouch, the input action mapper, the main camera, "Scene"
        /// with the debug toggle and "Scene/Canvas" (holding the debug stats), the "Canvas" tagged
        /// MainCanvas, and the scene's announcer.
        /// </summary>
        public static void BuildSceneBase(ScreenId screenId, ScreenFlags flags, ScreenId openScreen)
        {
            Builder.Root("GameManager", go =>
            {
                go.AddComponent<GameManager>();
                Playback.Build(go);
                Builder.Child(go, "NetworkManager", typeof(BRIREVAN.Network.NetworkManager));
            });
            Builder.Root("Main Camera", go =>
            {
                go.tag = "MainCamera";
                var camera = go.AddComponent<Camera>();
                camera.orthographic = true;
                go.transform.position = new Vector3(0f, 0f, -10f);
            });
            Builder.Root("EventSystem", go => go.AddComponent<EventSystem>());
            Builder.Root("MenuManager", go => go.AddComponent<MenuManager>());
            Builder.Root("AnimationRunner", go => go.AddComponent<AnimationRunner>());
            Builder.Root("ObjectPool", go => go.AddComponent<ObjectPool>());
            Builder.Root("EasyTouch", go => go.AddComponent<EasyTouch>());
            Builder.Root("InputActionController", go => go.AddComponent<InputActionController>());
            Builder.Root("Scene", go =>
            {
                GameObject stats = Builder.Child(Builder.Child(go, "Canvas", typeof(Canvas)), "DebugStats", typeof(Text));
                Builder.Add<DebugStats>(stats).labelStats = stats.GetComponent<Text>();
                go.AddComponent<DebugToggleController>();
            });
            Builder.Root("Canvas", go =>
            {
                go.tag = "MainCanvas";
                go.AddComponent<RectTransform>();
                go.AddComponent<Canvas>();
            });
            Builder.Root("SceneAnnouncer", go =>
            {
                var announcer = go.AddComponent<SceneAnnouncer>();
                announcer.screenId = screenId;
                announcer.flags = flags;
                announcer.openScreen = openScreen;
            });
        }

        /// <summary>The "ScreenManager" scene: the ScreenController with the Playback screen, the screen title, the hint line and the Menu glyph badge.</summary>
        private static void BuildScreenManager()
        {
            Builder.Root("ScreenManager", go =>
            {
                go.AddComponent<RectTransform>();
                var screenManager = go.AddComponent<ScreenManager>();
                var controller = Builder.Child(go, "ScreenController", typeof(ScreenController));
                screenManager.screenController = controller.GetComponent<ScreenController>();
                // the Playback screen MenuManager opens on a Playback scene: a bare screen, as the
                // playback controls are the HUD that Playback.Build puts under the GameManager
                GameObject playback = Builder.Child(controller, ScreenId.Playback.ToString(), typeof(RectTransform));
                playback.SetActive(false);
                var screen = Builder.Add<Screen>(playback);
                screen.id = ScreenId.Playback;
                screen.animator.MapBoolToState("Open", false, "Closed");
                screen.animator.MapBoolToState("Open", true, "Open");
                Builder.Child(go, "Title", typeof(TextMeshProUGUI), typeof(ScreenLocalizedText));
                Builder.Child(go, "Hint", typeof(TextMeshProUGUI), typeof(MessageText), typeof(HintController));
                // the Menu button's glyph, swapped by input mode and pad kind
                Builder.Child(go, "UIBadgeMenu", typeof(Image), typeof(BRIREVAN.Themes.UIBadgeTheme)).GetComponent<BRIREVAN.Themes.UIBadgeTheme>().badgeKind = BRIREVAN.Themes.UIBadgeKind.Menu;
            });
        }

        /// <summary>The screen class of a ScreenId: BRIREVAN.Screens.&lt;Id&gt;Screen (LANLauncher's class is LANLanucherScreen).</summary>
        public static Type ScreenType(ScreenId id)
        {
            string name = id == ScreenId.LANLauncher ? "LANLanucherScreen" : id + "Screen";
            return typeof(Screen).Assembly.GetType("BRIREVAN.Screens." + name);
        }

        /// <summary>
        /// One screen, inactive until opened: the Screen subclass for the id with an Animator whose
        /// bool "Open" false means the state "Closed", ScreenActions, the UI components its fields
        /// bind (children named after the fields, wired to the handler of the same name), and one
        /// button per public handler it offers.
        /// </summary>
        public static Screen BuildScreen(GameObject parent, ScreenId id)
        {
            Type type = ScreenType(id);
            if (type == null)
            {
                UnityEngine.Debug.LogError($"Host: no screen class for ScreenId {id}");
                return null;
            }
            var go = new GameObject(id.ToString(), typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            go.SetActive(false);
            var screen = (Screen)go.AddComponent(type);
            screen.id = id;
            Builder.Fill(screen);
            Author(screen);
            screen.animator.MapBoolToState("Open", false, "Closed");
            screen.animator.MapBoolToState("Open", true, "Open");
            var actions = Builder.Add<ScreenActions>(go);

            var wired = WireControls(screen);
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (MethodInfo m in Handlers(type, typeof(Screen)))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    AddButton(go, m.Name, names, () => m.Invoke(screen, null));
                }
                else if (ps[0].ParameterType == typeof(string) && m.Name == nameof(Screen.OpenScreen))
                {
                    foreach (ScreenId target in ManifestScreens.Where(s => s != id))
                    {
                        string screenName = target.ToString();
                        AddButton(go, $"{m.Name}({screenName})", names, () => m.Invoke(screen, new object[] { screenName }));
                    }
                }
                else if (ps[0].ParameterType == typeof(Button))
                {
                    Button button = null;
                    button = AddButton(go, m.Name, names, () => m.Invoke(screen, new object[] { button }));
                }
                else if (typeof(Component).IsAssignableFrom(ps[0].ParameterType) && !wired.Contains(m))
                {
                    Component control = go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => ps[0].ParameterType.IsInstanceOfType(c));
                    if (control != null)
                    {
                        AddButton(go, m.Name, names, () => m.Invoke(screen, new object[] { control }));
                    }
                }
            }
            foreach (MethodInfo m in Handlers(typeof(ScreenActions), typeof(ScreenActions)).Where(m => m.GetParameters().Length == 0))
            {
                AddButton(go, m.Name, names, () => m.Invoke(actions, null));
            }
            return screen;
        }

        /// <summary>
        /// What a screen's scene file holds beyond its bound components: the About team line's
        /// template and the version label, the range of the Controls scroll slider (its default
        /// 25 inside it), the Video Apply button calling Save, the Start screen's campaign tip
        /// (a quip), the Play screen's Continue button calling ScreenActions.OnPlay, the level
        /// list of the LevelSelect screen, the player rows of the PlayerConfig screen, the text
        /// the LANConfig host field shows, the StandbyAd back button calling ScreenActions.OnBack,
        /// the score list of the Leaderboards screen and the stat list of the Achievements screen.
        /// </summary>
        private static void Author(Screen screen)
        {
            switch (screen)
            {
                case BRIREVAN.Screens.AboutScreen about:
                    about.textMain.text = "{0}";
                    Builder.Child(about.gameObject, "Version", typeof(TextMeshProUGUI), typeof(VersionText));
                    break;
                case BRIREVAN.Screens.ControlsScreen controls:
                    controls.sliderMouseScroll.maxValue = 50f;
                    break;
                case BRIREVAN.Screens.VideoScreen video:
                    video.buttonApply.GetComponent<Button>().onClick.AddListener(() => Invoke(video.Save));
                    break;
                case BRIREVAN.Screens.StartScreen start:
                    Builder.Child(start.gameObject, "CampaignTipText", typeof(TextMeshProUGUI), typeof(BRIREVAN.Campaigns.Braletix.CampaignTipText));
                    break;
                case BRIREVAN.Screens.PlayScreen play:
                    // Continue resumes the saved game, as the Play button does
                    play.buttonContinue.GetComponent<Button>().onClick.AddListener(() => Invoke(play.GetComponent<ScreenActions>().OnPlay));
                    break;
                case BRIREVAN.Screens.LevelSelectScreen levelSelect:
                    ScreenContents.LevelSelect(levelSelect.gameObject);
                    break;
                case BRIREVAN.Screens.PlayerConfigScreen playerConfig:
                    ScreenContents.PlayerConfig(playerConfig.gameObject);
                    break;
                case BRIREVAN.Screens.LANConfigScreen lanConfig:
                    lanConfig.inputHost.textComponent = Builder.Child(lanConfig.inputHost.gameObject, "Text", typeof(Text)).GetComponent<Text>();
                    break;
                case BRIREVAN.Screens.StandbyAdScreen standbyAd:
                    standbyAd.backButton.AddComponent<Button>().onClick.AddListener(() => Invoke(standbyAd.GetComponent<ScreenActions>().OnBack));
                    break;
                case BRIREVAN.Screens.LeaderboardsScreen leaderboards:
                    ScreenContents.Leaderboards(leaderboards.gameObject);
                    break;
                case BRIREVAN.Screens.AchievementsScreen achievements:
                    ScreenContents.Stats(achievements.gameObject);
                    break;
            }
        }

        /// <summary>Public void methods with at most one parameter, declared from type up to last (not the event plumbing).</summary>
        private static IEnumerable<MethodInfo> Handlers(Type type, Type last)
        {
            var seen = new HashSet<string>();
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (m.IsSpecialName || m.ReturnType != typeof(void) || m.GetParameters().Length > 1 || m.IsGenericMethod)
                    {
                        continue;
                    }
                    if (m.Name == "SubscribeEvents" || m.Name == "UnsubscribeEvents" || !seen.Add(m.Name))
                    {
                        continue;
                    }
                    yield return m;
                }
                if (t == last)
                {
                    yield break;
                }
            }
        }

        private static Button AddButton(GameObject screen, string name, HashSet<string> names, Action call)
        {
            if (!names.Add(name))
            {
                return null;
            }
            var button = Builder.Child(screen, name, typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(() => Invoke(call));
            return button;
        }

        private static void Invoke(Action call)
        {
            try
            {
                call();
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        /// <summary>
        /// Wires each bound control (a field named e.g. checkboxShowScore, sliderMusicVolume,
        /// dropdownQuality) to the handler whose name ends with the field's name after its
        /// lower-case prefix (OnShowScore, OnScrollMusicVolume, OnQuality). Returns the handlers wired.
        /// </summary>
        private static HashSet<MethodInfo> WireControls(Screen screen)
        {
            var wired = new HashSet<MethodInfo>();
            Type type = screen.GetType();
            var handlers = Handlers(type, typeof(Screen)).ToList();
            for (Type t = type; t != typeof(Screen); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    var control = f.GetValue(screen) as Component;
                    if (control == null)
                    {
                        continue;
                    }
                    string suffix = new string(f.Name.SkipWhile(char.IsLower).ToArray());
                    if (suffix.Length == 0)
                    {
                        continue;
                    }
                    MethodInfo m = handlers.FirstOrDefault(h => h.Name.StartsWith("On") && h.Name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
                    if (m == null)
                    {
                        continue;
                    }
                    Type p = m.GetParameters().Select(x => x.ParameterType).FirstOrDefault();
                    Func<object, object[]> args = value => p == null ? null : new[] { p.IsInstanceOfType(control) ? control : value };
                    switch (control)
                    {
                        case Toggle toggle:
                            toggle.onValueChanged.AddListener(v => Invoke(() => m.Invoke(screen, args(v))));
                            break;
                        case Slider slider:
                            slider.onValueChanged.AddListener(v => Invoke(() => m.Invoke(screen, args(v))));
                            break;
                        case TMP_Dropdown dropdown:
                            dropdown.onValueChanged.AddListener(v => Invoke(() => m.Invoke(screen, args(v))));
                            break;
                        case InputField input:
                            input.onEndEdit.AddListener(v => Invoke(() => m.Invoke(screen, args(v))));
                            break;
                        default:
                            Button button = control.GetComponent<Button>();
                            if (button == null || (p != null && !p.IsInstanceOfType(button)))
                            {
                                continue;
                            }
                            button.onClick.AddListener(() => Invoke(() => m.Invoke(screen, p == null ? null : new object[] { button })));
                            break;
                    }
                    wired.Add(m);
                }
            }
            return wired;
        }
    }
}
