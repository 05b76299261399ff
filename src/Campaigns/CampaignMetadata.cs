/*
 * Describes a campaign as its id, kind, players and levels, deserialized from JSON by
 * CampaignFactory. The constructor applies defaults: id "C1", LocalPlay and empty lists. The
 * filtering members build a new list on each call, so adding to their results does not change
 * Players or Levels.
 */
namespace BRIREVAN.Campaigns {
  using System.Collections.Generic;
  using System.Linq;

  using BRIREVAN.Levels;
  using BRIREVAN.Players;
  using Newtonsoft.Json;

  public class CampaignMetadata {
    public CampaignMetadata() {
      this.Initialize();
    }

    public string Id { get; set; }

    public CampaignKind Kind { get; set; }

    public List<PlayerMetadata> Players { get; set; }

    public List<LevelMetadata> Levels { get; set; }

    /// <summary>
    /// Not serialized. Only Local and Remote players count, and CampaignNetworkHandler compares
    /// this count with the number of connected participants.
    /// </summary>
    [JsonIgnore]
    public List<PlayerMetadata> ParticipantPlayers {
      get {
        return Players.Where(p => p.Kind == PlayerKind.Local || p.Kind == PlayerKind.Remote).ToList<PlayerMetadata>();
      }
    }

    /// <summary>
    /// Returns Levels of specified kind
    /// </summary>
    public List<LevelMetadata> LevelsByKind(LevelKind kind) {
      return Levels.Where(l => l.Kind == kind).ToList<LevelMetadata>();
    }

    /// <summary>
    /// Virtual and called from the constructor, so an override runs before a subclass constructor
    /// body does.
    /// </summary>
    public virtual void Initialize() {
      this.Id = "C1";
      this.Kind = CampaignKind.LocalPlay;
      this.Levels = new List<LevelMetadata>();
      this.Players = new List<PlayerMetadata>();
    }

    public override string ToString() {
      return $"Id={Id}, Kind={Kind}, Levels.Count={Levels.Count}, Players.Count={Players.Count}";
    }
  }
}
