/*
 * Holds a campaign's levels and players, built from metadata looked up by Id, and tracks the
 * current level and current player. The constructor subscribes to events and then calls the
 * virtual Build, so a subclass's Build runs before that subclass's constructor body. Turns run on
 * events: GameControllerInitialized raises MoveStart; MoveResolved raises MoveEnd then MoveStart;
 * and MoveEnd moves play to the next active player. Serialize writes the id, level, current player
 * id and players, and Deserialize reads that same shape back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Levels;
using BRIREVAN.Players;

namespace BRIREVAN.Campaigns
{
    public abstract class Campaign : IDisposable, IJsonSerializable, IResetable, ICampaign, IEventHandler
    {
        /// <summary>
        /// Returned by the default GetId; subclasses may override GetId instead of setting this.
        /// </summary>
        protected string id;

        /// <summary>
        /// Filled from metadata in Build and returned by GetKind.
        /// </summary>
        protected CampaignKind kind;
        private List<ILevel> levels;
        private ILevel level;

        private IPlayer player;

        public Campaign() 
        {
            Log.Debug($"Campaign()");

            Scene = "Board";
            Path = string.Empty;

            levels = new List<ILevel>();
            PlayerFactory = new PlayerFactory();
            Players = new List<IPlayer>();

            // Listeners are registered before Build, so a fully built campaign is always
            // subscribed.
            SubscribeEvents();
            Build();                      
        }
        
        /// <summary>
        /// Delegates to the virtual GetId, so a subclass can fix its id without storing it.
        /// </summary>
        public string Id 
        {
            get
            {
                return GetId();
            }
        }

        public CampaignKind Kind 
        {
            get 
            {
                return GetKind();
            }
        }

        public string Scene 
        {
            get;
            set;
        }

        public string Path 
        {
            get;
            set;
        }


        public List<ILevel> Levels { get { return levels; } }

        public ILevel Level 
        {  
           
            get 
            {               
                return level;
            } 
            
            set 
            {
                level = value; 
            } 
        }

        public List<IPlayer> Players { get; set; }

        public List<IPlayer> ActivePlayers 
        {
            get 
            {
                // Builds a new list on each read, in Players order, leaving out None and NPC
                // players.
                return Players.Where(p => p.Kind != PlayerKind.None && p.Kind != PlayerKind.NPC).ToList();
            }
        }

        public List<IPlayer> ParticipantPlayers 
        {
            get 
            {
                // Unlike ActivePlayers, this keeps only Local and Remote players.
                return Players.Where(p => p.Kind == PlayerKind.Local || p.Kind == PlayerKind.Remote).ToList();
            }
        }

        public IPlayer Player 
        {
            get { return GetPlayer(); }
            // Assigning goes through SetPlayer, which raises a change event only when the player
            // actually changes.
            set { SetPlayer(value); }
        }

        public IPlayerFactory PlayerFactory { get; set; }

        public GameRules Rules { get; set; }
        public int Count { get; set; }

        public EventManager Events { get { return EventManager.Instance; } }
        
        ~Campaign() 
        {            
            Log.Debug($"Campaign.Finalize() this={this}");            
            // The finalizer disposes, which unsubscribes the listeners and disposes each player.
            Dispose();            
        }

        /// <summary>
        /// Returns the active player after the current one and wraps around: with 3 active players
        /// and the current one at index 2, the result is index 0. If there is no current player, no
        /// active players, or the current player is not active, it logs and returns null.
        /// </summary>
        public IPlayer NextActivePlayer()
        {
            Log.Debug($"Campaign.NextActivePlayer()");

            if (Player == null) 
            {
                Log.Error($"Campaign.NextActivePlayer() called with null Player, returning null");
                return null;
            }

            List<IPlayer> activePlayers = ActivePlayers;
            int count = activePlayers.Count;

            if (count < 1) 
            {
                Log.Error($"Campaign.NextActivePlayer() called on empty ActivePlayers list, returning null");
                return null;
            }

            int index = activePlayers.IndexOf(Player);

            if (index < 0) 
            {
                Log.Error($"Campaign.NextActivePlayer() Player not found in ActivePlayers, returning null");
                return null;
            }

            int next;    

            if (index == (count - 1)) 
            {                
                next = 0;
            } 
            else 
            {                
                next = index + 1;
            }

            return activePlayers[next];            
        }
                    
        public virtual void Reset() 
        {
            Log.Debug($"Campaign.Reset()");

            foreach (IPlayer p in Players) 
            {
                p.Reset();
            }

            // Players.First throws when the list is empty; Build then replaces the players anyway
            // when metadata is found.
            Player = Players.First();
            Build();
        }

        /// <summary>
        /// When metadata exists for Id, it replaces all players and levels, making the first of
        /// each current. Each level is created by reflection from its class name, passing the
        /// LevelMetadata to the constructor; names that cannot be resolved are logged and skipped.
        /// When metadata is missing, the existing lists and current values are left as they are.
        /// </summary>
        protected virtual ICampaign Build()
        {
            Log.Debug($"Campaign.Build() this={this}");

            CampaignMetadata cm = CampaignFactory.CampaignMetadata(Id);

            if (cm != null) 
            {
                Log.Debug($"Campaign.Build() loaded campaignMetadata={cm}");

                kind = cm.Kind;

                // Players
                Players.Clear();
                foreach (PlayerMetadata pm in cm.Players) 
                {
                    // Every player is created for the running product's code and then initialized
                    // from its metadata entry.
                    IPlayer _player = PlayerFactory.Create(Products.Product.ProductCode);
                    _player.Initialize(pm);
                    Players.Add(_player);
                }
                Player = Players.First(); 
           
                 // Levels
                Levels.Clear();
                foreach (LevelMetadata lm in cm.Levels) 
                {
                    // Type.GetType resolves a plain name only in the calling assembly or the core
                    // library; other types need an assembly-qualified name.
                    Type t = Type.GetType(lm.ClassName);

                    if (t != null) 
                    {                        
                        ILevel l = (ILevel)Activator.CreateInstance(t, lm);
                        levels.Add(l);
                    } 
                    else 
                    {  
                        Log.Error($"Campaign.Build() failed to GetType for ClassName={lm.ClassName}");
                    }
                }   

                // Levels.First throws if every level class failed to resolve.
                Level = Levels.First();
            }
            else 
            {
                Log.Error($"Campaign.Build() failed to load metadata");
            }

            return this;
        }

        public void Dispose() 
        {
            Log.Debug($"Campaign.Dispose() this={this}");            
            // Removes the same four listeners that SubscribeEvents added, then disposes each
            // player.
            UnsubscribeEvents();

            foreach (IPlayer p in Players) 
            {
                p.Dispose();
            }
        }

        public virtual void SubscribeEvents()
        {
            Log.Debug($"Campaign.SubscribeEvents()");

            Events.AddListener<MoveResolvedEvent>(OnMoveResolved);
            Events.AddListener<MoveEndEvent>(OnBoardTurnEnd);
            Events.AddListener<BoardStateEvent>(OnBoardState);
            Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);            
        }

        public virtual void UnsubscribeEvents()
        {
            Log.Debug($"Campaign.UnsubscribeEvents()");

            Events.RemoveListener<MoveResolvedEvent>(OnMoveResolved);
            Events.RemoveListener<MoveEndEvent>(OnBoardTurnEnd);
            Events.RemoveListener<BoardStateEvent>(OnBoardState);
            Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
        }

        protected virtual void OnGameControllerInitialized(GameControllerInitializedEvent e)
        {
            Log.Debug($"Campaign.OnGameControllerInitialized({e}");
            Events.Raise(new MoveStartEvent() { Campaign = this}); 
        }

        protected virtual void OnMoveResolved(MoveResolvedEvent e)
        {            
            Log.Debug($"Campaign.OnMoveResolvedEvent({e})");
            // End is raised before start, so the turn hand-off in OnBoardTurnEnd comes ahead of
            // the next MoveStart.
            Events.Raise(new MoveEndEvent { Campaign = this});
            Events.Raise(new MoveStartEvent() { Campaign = this}); 
        }

        protected virtual void OnBoardState(BoardStateEvent e)
        {
            switch(e.State) {
                
                // On a new level every player is reset, and a score event is raised with the reset
                // score so score displays refresh.
                case BoardState.NewLevel: 
                {
                    foreach (IPlayer p in Players)
                    {
                        p.Reset();

                        Events.Raise(new BoardScoreEvent() 
                        {
                            Board = e.Board, 
                            Campaign = e.Campaign,
                            Player = p,
                            Score = p.Score
                        });
                    }
                    break; 
                }                
            }
        }

        protected virtual void OnBoardTurnEnd(MoveEndEvent e)
        {
            Log.Debug($"Campaign.OnBoardTurnEndEvent()");

            IPlayer next = NextActivePlayer();

            if (next != null) 
            {
                Player = next;
                
                // Turn counts up when play reaches the last active player. With one active player,
                // that player is always next and last, so every move adds a turn.
                if (next == ActivePlayers.Last()) 
                {
                    Level.Turn++;
                }
            }
            else 
            {
                Log.Error($"Campaign.OnBoardTurnEndEvent() unable to find next player");
            }
        }
        
        public List<ILevel> LevelsByKind(LevelKind kind) 
        {
            return Levels.Where(l => l.Kind == kind).ToList();
        }

        /// <summary>
        /// An unknown id is logged, and the current level stays but is still reset along with all
        /// players. The return value is null in that case, which lets Deserialize compare it with
        /// the requested id.
        /// </summary>
        public string GotoLevelId(string id)
        {
            Log.Debug($"Campaign.GotoLevelId(id: {id})");

            ILevel l = Levels.Find(v => v.Id == id);
            
            if (l != null) 
            {
                Level = l;
            }
            else 
            {
                Log.Error($"Campaign.GotoLevelId({id}) called with invalid id");
            }

            Level.Reset();
            
            foreach (IPlayer p in Players) 
            {
                p.Reset();
            }

            Player = Players.First();
            return l != null ? l.Id : null;
        }

        /// <summary>
        /// The index is 1-based among levels of the given kind; the default kind None selects only
        /// levels whose kind is None. With 3 matching levels, 1 to 3 are valid, while 0 or 4 are
        /// logged and leave the current level. The return is Level.Number, which need not equal the
        /// index.
        /// </summary>
        public virtual int GotoLevelIndex(int index, LevelKind kind = LevelKind.None)
        {
            Log.Debug($"Campaign.GotoLevelIndex(index: {index}, kind: {kind})");

            List<ILevel> matching = LevelsByKind(kind);

            if (index > 0 && index <= matching.Count)
            {
                Level = matching[index - 1];
            }
            else 
            {
                Log.Error($"Campaign.GotoLevelIndex({index}) called with invalid index");
            }

            Level.Reset();
            
            foreach (IPlayer p in Players) 
            {
                p.Reset();
            }

            Player = Players.First();
            return Level.Number;	
        }
        
        /// <summary>
        /// Expects to be called inside an open JSON object. It writes the id, the level as a nested
        /// object, the current player's id, and the players as an array in Players order; Level and
        /// Player must be set.
        /// </summary>
        public JsonWriter Writer(JsonWriter writer)
        {
			writer.WritePropertyName("id");
			writer.Write(Id);           

			// level
            writer.WritePropertyName("level");
            writer.WriteObjectStart();
            writer = level.Writer(writer);			
			writer.WriteObjectEnd();
			
			// players
			writer.WritePropertyName("playerId");
			writer.Write(Player.Id);
			writer.WritePropertyName("players");
			writer.WriteArrayStart();

			foreach (IPlayer p in Players) 
			{
				writer.WriteObjectStart();
				writer = p.Writer(writer);
				writer.WriteObjectEnd();
			}

			writer.WriteArrayEnd();            
            return writer;
        }

        public string Serialize(bool prettyPrint = true) 
        {
            JsonWriter writer = new JsonWriter();
            writer.PrettyPrint = prettyPrint;
            // Wraps the fields from Writer in the outer object that Deserialize reads back.
            writer.WriteObjectStart();

            writer = Writer(writer);
            writer.WriteObjectEnd();  
            return writer.ToString();          
        }

        /// <summary>
        /// The result is true only if the level and every player deserialize. Any exception, such
        /// as an id or player-count mismatch, is caught, logged and turned into false. If the level
        /// section is missing, players are still restored but the result stays false.
        /// </summary>
        public virtual bool Deserialize(string json) 
        {
            Log.Verbose($"Campaign.Deserialize({json})");

            bool result = false;

            try 
            {
                JsonData data = JsonMapper.ToObject(json);
               
                // level
                if (data.Keys.Contains("level") && data["level"].Keys.Contains("id")) 
                {
                   string id = (string)data["level"]["id"];
                    
                    // GotoLevelId resets the level and all players before the campaign id is
                    // checked, so a mismatch still leaves them reset.
                    if (GotoLevelId(id) == id) 
                    {
                        if (data.Keys.Contains("id")) 
                        {
                            if (Id != (string)data["id"]) 
                            {
                                throw new InvalidOperationException("Campaign.Deserialize() Id mismatch");
                            }
                        } 
                        else 
                        {
                            throw new InvalidOperationException("Campaign.Deserialize() id not found");
                        }

                        result = Level.Deserialize(data["level"].ToJson());
                    }
                } 
                else 
                {
                    Log.Error($"Campaign.Deserialize() failed to find Level.Number or Level.Id");
                }
              
                // players
                JsonData players = data["players"];

                if (players.Count != Players.Count) 
                {
                    throw new InvalidOperationException("Campaign.Deserialize() player count mismatch");
                }

                for (int i = 0; i < players.Count; i++) 
                {    
                    Log.Debug($"Campaign.Deserialize() deserializing player {i}");
                    // Each entry is first decoded into a fresh player, only to learn which
                    // existing player it belongs to.
                    IPlayer _player = PlayerFactory.Create();
                    
                    // The call comes before && so that every player is deserialized even after an
                    // earlier failure.
                    result = _player.Deserialize(JsonMapper.ToJson(players[i])) && result; 

                    // get a handle to the actual player
                    IPlayer existingPlayer = Players.Find(p => p.Id == _player.Id);                     
                    
                    Log.Verbose($"Campaign.Deserialize() cloning from _player {_player} to  existingPlayer {existingPlayer}");
                    // State is copied into the existing player by a serialize round trip, so every
                    // object that already refers to that player sees the restored values.
                    existingPlayer.Deserialize(_player.Serialize());
            
                    Log.Verbose($"Campaign.Deserialize() existing player {existingPlayer}");
                    string currentPlayerId = (string)data["playerId"];

                    // The stored playerId picks the current player from the players just restored.
                    if (existingPlayer.Id == currentPlayerId)
                    { 
                        Player = existingPlayer; 
                        Log.Debug($"Campaign.Deserialize() setting current Player {Player}");  
                    }
                }

                if (Player == null) 
                {
                    // Throwing here leads into the catch, which logs the error and returns false.
                    throw new InvalidOperationException("Campaign.Deserialize() failed to set current player");
                }

            } 
            catch (Exception ex) 
            {
                Log.Error($"Campaign.Deserialize() failed with {ex.ToString()}");
                result = false;
            }

            return result;
        }

        protected virtual IPlayer GetPlayer() 
        {
            return player;
        }

        protected virtual void SetPlayer(IPlayer value) 
        {            
            // Setting the same player again does nothing, so CampaignChangePlayerEvent fires only
            // on a real change.
            if (player != value) 
            {
                player = value;
                
                Events.Raise(new CampaignChangePlayerEvent()
                {
                        Campaign = this, 
                        Player = value
                });
            }
        }

        protected virtual string GetId() 
        {
            return id;
        }

        protected virtual CampaignKind GetKind() 
        {
            return kind;
        }

        public override string ToString() 
        {
            return $"{base.ToString()}, Id {Id}, Campaign Count {Count}, Current Level {Level}";
        }
    }
}
