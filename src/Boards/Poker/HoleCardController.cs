/*
 * Drives the single hole-card token shown to a player. When hole cards are dealt, at start (one
 * frame in) and on each player change, it loads the current player's card into the token and sets
 * the token's owner. In a connected network game it also shows the token only to the participant
 * whose PlayerId matches that player. The token is shown again at each new level and hidden when a
 * level-up finishes.
 */
using System.Collections;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Events.Poker;
using BRIREVAN.Network;
using BRIREVAN.Players;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Boards.Poker {
    public class HoleCardController : EventHandler {
        //--------------------------------
        // Properties
        //--------------------------------
        public Token holeCard;

        public ICampaign Campaign {
            get { return Game.Campaign; }
        }

        public IBoard Board {
            get { return (IBoard)Game.Controller; }
        }


        //--------------------------------
        // Mono
        //--------------------------------
        virtual protected IEnumerator Start() {
            Log.Debug($"HoleCardController.Start() this={this}");
            yield return null;
            OnChangePlayer(new CampaignChangePlayerEvent(){Campaign = Campaign, Player = Campaign.Player});
        }

        //--------------------------------
        // Event Handling
        //--------------------------------
        override public void SubscribeEvents() {
            Events.AddListener<GameStateEvent>(OnGameState);
            Events.AddListener<BoardStateEvent>(OnBoardState);
            Events.AddListener<CampaignChangePlayerEvent>(OnChangePlayer);
            Events.AddListener<BoardDealHoleCardsEvent>(OnBoardDealHoleCards);
        }

        override public void UnsubscribeEvents() {
            Events.RemoveListener<GameStateEvent>(OnGameState);
            Events.RemoveListener<BoardStateEvent>(OnBoardState);
            Events.RemoveListener<CampaignChangePlayerEvent>(OnChangePlayer);
            Events.RemoveListener<BoardDealHoleCardsEvent>(OnBoardDealHoleCards);
        }

        //--------------------------------
        // Private
        //--------------------------------
        private void OnBoardDealHoleCards(BoardDealHoleCardsEvent e) {
            Log.Debug($"Poker.HoleCardController.OnBoardDealHoleCards({e})");
            // Deals to other players are ignored here; their cards can be shown later by
            // OnChangePlayer from the board's HoleCards.
            if (Campaign.Player == e.Player) {
                AnimateHoleCard(e.Player, e.TokenSerializer);
            }
        }

        private void AnimateHoleCard(IPlayer player, TokenSerializer tokenSerializer) {
            // When offline or not connected, visibility is left as it is and only the card
            // contents and owner change.
            if(NetworkManager.Mode != NetworkMode.None && NetworkManager.State == NetworkState.Connected){//multimode
                 if(NetworkManager.NetworkController.Participant.PlayerId == player.Id){
                    holeCard.gameObject.SetActive(true);
                }else{
                    holeCard.gameObject.SetActive(false);
                }
              }
              // Serializer and owner are set whether or not the token is visible, so a hidden card
              // still holds the player's data.
              holeCard.Serializer = tokenSerializer;
              holeCard.Owner = player.Id;
          }

        //--------------------------------
        // Protected
        //--------------------------------
        protected virtual void OnChangePlayer(CampaignChangePlayerEvent e) {
            Log.Debug($"Poker.HoleCardController.OnChangePlayer({e})");
            // any player can see the holecard when its their own turn
            if (Board != null) {
                Board board = (Board)Board;
                if (board.HoleCards.ContainsKey(e.Player.Id)) {
                    AnimateHoleCard(e.Player, board.HoleCards[e.Player.Id]);
                }
            }
        }

        protected virtual void OnGameState(GameStateEvent e) {

            switch (e.State) {
                case GameState.NewLevel:
                    holeCard.gameObject.SetActive(true);
                    break;
            }
        }

        protected virtual void OnBoardState(BoardStateEvent e) {
            switch (e.State) {
                // Ready leaves the token untouched. Only LevelUpDone hides it, until a NewLevel
                // game state shows it again.
                case BoardState.Ready:
                    break;
                case BoardState.LevelUpDone:
                holeCard.gameObject.SetActive(false);
                break;
            }
        }
    }
}
