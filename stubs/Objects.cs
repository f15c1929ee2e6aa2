// Stands in for the game's engine: classes, constraints and the things a map script places.
// Each keeps its settings as text and records its placement; nothing is really placed.
using System.Collections.Generic;

public class Class {
  public static readonly Class All = new Class("all");
  readonly string name;

  public Class(string name) {
    this.name = name;
  }

  public override string ToString() => name;
}

public abstract class Constraint {
}

public class ClassDistanceConstraint : Constraint {
  readonly string name;
  readonly Class avoided;
  readonly float distance;

  public ClassDistanceConstraint(string name, Class avoided, float distance) {
    this.name = name;
    this.avoided = avoided;
    this.distance = distance;
  }

  public override string ToString() => RandomMap.Text(name + "(" + avoided, distance + ")");
}

public abstract class Placeable {
  protected readonly string Name;
  protected readonly List<string> Settings = new List<string>();

  protected Placeable(string name) {
    Name = name;
  }

  protected void Set(params object[] parts) => Settings.Add(RandomMap.Text(parts));

  public void SetMinDistance(float meters) => Set("min", meters);
  public void SetMaxDistance(float meters) => Set("max", meters);
  public void AddToClass(Class c) => Set("class", c);
  public void AddConstraint(Constraint c) => Set("constraint", c);

  protected int Place(int player, float x, float z, int count) {
    RandomMap.Record.Add(RandomMap.Text(GetType().Name, Name, "placed", count, "for player", player, "at", x, z) + (Settings.Count > 0 ? ": " + string.Join(", ", Settings) : ""));
    return count;
  }
}

public class Nugget : Placeable {
  readonly int index;

  public Nugget(int index) : base(index.ToString()) {
    this.index = index;
  }

  // Valid while the index is one of the host's nugget definitions.
  public bool IsValid() => index >= 1 && index <= RandomMap.NuggetCount;

  public int PlaceAtLoc(int player, float x, float z, int count) => Place(player, x, z, count);
}

public class Grouping : Placeable {
  public Grouping(string name, string file) : base(name) {
    Set("file", file);
  }

  public int PlaceAtLoc(int player, float x, float z, int count) => Place(player, x, z, count);
}

public class ObjectDef : Placeable {
  static int defs;
  public readonly int mID = defs++;
  readonly Dictionary<int, int> placedOfPlayer = new Dictionary<int, int>();

  public ObjectDef(string name) : base(name) {
  }

  public void AddItem(string unit, int count) => Set("item", unit, count);

  public void PlaceAtLoc(int player, float x, float z) {
    Place(player, x, z, 1);
    placedOfPlayer[player] = RandomMap.PlaceUnit(RandomMap.XFractionToMeters(x), RandomMap.ZFractionToMeters(z));
  }

  public int GetUnitPlacedOfPlayer(int player) => placedOfPlayer.TryGetValue(player, out int unit) ? unit : -1;
}

public class Area : Placeable {
  float maxSize;
  float[] location;

  public Area(string name) : base(name) {
  }

  public void SetAsPlayersArea(int player) => Set("player area", player);
  public void SetCoherence(float coherence) => Set("coherence", coherence);
  public void SetTerrainType(string terrain) => Set("terrain", terrain);
  public void SetMinBlobs(int blobs) => Set("min blobs", blobs);
  public void SetMaxBlobs(int blobs) => Set("max blobs", blobs);
  public void SetToPlayerLoc(int player) => Set("at player", player);
  public void SetWarnFailure(bool warn) => Set("warn failure", warn);
  public void SetQuest(bool quest) => Set("quest", quest);

  public void SetSize(float min, float max) {
    maxSize = max;
    Set("size", min, max);
  }

  public void SetLocation(float x, float z) {
    location = new[] { x, z };
  }

  // An area with no size cannot be built; one with no location gets a random one.
  public bool Build() {
    if (maxSize <= 0f) {
      RandomMap.Note("Area", Name, "not built: no size");
      return false;
    }
    location = location ?? new[] { RandomMap.RandFloat(0f, 1f), RandomMap.RandFloat(0f, 1f) };
    Place(0, location[0], location[1], 1);
    return true;
  }

  public void GetLocation(ref float x, ref float z) {
    x = location[0];
    z = location[1];
  }
}
