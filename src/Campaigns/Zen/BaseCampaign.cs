/*
 * Provides the shared base for Zen campaigns, which have a single level count and open the
 * "BoardZen" scene. Levels are chosen by number rather than by tutorial or level id. Deserialize
 * restores a saved campaign in order: it moves to the stored level number, checks that the stored
 * id matches this campaign, restores the level status, copies each saved player onto the existing
 * player with the same Id, and finally requires that a current player was chosen.
 */
using System;
using LitJson;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Players;

namespace BRIREVAN.Campaigns.Zen
{
    /// <summary>
    /// Zen campaign base class
    /// </summary>
    public abstract class BaseCampaign : Campaign
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseCampaign() : base()
        {
            //  Ids
            this.Count = 1;
            this.Scene = "BoardZen";
        }

        /// <summary>
        /// Goto level index independent of kind
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="kind">Level kind (not used)</param>
        /// <returns></returns>
        public override int GotoLevelIndex(int index, LevelKind kind = LevelKind.Tutorial)
        {
            Log.Debug($"Zen.BaseCampaign.GotoLevelIndex(index: {index}, kind: {kind})");

            //  Note
            //  No tutorials in Zen so set Level.Number directly (Level.Id is not valid)
            Level.Reset();
            Level.Number = index;

            // Returns the number as it stands after the assignment, so callers such as Deserialize
            // can compare it with the index they asked for.
            return Level.Number;
        }

        #region IJsonSerializable

        /// <summary>
        /// Deserialize JSON current
        /// Note
        /// Level status is not stored in JSON and is only kept in memory
        /// </summary>
        /// <param name="json">JSON string</param>
        /// <returns>False on exception</returns>
        public override bool Deserialize(string json)
        {
            Log.Verbose($"Zen.BaseCampaign.Deserialize({json})");

            // The result is the level's Deserialize result combined by AND with every player's
            // result, so one failed part makes the whole call return false, and any exception
            // forces false.
            bool ok = false;
            try
            {
                JsonData _data = JsonMapper.ToObject(json);
                if (_data.Keys.Contains("levelNumber"))
                {
                    //  New campaign
                    int levelNumber = (int)_data["levelNumber"];
                    // The level status is restored only when the move reports back the same
                    // number, and a saved id that differs from this.Id or is missing aborts the
                    // restore through the catch block.
                    if (GotoLevelIndex(levelNumber, LevelKind.Campaign) == levelNumber)
                    {
                        if (_data.Keys.Contains("id"))
                        {
                            if (this.Id != (string)_data["id"])
                            {
                                throw new InvalidOperationException($"Zen.BaseCampaign.Deserialize() Id mismatch");
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException($"Zen.BaseCampaign.Deserialize() id not found");
                        }

                        //  Set level status
                        ok = this.Level.Deserialize(_data["level"].ToJson());
                    }
                }
                else
                {
                    Log.Error($"Zen.BaseCampaign.Deserialize() failed to find Level.Number or Level.Id");
                }

                //  Players
                JsonData _players = _data["players"];
                // Saved players are matched to existing players by Id, so the two lists must be
                // the same size.
                if (_players.Count != this.Players.Count)
                {
                    throw new InvalidOperationException($"Zen.BaseCampaign.Deserialize() player count mismatch");
                }

                for (int i = 0; i < _players.Count; ++i)
                {
                    Log.Debug($"Zen.BaseCampaign.Deserialize() deserializing player {i}");
                    // Each saved entry is first parsed into a new factory player, then serialized
                    // again and copied into the existing player with the same Id, so other code
                    // that holds references to this.Players keeps the same objects.
                    IPlayer _player = PlayerFactory.Create();
                    ok = _player.Deserialize(JsonMapper.ToJson(_players[i])) && ok;
                    //  Set new players model
                    IPlayer player = this.Players.Find(p => p.Id == _player.Id);
                    player.Deserialize(_player.Serialize());

                    //  Current player
                    string playerId = (string)_data["playerId"];
                    if (player.Id == playerId)
                    {
                        this.Player = player;
                    }
                }

                // After the loop, a current player must have been found whose Id equals the saved
                // "playerId".
                if (this.Player == null)
                {
                    throw new InvalidOperationException($"Zen.BaseCampaign.Deserialize() failed to set current player");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Zen.BaseCampaign.Deserialize() failed with {ex.ToString()}");
                ok = false;
            }

            return ok;
        }

        #endregion
    }
}
