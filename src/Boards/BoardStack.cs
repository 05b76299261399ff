/*
 * Data holder for one board stack; ToString joins all its values into one debug line.
 */
namespace BRIREVAN.Boards {
  using System.Linq;
  using System.Collections.Generic;

  using Random = BRIREVAN.Random;

  public class BoardStack {
    public int Index { get; set; }

    public BoardStackSegment Segment { get; set; }

    public List<string> Tiles { get; set; }

    public Compass Top { get; set; }

    public Compass Bottom { get; set; }

    public Random.ShuffleBag ShuffleBag { get; set; }

    public override string ToString() {
      // Tiles must be set before this is called, or string.Join throws on the null list.
      return $"{Index}{Segment} <{string.Join(",", Tiles.ToArray())}> top:{Top.ToString()} bottom:{Bottom.ToString()}";
    }
  }
}
