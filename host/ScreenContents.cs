using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BRIREVAN.Campaigns;
using BRIREVAN.Leaderboards;
using BRIREVAN.Levels;
using BRIREVAN.Scrollers;
using BRIREVAN.Stats;

namespace Host
{
    /// <summary>
    /// What the scenes of some screens hold under the screen beyond its own fields: the level list
    /// of LevelSelect, the player rows of PlayerConfig, the score list of Leaderboards and the
    /// stat list of Achievements.
    /// </summary>
    public static class ScreenContents
    {
        /// <summary>
        /// The LevelSelectViewController with its kind toggles (one toggle group, each calling its
        /// OnLevelKind handler) and its scroller, whose cell prefab is a LevelSelectCellView with
        /// its Play button calling the cell's OnPlay, and the empty-list message, hidden at first.
        /// </summary>
        public static void LevelSelect(GameObject screen)
        {
            var controller = List<LevelSelectViewController, LevelSelectCellView>(screen);
            var cellView = (LevelSelectCellView)controller.cellViewPrefab;
            // a delegate on the cell itself, so each copy of the prefab calls its own OnPlay
            cellView.buttonPlay.GetComponent<Button>().onClick.AddListener((UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), cellView, nameof(LevelSelectCellView.OnPlay)));

            ToggleGroup(new Dictionary<Toggle, UnityAction<bool>>
            {
                { controller.checkboxTutorial, on => controller.OnLevelKindTutorial(controller.checkboxTutorial) },
                { controller.checkboxCampaign, on => controller.OnLevelKindCampaign(controller.checkboxCampaign) },
                { controller.checkboxDaily, on => controller.OnLevelKindDaily(controller.checkboxDaily) },
                { controller.checkboxWorkshop, on => controller.OnLevelKindWorkshop(controller.checkboxWorkshop) },
            });
        }

        /// <summary>
        /// One CampaignPlayerConfig row per player of the campaign, named and labelled after the
        /// player, its Local/AI/Remote/None toggles one toggle group calling its OnCheckbox
        /// handlers.
        /// </summary>
        public static void PlayerConfig(GameObject screen)
        {
            foreach (var player in CampaignFactory.CampaignMetadata("C1").Players)
            {
                GameObject go = Builder.Child(screen, player.Id);
                var row = go.AddComponent<CampaignPlayerConfig>();
                row.PlayerId = player.Id;
                Builder.Fill(row);
                row.label.text = player.Name;
                ToggleGroup(new Dictionary<Toggle, UnityAction<bool>>
                {
                    { row.checkboxLocal, row.OnCheckboxLocal },
                    { row.checkboxAI, row.OnCheckboxAI },
                    { row.checkboxRemote, row.OnCheckboxRemote },
                    { row.checkboxNone, row.OnCheckboxNone },
                });
            }
        }

        /// <summary>
        /// The LeaderboardViewController with its title and type dropdowns, its Perfect group
        /// toggle, each calling its handler, and its scroller (which pages through the scores),
        /// whose cell prefab is a LeaderboardCellView with its playback button calling the cell's
        /// OnPlayback.
        /// </summary>
        public static void Leaderboards(GameObject screen)
        {
            var controller = List<LeaderboardViewController, LeaderboardCellView>(screen);
            var cellView = (LeaderboardCellView)controller.cellViewPrefab;
            cellView.buttonPlayback.GetComponent<Button>().onClick.AddListener((UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), cellView, nameof(LeaderboardCellView.OnPlayback)));
            controller.dropdownTitle.onValueChanged.AddListener(v => controller.OnTitle(controller.dropdownTitle));
            controller.dropdownType.onValueChanged.AddListener(v => controller.OnType(controller.dropdownType));
            controller.checkboxPerfectGame.onValueChanged.AddListener(on => controller.OnLeaderboardGroupPerfect(controller.checkboxPerfectGame));
        }

        /// <summary>The StatViewController with its scroller, whose cell prefab is a StatCellView.</summary>
        public static void Stats(GameObject screen)
        {
            List<StatViewController, StatCellView>(screen);
        }

        /// <summary>A list's view controller under the screen with its cell prefab, filled, the empty-list message hidden at first.</summary>
        private static TController List<TController, TCell>(GameObject screen) where TController : ViewControllerBase where TCell : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
        {
            var controller = Builder.Child(screen, typeof(TController).Name).AddComponent<TController>();
            var cellView = Builder.Template(typeof(TCell).Name, typeof(TCell)).GetComponent<TCell>();
            cellView.cellIdentifier = typeof(TCell).Name;
            controller.cellViewPrefab = cellView;
            Builder.Fill(controller);
            controller.viewControllerNoData.textNoData.gameObject.SetActive(false);
            controller.viewControllerNoData.buttonInfo.gameObject.SetActive(false);
            return controller;
        }

        /// <summary>Wires each toggle to its handler, as one toggle group: the one turned on turns the others off first.</summary>
        private static void ToggleGroup(Dictionary<Toggle, UnityAction<bool>> toggles)
        {
            foreach (var pair in toggles)
            {
                Toggle self = pair.Key;
                UnityAction<bool> handler = pair.Value;
                self.onValueChanged.AddListener(on =>
                {
                    if (on)
                    {
                        foreach (Toggle other in toggles.Keys.Where(t => t != self))
                        {
                            other.isOn = false;
                        }
                    }
                    handler(on);
                });
            }
        }
    }
}
