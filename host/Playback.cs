using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Commands;
using BRIREVAN.UI;

namespace Host
{
    /// <summary>
    /// The command player's objects, children of the GameManager so that they live across scene
    /// loads as it does (a recording is loaded from the menus and played in the board scene):
    /// the BoardCommandPlayer, the attract-mode CommandPlayerDemo, and the playback HUD, shown
    /// while a recording is loaded, with one button per CommandPlayerButtonController handler
    /// (OnReload, OnPlay, OnPause, OnSlower, OnFaster, OnStep, OnQuit), the F8/F9 keys and the
    /// progress text.
    /// </summary>
    public static class Playback
    {
        private static readonly CommandPlayerState[] Loaded =
        {
            CommandPlayerState.Loaded, CommandPlayerState.Ready, CommandPlayerState.Playing,
            CommandPlayerState.Stepping, CommandPlayerState.Paused, CommandPlayerState.Finished,
        };

        /// <summary>Each button's kind and the player states in which it can be pressed.</summary>
        private static readonly Dictionary<CommandPlayerButtonKind, CommandPlayerState[]> Buttons = new Dictionary<CommandPlayerButtonKind, CommandPlayerState[]>
        {
            { CommandPlayerButtonKind.Reload, new[] { CommandPlayerState.Ready, CommandPlayerState.Paused, CommandPlayerState.Finished } },
            { CommandPlayerButtonKind.Play, new[] { CommandPlayerState.Ready, CommandPlayerState.Paused } },
            { CommandPlayerButtonKind.Pause, new[] { CommandPlayerState.Playing } },
            { CommandPlayerButtonKind.Slower, Loaded },
            { CommandPlayerButtonKind.Faster, Loaded },
            { CommandPlayerButtonKind.Step, new[] { CommandPlayerState.Ready, CommandPlayerState.Paused } },
            { CommandPlayerButtonKind.Quit, Loaded },
        };

        public static void Build(GameObject gameManager)
        {
            Builder.Child(gameManager, "CommandPlayer", typeof(BoardCommandPlayer));
            Builder.Child(gameManager, "CommandPlayerDemo", typeof(CommandPlayerDemo));

            GameObject hud = Builder.Child(gameManager, "PlaybackHud", typeof(Canvas));
            GameObject controls = Builder.Child(hud, "Controls", typeof(RectTransform));
            var handler = controls.AddComponent<CommandPlayerInputHandler>();
            var buttons = new Dictionary<CommandPlayerButtonKind, GameObject>();
            foreach (var pair in Buttons)
            {
                GameObject go = Builder.Child(controls, "On" + pair.Key, typeof(Image), typeof(Button), typeof(SelectableController));
                var controller = go.AddComponent<CommandPlayerButtonController>();
                controller.kind = pair.Key;
                controller.selectableIf = new List<CommandPlayerState>(pair.Value);
                go.GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), controller, "On" + pair.Key));
                buttons[pair.Key] = go;
            }
            handler.buttonPlay = buttons[CommandPlayerButtonKind.Play];
            handler.buttonPause = buttons[CommandPlayerButtonKind.Pause];
            handler.buttonStep = buttons[CommandPlayerButtonKind.Step];
            handler.buttonReload = buttons[CommandPlayerButtonKind.Reload];
            GameObject progress = Builder.Child(controls, "Progress", typeof(Text));
            controls.AddComponent<CommandPlayerProgressController>().text = progress.GetComponent<Text>();
            hud.AddComponent<CommandPlayerVisibility>().container = controls;
        }
    }
}
