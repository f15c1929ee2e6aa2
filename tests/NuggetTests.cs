/*
 * Tests RMScript's nugget placement by reading the text lines it appends to the shared RandomMap
 * record and trigger list. Each test resets that state through Script, sets how many nugget
 * indices are valid, makes its calls, and then filters the record by leading word with Placed. The
 * expected strings fix the placement order, the wording, and the Info lines written when an index
 * passes NuggetCount or an area fails.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class NuggetTests {
  /// <summary>
  /// RandomMap is static, so Reset must come first, or records, triggers and nugget numbering from
  /// earlier tests would leak in. NuggetCount then caps which indices can still become Nugget
  /// lines.
  /// </summary>
  static RMScript Script(int nuggets) {
    RandomMap.Reset(0);
    RandomMap.NuggetCount = nuggets;
    return new RMScript();
  }

  /// <summary>
  /// The space after kind matches only a whole leading word, and OfType skips record entries that
  /// are not strings.
  /// </summary>
  static string[] Placed(string kind) => RandomMap.Record.OfType<string>().Where(l => l.StartsWith(kind + " ")).ToArray();

  static readonly Class Player = new Class("player"), Quest = new Class("quest"), Cliff = new Class("cliff");

  /// <summary>
  /// Map size sets the count whatever its case (Small 2, Medium 3, Large 4). The away variant
  /// widens the player distance to 120 for Small and 180 for Medium, and Large with pvp expects no
  /// nuggets. A cap of 10 cuts none of these short.
  /// </summary>
  [Theory]
  [InlineData("Small", false, false, 2, "avoidPlayer(player 60)")]
  [InlineData("Medium", false, false, 3, "avoidPlayer(player 60)")]
  [InlineData("large", false, false, 4, "avoidPlayer(player 60)")]
  [InlineData("Medium", true, false, 3, "avoidPlayer(player 180)")]
  [InlineData("Small", true, false, 2, "avoidPlayer(player 120)")]
  [InlineData("Large", false, true, 0, "")]
  public void GenerateNuggetsPlacesByMapSize(string size, bool away, bool pvp, int count, string avoidPlayer) {
    RMScript script = Script(10);
    if (away) {
      script.GenerateNuggetsAwayFromPlayer(size, Player, Quest, Cliff, pvp);
    } else {
      script.GenerateNuggets(size, Player, Quest, Cliff, pvp);
    }
    Assert.Equal(Enumerable.Range(1, count).Select(i => $"Nugget {i} placed 1 for player 0 at 0.5 0.5: min 0, max 270, class nugget, constraint {avoidPlayer}, constraint avoidAll(all 5), constraint avoidNugget(nugget 30), constraint avoidQuest(quest 10), constraint avoidCliff(cliff 10)"), Placed("Nugget"));
  }

  [Fact]
  public void GenerateNuggetsTakesTheCallersConstraintsAndRetriesAnInvalidIndex() {
    // Under a cap of 1, the Medium call yields one record carrying the caller's list, without the
    // avoidAll, quest and cliff constraints.
    RMScript script = Script(1);
    var water = new List<Constraint> { new ClassDistanceConstraint("avoidWater", new Class("water"), 15f) };
    script.GenerateNuggets("Medium", Player, water, false);
    Assert.Equal(new[] { "Nugget 1 placed 1 for player 0 at 0.5 0.5: min 0, max 270, class nugget, constraint avoidPlayer(player 60), constraint avoidNugget(nugget 30), constraint avoidWater(water 15)" }, Placed("Nugget"));
    // The next call must record Nugget 2, so numbering continues from the earlier call.
    RandomMap.NuggetCount = 2;
    script.GenerateNuggets("Small", Player, water, false);
    Assert.StartsWith("Nugget 2 placed", Placed("Nugget").Last());
  }

  [Fact]
  public void GenerateNuggetAtLocPinsTheNuggetOrSaysItIsInvalid() {
    // A class argument adds a class clause, null omits it, and min and max are both 0. The third
    // call passes the cap of 2 and writes an Info line instead.
    RMScript script = Script(2);
    script.GenerateNuggetAtLoc(new Class("bonus"), 0.3f, 0.7f);
    script.GenerateNuggetAtLoc(null, 0.1f, 0.2f);
    script.GenerateNuggetAtLoc(null, 0.4f, 0.4f);
    Assert.Equal(new[] { "Nugget 1 placed 1 for player 0 at 0.3 0.7: min 0, max 0, class bonus", "Nugget 2 placed 1 for player 0 at 0.1 0.2: min 0, max 0" }, Placed("Nugget"));
    Assert.Equal("Info: nuggetUtils: GenerateNuggetAtLoc: Could not place the invalid nugget3", RandomMap.Record.Last());
  }

  [Fact]
  public void LegendaryNuggetsStandWithTheirDefendersAndTuneTheRaiderChiefOnce() {
    // An empty file gives the default defense file, a true last argument skips the grouping, and
    // the third call's player and file reach only its grouping. The raider chief effects appear
    // once across all three calls.
    RMScript script = Script(4);
    var constraints = new List<Constraint> { new ClassDistanceConstraint("avoidPlayer", Player, 100f) };
    Assert.True(script.placeLegendaryNugget(constraints, new Class("legend"), 0.4f, 0.6f, 0.01f, 0.02f, 0, "", false));
    Assert.True(script.placeLegendaryNugget(null, null, 0.2f, 0.3f, 0.01f, 0.02f, 0, "", true));
    Assert.True(script.placeLegendaryNugget(null, null, 0.5f, 0.5f, 0.01f, 0.02f, 3, "Nuggets\\guards", false));
    Assert.Equal(new[] { "Area NuggetArea1 placed 1 for player 0 at 0.4 0.6: size 0.01 0.02, coherence 1, constraint avoidPlayer(player 100)", "Area NuggetArea2 placed 1 for player 0 at 0.2 0.3: size 0.01 0.02, coherence 1", "Area NuggetArea3 placed 1 for player 0 at 0.5 0.5: size 0.01 0.02, coherence 1" }, Placed("Area"));
    Assert.Equal(new[] { "Grouping extraNuggetDefense1 placed 1 for player 0 at 0.4 0.6: file Nuggets\\legendaryNuggetDefense, class legend", "Grouping extraNuggetDefense3 placed 1 for player 3 at 0.5 0.5: file Nuggets\\guards" }, Placed("Grouping"));
    Assert.Equal(new[] { "Nugget 1 placed 1 for player 0 at 0.4 0.6", "Nugget 2 placed 1 for player 0 at 0.2 0.3", "Nugget 3 placed 1 for player 0 at 0.5 0.5" }, Placed("Nugget"));
    Assert.Equal(new[] { "ModifyProtoUnit 0 Nugget_Npc_RaiderChief Hitpoints 1200 0", "ModifyProtoUnit 0 Nugget_Npc_RaiderChief MeleeDPS 2 1 1 1" }, RandomMap.Triggers.SelectMany(t => t.Effects));
  }

  [Fact]
  public void LegendaryNuggetFailuresAreSaidAndUseUpTheirIndex() {
    // A zero size fails the area yet uses up index 1, so the valid second call is refused as
    // nugget2.
    RMScript script = Script(1);
    Assert.False(script.placeLegendaryNugget(null, null, 0.4f, 0.6f, 0f, 0f, 0, "", false));
    Assert.False(script.placeLegendaryNugget(null, null, 0.4f, 0.6f, 0.01f, 0.02f, 0, "", false));
    Assert.Equal(new[] { "Info: nuggetUtils: placeLegendaryNugget: Failed to place the nugget Area for nugget1!", "Info: nuggetUtils: placeLegendaryNugget: Nugget2 was invalid and could not be placed!" }, Placed("Info:"));
    Assert.Empty(Placed("Nugget"));
  }
}
