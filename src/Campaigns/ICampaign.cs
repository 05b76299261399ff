using System;
using System.Collections.Generic;
using BRIREVAN.Levels;
using BRIREVAN.Players;

namespace BRIREVAN.Campaigns
{
    /// <summary>
    /// A campaign as the game, the boards and the events see it: its players and levels, the
    /// current ones, and the rules of play. Campaign implements it.
    /// </summary>
    public interface ICampaign : IDisposable, IJsonSerializable, IResetable
    {
        string Id { get; }
        CampaignKind Kind { get; }
        string Scene { get; }
        string Path { get; }

        List<ILevel> Levels { get; }
        ILevel Level { get; }

        List<IPlayer> Players { get; }
        IPlayer Player { get; }

        GameRules Rules { get; }

        /// <summary>
        /// The number of campaigns the product offers; more than one opens the new game menu.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Returns the id of the level now current, or null when the id is unknown.
        /// </summary>
        string GotoLevelId(string id);

        /// <summary>
        /// The index is 1-based among the levels of the given kind; returns the current level's
        /// number.
        /// </summary>
        int GotoLevelIndex(int index, LevelKind kind);
    }
}
