/*
 * A UI row that picks how one player in the campaign being built is controlled: local, AI, remote
 * or none. On enable it finds the player's metadata in CampaignFactory.Builder by the serialized
 * player id, shows the allowed toggles, and sets each toggle from the metadata's current kind.
 * Only then does it mark itself initialized. The toggle handlers write into that shared metadata
 * only when initialized, so callbacks fired by setting isOn during Initialize change nothing.
 * OnDisable clears the flag, and the next enable rebuilds the row.
 */
using FullSerializer;
using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BRIREVAN.Players;

namespace BRIREVAN.Campaigns {
    [RequireComponent(typeof(Button))]
    public class CampaignPlayerConfig : BehaviourBase {
        /// <summary>
        /// Set in the Inspector; if it is empty, OnEnable stops early and the row stays
        /// uninitialized, so every toggle handler ignores input.
        /// </summary>
        [SerializeField]
        private string playerId;
        public Text label;
        public Toggle checkboxLocal;
        public Toggle checkboxAI;
        public Toggle checkboxRemote;
        public Toggle checkboxNone;

        /// <summary>
        /// The builder's own entry for this player, so a kind written here changes the campaign
        /// being built.
        /// </summary>
        private PlayerMetadata playerMetadata;
        private bool initialized = false;

        public CampaignPlayerConfig() {
        }

        public string PlayerId {
            get => GetPlayerId();
            set => SetPlayerId(value);
        }

        public void OnCheckboxLocal(bool value) {
            Log.Debug($"CampaignPlayerConfig.OnCheckboxLocal(value: {value}), PlayerId={PlayerId}, initialized={this.initialized}");
            // Only a toggle turning on writes a kind; a toggle turning off leaves the metadata as
            // it is.
            if (value && initialized) {
                playerMetadata.Kind = PlayerKind.Local;
            }
        }

        public void OnCheckboxAI(bool value) {
            Log.Debug($"CampaignPlayerConfig.OnCheckboxAI(value: {value}), PlayerId={PlayerId} initialized={this.initialized}");
            if (value && initialized) {
                playerMetadata.Kind = PlayerKind.AI;
            }
        }

        public void OnCheckboxRemote(bool value) {
            Log.Debug($"CampaignPlayerConfig.OnCheckboxRemote(value: {value}), PlayerId={PlayerId} initialized={this.initialized}");
            if (value && initialized) {
                playerMetadata.Kind = PlayerKind.Remote;
            }
        }
        public void OnCheckboxNone(bool value) {
            Log.Debug($"CampaignPlayerConfig.OnCheckboxNone(value: {value}), PlayerId={PlayerId}, initialized={this.initialized}");
            if (value && initialized ) {
                playerMetadata.Kind = PlayerKind.None;
            }
        }

        private void OnEnable() {
            Log.Debug($"CampaignPlayerConfig.OnEnable()");

            if (string.IsNullOrEmpty(playerId)) {
                return;
            }
            this.PlayerId = playerId;
            Initialize();
        }

        private void OnDisable() {
            Log.Debug($"CampaignPlayerConfig.OnDisable()");
            this.initialized = false;
        }

        private void Initialize() {
            // This check only logs; the lookup still runs, and it fails unless a builder player
            // has a matching Id.
            if (string.IsNullOrEmpty(PlayerId)) {
                Log.Error($"CampaignPlayerConfig.Initialize() PlayerId is not set");
            }
            if (CampaignFactory.Builder == null) {
                Log.Error($"CampaignPlayerConfig.Initialize() CampaignFactory.Builder is null, unable to continue");
                return;
            }
            // This takes the first builder player whose Id equals PlayerId. If none matches,
            // Initialize stops with initialized still false.
            playerMetadata = CampaignFactory.Builder.Players.Find(p => p.Id == PlayerId);
            if (playerMetadata == null) {
                Log.Error($"CampaignPlayerConfig.Initialize() playerMetadata is null, unable to continue");
                return;
            }
            Log.Debug($"CampaignPlayerConfig.Initialize() PlayerId={PlayerId}, CampaignFactory.Builder={CampaignFactory.Builder}, playerMetadata={playerMetadata}");

            // show options for all players and all kinds
            checkboxLocal.gameObject.SetActive(true);
            checkboxAI.gameObject.SetActive(true);
            checkboxRemote.gameObject.SetActive(true);
            checkboxNone.gameObject.SetActive(true);

            // Player P1 cannot be remote or none, so its row offers only Local and AI.
            if (PlayerId == "P1") {
                checkboxRemote.gameObject.SetActive(false);
                checkboxNone.gameObject.SetActive(false);
            }

            // The campaign kind narrows the choices further: LocalPlay also hides Remote, while
            // LAN and Internet play keep what is shown. Solitaire and unknown kinds only log and
            // still go on to set the toggles.
            switch (CampaignFactory.Builder.Kind) {
                case CampaignKind.Solitaire: {
                    Log.Error($"CampaignPlayerConfig.Initialize() not supported for Campaign.Kind={CampaignFactory.Builder.Kind}");
                }
                break;
                case CampaignKind.LocalPlay: {
                    checkboxRemote.gameObject.SetActive(false);
                }
                break;
                case CampaignKind.LANPlay: {
                }
                break;
                case CampaignKind.InternetPlay: {
                }
                break;
                default:
                Log.Error($"CampaignPlayerConfig.Initialize() unhandled Campaign.Kind={CampaignFactory.Builder.Kind}");
                break;
            }

            // The toggle that matches the current kind is turned on and the others off; a kind
            // outside these four leaves all four off.
            checkboxLocal.isOn = playerMetadata.Kind == PlayerKind.Local;
            checkboxAI.isOn = playerMetadata.Kind == PlayerKind.AI;
            checkboxRemote.isOn = playerMetadata.Kind == PlayerKind.Remote;
            checkboxNone.isOn = playerMetadata.Kind == PlayerKind.None;
            this.initialized = true;
        }

        private string GetPlayerId() {
            return this.playerId;
        }

        private void SetPlayerId(string value) {
            this.playerId = value;
        }
    }

} // namespace
