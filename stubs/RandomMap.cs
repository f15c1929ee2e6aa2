// Stands in for the game's engine, which loads a map script and runs it; no game runs here.
// One static state: the host's part fills it (map variables, players, nugget count, seed) and
// tests reset it. It records, in order and as readable text, what the script asks of the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

public class Player {
  public string Civ;
  public int Team;
  public string Kind;  // human, ai or spectator

  public Player(string civ, int team, string kind) {
    Civ = civ;
    Team = team;
    Kind = kind;
  }
}

public class Trigger {
  public int Id;
  public string Name;
  public bool Active, RunImmediately, Loop;
  public int Priority;
  public List<string> Conditions = new List<string>();
  public List<string> Effects = new List<string>();

  public override string ToString() {
    var lines = new List<string> { RandomMap.Text("Trigger", Id, Name, "active=" + Active, "immediate=" + RunImmediately, "loop=" + Loop, "priority=" + Priority) };
    lines.AddRange(Conditions.Select(c => "  condition " + c));
    lines.AddRange(Effects.Select(e => "  effect " + e));
    return string.Join(Environment.NewLine, lines);
  }
}

public class TerrainData {
}

public abstract class RandomMap {
  public static Dictionary<string, string> Variables;
  public static List<Player> Players;  // slot 0 is nature
  public static int NuggetCount;
  public static float MapMeters;
  public static Random Random;
  // What the script asked, in order: text lines and triggers.
  public static List<object> Record;
  public static string Status;
  static Dictionary<string, float[]> scenarioAreas;  // x and z in meters
  static List<float[]> units;                        // placed units' positions in meters
  static int armies, triggers;
  static Trigger current;  // conditions and effects go to the trigger made last

  static RandomMap() {
    Reset(0);
  }

  public static void Reset(int seed) {
    Variables = new Dictionary<string, string>();
    Players = new List<Player> { new Player("Nature", -1, "nature") };
    NuggetCount = 0;
    MapMeters = 540f;
    Random = new Random(seed);
    Record = new List<object>();
    Status = null;
    scenarioAreas = new Dictionary<string, float[]>();
    units = new List<float[]>();
    armies = 0;
    triggers = 0;
    current = null;
  }

  // The host's part: map variables as name=value, players as civ:team:kind with teams from 1.
  public static void Load(IEnumerable<string> args) {
    foreach (string arg in args) {
      string[] parts = arg.Split('=', 2);
      if (parts.Length == 2) {
        Variables[parts[0]] = parts[1];
      } else {
        parts = arg.Split(':');
        Players.Add(new Player(parts[0], int.Parse(parts[1]) - 1, parts[2]));
      }
    }
  }

  public static string RecordText() {
    return string.Join(Environment.NewLine, Record);
  }

  public static List<Trigger> Triggers => Record.OfType<Trigger>().ToList();

  public static string Text(params object[] parts) {
    return string.Join(" ", parts.Select(p => (p as string == "") ? "\"\"" : Convert.ToString(p, CultureInfo.InvariantCulture)));
  }

  public static void Note(params object[] parts) {
    Record.Add(Text(parts));
  }

  public abstract void Main();

  public static int cNumberPlayers => Players.Count;

  public static void Info(string text) {
    Record.Add("Info: " + text);
  }

  public static void SetStatusText(string text, float progress) {
    Status = text;
    Record.Add("Status: " + text);
  }

  public static T VariableGet<T>(string name, T fallback) {
    try {
      return Variables.TryGetValue(name, out string value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : fallback;
    } catch (FormatException) {
      return fallback;
    }
  }

  public static int RandInt(int min, int max) {
    return Random.Next(min, max + 1);
  }

  public static float RandFloat(float min, float max) {
    return min + (float)Random.NextDouble() * (max - min);
  }

  public static bool IsPlayerHuman(int player) => Players[player].Kind == "human";
  public static bool IsPlayerSpectator(int player) => Players[player].Kind == "spectator";
  public static int GetPlayerTeam(int player) => Players[player].Team;
  public static string GetPlayerCiv(int player) => Players[player].Civ;

  public static float AreaTilesToFraction(int tiles) => tiles / (MapMeters / 2f * MapMeters / 2f);
  public static float XFractionToMeters(float fraction) => fraction * MapMeters;
  public static float ZFractionToMeters(float fraction) => fraction * MapMeters;

  public static TerrainData GetTerrain(string name) {
    Note("GetTerrain", name);
    return new TerrainData();
  }

  // Reads the stand-in's own scenario file: one named area a line, "name x z" in meters.
  public static void InitializeFromScenario(string file) {
    foreach (string line in File.ReadAllLines(file)) {
      string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length == 3 && !line.StartsWith("#")) {
        scenarioAreas[parts[0]] = new[] { float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture) };
      }
    }
    Note("InitializeFromScenario", file, "areas:", string.Join(",", scenarioAreas.Keys));
  }

  public static void GetAreaLocation(string name, out float x, out float z) {
    x = scenarioAreas[name][0];
    z = scenarioAreas[name][1];
  }

  public static void SetSkipBeautify(bool skip) => Note("SetSkipBeautify", skip);
  public static void PlaceExternalObjects(Class questTargets, float distance) => Note("PlaceExternalObjects", questTargets, distance);
  public static void AddObjectReplacement(string from, string to) => Note("AddObjectReplacement", from, to);
  public static void SetLightingSet(string lightSet) => Note("SetLightingSet", lightSet);
  public static void SetQuestTargetPlaceAtCenter(string name, bool center) => Note("SetQuestTargetPlaceAtCenter", name, center);

  public static int CreateArmy(int player, string name) {
    Note("CreateArmy", armies, name, "player", player);
    return armies++;
  }

  public static void AddUnitsToArmy(int player, int army, int objectDef) => Note("AddUnitsToArmy", player, army, "objectdef", objectDef);

  public static int PlaceUnit(float x, float z) {
    units.Add(new[] { x, z });
    return units.Count - 1;
  }

  public static void GetUnitPosition(int unit, out float x, out float z) {
    x = units[unit][0];
    z = units[unit][1];
  }

  public static string GetTriggerLocationString(float x, float z) => Text(x) + ",0," + Text(z);

  public static int CreateTrigger(string name, bool active, bool runImmediately, bool loop = false, int priority = 0) {
    current = new Trigger { Id = triggers++, Name = name, Active = active, RunImmediately = runImmediately, Loop = loop, Priority = priority };
    Record.Add(current);
    return current.Id;
  }

  public static void SetCurrentTrigger(int trigger) => current = Triggers[trigger];
  public static void SetTriggerPriority(int priority) => current.Priority = priority;
  public static void SetTriggerActive(bool active) => current.Active = active;

  static void Condition(params object[] parts) => current.Conditions.Add(Text(parts));
  static void Effect(params object[] parts) => current.Effects.Add(Text(parts));

  public static void TriggerCondition_Timer(float seconds) => Condition("Timer", seconds);
  public static void TriggerCondition_ArmyDistanceToPoint(int player, int army, string loc, string op, float distance) => Condition("ArmyDistanceToPoint", player, army, loc, op, distance);
  public static void TriggerCondition_PlayerUnitCount(int player, string unit, string op, int count) => Condition("PlayerUnitCount", player, unit, op, count);
  public static void TriggerCondition_QuestVarCheck(string name, string op, int value) => Condition("QuestVarCheck", name, op, value);
  public static void TriggerCondition_PlayerPopulation(int player, string op, int population) => Condition("PlayerPopulation", player, op, population);
  public static void TriggerCondition_PlayerResource(int player, string resource, string op, float amount) => Condition("PlayerResource", player, resource, op, amount);

  public static void TriggerEffect_ArmyMove(int player, int army, string loc, string force, int loopTrigger = -1) => Effect("ArmyMove", player, army, loc, force, loopTrigger);
  public static void TriggerEffect_ArmyDeploy(int player, int army, string unit, string loc, int count, string force) => Effect("ArmyDeploy", player, army, unit, loc, count, force);
  public static void TriggerEffect_FireEvent(int trigger) => Effect("FireEvent", trigger);
  public static void TriggerEffect_SetTechStatus(int player, int tech, int status) => Effect("SetTechStatus", player, tech, status);
  public static void TriggerEffect_UnitCreate(int player, string unit, string loc) => Effect("UnitCreate", player, unit, loc);
  public static void TriggerEffect_QuestVarSet(string name, int value) => Effect("QuestVarSet", name, value);
  public static void TriggerEffect_ModifyProtoUnit(int player, string unit, string field, params float[] values) => Effect("ModifyProtoUnit", player, unit, field, string.Join(" ", values.Select(v => Text(v))));
  public static void TriggerEffect_PlayerResourceAdd(int player, string resource, float amount) => Effect("PlayerResourceAdd", player, resource, amount);
  public static void TriggerEffect_SetLightingSet(string lightSet) => Effect("SetLightingSet", lightSet);
}
