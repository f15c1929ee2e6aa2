using System;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MissionTests {
  /// <summary>
  /// The file is looked up next to the test binary, so it must be copied to the output directory.
  /// </summary>
  static readonly string Scenario = "scenarioFile=" + Path.Combine(AppContext.BaseDirectory, "scenario.txt");

  // Does the host's part as example/Program.cs does, with a first play's defaults.
  static string Run(int seed, params string[] args) {
    RandomMap.Reset(seed);
    // The Scenario argument contains '=', so it counts as a variable. If any argument lacks '=',
    // it is a player and the caller supplies the whole setup; otherwise the scenario, an Egyptian
    // human on team 1 and an Egyptian AI on team 2 are appended.
    RandomMap.Load(args.Any(a => !a.Contains('=')) ? args : args.Concat(new[] { Scenario, "Egyptian:1:human", "Egyptian:2:ai" }));
    new RMScript().Main();
    return RandomMap.RecordText();
  }

  /// <summary>
  /// Single throws unless exactly one trigger has the name, so a duplicated name fails the test.
  /// </summary>
  static Trigger Named(string name) => RandomMap.Triggers.Single(t => t.Name == name);

  /// <summary>
  /// OfType&lt;string&gt; skips the Trigger objects in the record.
  /// </summary>
  static string[] Lines(string prefix) => RandomMap.Record.OfType<string>().Where(l => l.StartsWith(prefix)).ToArray();

  [Fact]
  public void MissionRunsToDoneOnlyWithAScenarioFile() {
    // Players are given, so nothing is appended and there is no scenarioFile.
    Run(0, "Egyptian:1:human", "Egyptian:2:ai");
    Assert.Equal("Failed to load. Invalid scenarioFile.", RandomMap.Status);
    Assert.Empty(RandomMap.Triggers);

    Run(0);
    Assert.Equal("Done.", RandomMap.Status);
    Assert.Equal(172, RandomMap.Triggers.Count(t => t.Name.StartsWith("UtilsWA_")));
    Assert.Equal(18, RandomMap.Triggers.Count(t => t.Name.EndsWith("_TRIGGER_SPAWN")));
    Trigger end = Named("UtilsAH_ATTACK_COMPLETE");
    Assert.Equal(new[] { "Timer 900" }, end.Conditions);
    Assert.Equal(new[] { "QuestVarSet ATTACK_COMPLETE 1" }, end.Effects);
  }

  [Fact]
  public void WavesComeAtEachIntervalFromOneOfTheirAreas() {
    Run(0);
    // Wave trigger names end in "_<call index>_<wave>", so cutting at the last underscore groups
    // one SpawnWave call's waves; for example, UtilsWA_WAVE_3_12 falls under UtilsWA_WAVE_3.
    // GroupBy keeps the order of first appearance.
    var calls = RandomMap.Triggers.Where(t => t.Name.StartsWith("UtilsWA_")).GroupBy(t => t.Name.Substring(0, t.Name.LastIndexOf('_'))).ToList();
    Assert.Equal(20, calls.Count);
    var first = calls[0].ToList();
    // 26 waves from start 0, 33 seconds apart: Timer 0, 33, and so on up to 825.
    Assert.Equal(Enumerable.Range(0, 26).Select(w => "Timer " + w * 33), first.Select(t => t.Conditions.Single()));
    var deploys = first.Select(t => t.Effects[0].Split(' ')).ToList();
    // ArmyDeploy splits into name, player, army, unit, location, count and force, so index 3 is
    // the unit, 4 the location and 5 the count.
    Assert.All(deploys, d => Assert.Equal("NPC_Badari_Spearman 3", d[3] + " " + d[5]));
    Assert.Equal(new[] { "100,0,440", "160,0,480" }, deploys.Select(d => d[4]).Distinct().OrderBy(l => l));
    Assert.Equal(new[] { "420,0,120", "460,0,180" }, first.Select(t => t.Effects[1].Split(' ')[3]).Distinct().OrderBy(l => l));
    Assert.Equal(new[] { "Timer 732", "Timer 742" }, calls[19].Select(t => t.Conditions.Single()));
  }

  [Fact]
  public void CampsSpawnUnderTheirConditionsAfterTheirStart() {
    Run(0);
    Trigger move = Named("UtilsCA_CAMPL_0_TRIGGER_MOVE"), spawn = Named("UtilsCA_CAMPL_0_TRIGGER_SPAWN"), start = Named("UtilsCA_CAMPL_0_TRIGGER_START");
    // The army id is whatever CreateArmy returned, so it is read back from the effect.
    string army = move.Effects.Single().Split(' ')[2];
    Assert.Equal("ArmyMove 2 " + army + " 270,0,270 true -1", move.Effects.Single());
    Assert.False(spawn.Active);
    Assert.True(spawn.Loop);
    Assert.Equal(0, spawn.Priority);
    Assert.Equal(new[] { "Timer 11", "PlayerUnitCount 2 NPC_Badari_Slinger < 6", "PlayerPopulation 2 < 180", "QuestVarCheck ATTACK_COMPLETE == 0", "PlayerUnitCount 1 Eg_Bldg_GuardTower >= 6" }, spawn.Conditions);
    string[] deploy = spawn.Effects[0].Split(' ');
    Assert.Equal("ArmyDeploy 2 " + army + " NPC_Badari_Slinger", string.Join(" ", deploy.Take(4)));
    // The location is "x,0,z"; splitting on ",0," gives x and z in meters, which must lie between
    // 27 and 108, that is 0.05 and 0.2 of the 540-meter map.
    Assert.All(deploy[4].Split(",0,"), m => Assert.InRange(float.Parse(m), 27f, 108f));
    // The spawn fires the move trigger by id, which sends the army to 270,0,270, the middle of a
    // 540-meter map.
    Assert.Equal("FireEvent " + move.Id, spawn.Effects[1]);
    // The main player's unit count gates each spawn, not only the start.
    Assert.Equal(new[] { "Timer 300" }, start.Conditions);
    Assert.Equal(new[] { "FireEvent " + spawn.Id }, start.Effects);
    Assert.Equal("PlayerUnitCount 1 LogicalTypeNeededForVictory >= 100", Named("UtilsCA_CAMPL_17_TRIGGER_SPAWN").Conditions.Last());
    Assert.Equal(4, Named("UtilsCA_CAMPL_17_TRIGGER_SPAWN").Priority);
  }

  [Fact]
  public void MainPlayersCivDecidesReplacementsAndExtraUnits() {
    Run(0, Scenario, "Norse:1:human", "Egyptian:2:ai");
    // Substring(21) drops "AddObjectReplacement "; an empty target shows as two quotes because
    // RandomMap.Text writes empty strings that way.
    Assert.Equal(new[] { "Eg_Bldg_TownCenter No_Bldg_TownCenter", "Eg_Civ_Villager No_Civ_Villager", "Eg_Cav_Scout No_Cav_Scout", "Eg_Bldg_LookoutTower No_Bldg_LookoutTower", "Eg_Bldg_Temple1 \"\"", "Ba_Bldg_Ziggurat \"\"" },
      Lines("AddObjectReplacement ").Select(l => l.Substring(21)));
    Assert.Equal(new[] { "UnitCreate 1 No_Inf_Scout1 224,0,289", "UnitCreate 1 No_Inf_Scout2 226,0,292" }, Named("P1_SetUpExtraUnits").Effects);

    Run(0);
    Assert.Equal(new[] { "AddObjectReplacement Ba_Bldg_Ziggurat \"\"" }, Lines("AddObjectReplacement "));
    Assert.Equal(new[] { "UnitCreate 1 Eg_Spc_PriestRa 224,0,289" }, Named("P1_SetUpExtraUnits").Effects);
  }

  [Theory]
  [InlineData("IsREPEAT=false", "", "", "")]
  [InlineData("IsREPEAT=true", "Timer 480,Timer 900,Timer 1200,Timer 1800", "", "")]
  [InlineData("IsREPEAT=true IsLEGENDARY=true", "Timer 240,Timer 450,Timer 600,Timer 900", "Age4", "53,57,54,58,268,59,302,302")]
  [InlineData("IsREPEAT=true bIsELITE=true", "Timer 480,Timer 900,Timer 1200,Timer 1800", "Age4", "53,57,54,58,268,59,302,302")]
  [InlineData("IsREPEAT=true IsLEGENDARY=true SetWallsAndTowersToAgeS=true", "Timer 240,Timer 450,Timer 600,Timer 900", "AgeS", "53,54,268,57,58,59,302")]
  public void RepeatPlaysBoostTheEnemyByDifficulty(string difficulty, string techTimes, string walls, string wallTechs) {
    // Each difficulty flag becomes its own argument; all of them contain '=', so the defaults are
    // appended.
    Run(0, difficulty.Split(' '));
    Assert.Equal(techTimes, string.Join(",", RandomMap.Triggers.Where(t => t.Name.StartsWith("UtilsCH_UpgradeTech_P2_")).Select(t => t.Conditions.Single())));
    Assert.Equal(techTimes != "", RandomMap.RecordText().Contains("ModifyProtoUnit 2 Eg_Bldg_Fortress Hitpoints 15000 0"));
    Trigger wallTrigger = RandomMap.Triggers.SingleOrDefault(t => t.Name.StartsWith("p2setWallsAndTowersTo"));
    // Substring(21) leaves the suffix after "p2setWallsAndTowersTo", such as Age4 or AgeS;
    // SingleOrDefault gives null, and so "", when no such trigger exists.
    Assert.Equal(walls, wallTrigger?.Name.Substring(21) ?? "");
    // Index 2 of a SetTechStatus effect is the tech id. Age4 gives a wall and tower pair per age
    // with 302 twice, while AgeS lists the walls, then the towers, and 302 once.
    Assert.Equal(wallTechs, string.Join(",", wallTrigger?.Effects.Select(e => e.Split(' ')[2]) ?? new string[0]));
  }

  [Fact]
  public void ChineseEnemyGetsItsOwnTowerTechs() {
    Run(0, Scenario, "Egyptian:1:human", "Chinese:2:ai", "IsREPEAT=true", "bIsELITE=true");
    // Civ index 4 takes tower ids 1502 to 1504 from UtilsGT_PreInit, while the wall ids stay
    // shared.
    Assert.Equal(new[] { "53", "1502", "54", "1503", "268", "1504", "302", "302" }, Named("p2setWallsAndTowersToAge4").Effects.Select(e => e.Split(' ')[2]));
    Assert.Contains("ModifyProtoUnit 2 Ch_Bldg_Fortress Hitpoints 15000 0", RandomMap.RecordText());
    Run(0, Scenario, "Egyptian:1:human", "Chinese:2:ai", "IsREPEAT=true", "SetWallsAndTowersToAgeS=true");
    Assert.Equal(new[] { "53", "54", "268", "1502", "1503", "1504", "302" }, Named("p2setWallsAndTowersToAgeS").Effects.Select(e => e.Split(' ')[2]));
  }

  [Theory]
  [InlineData("IsREPEAT=false", "-0.3", "40,50,60,70", "350", "Nugget_Npc_Hippikon")]
  [InlineData("IsREPEAT=true", "-0.2", "30,40,50,80,120,160", "500", "Nugget_Npc_Hippikon")]
  [InlineData("IsREPEAT=true bIsELITE=true", "-0.5", "30,40,50,80,120,160", "500", "Nugget_Npc_Hippikon")]
  [InlineData("IsREPEAT=true IsLEGENDARY=true", "-0.2", "30,40,50,80,120,160,180", "800", "Nugget_Npc_RaiderChief")]
  public void DamageMarketAndGuardiansFollowDifficulty(string difficulty, string damage, string marks, string buy, string guardian) {
    string record = Run(0, difficulty.Split(' '));
    // The ranged trigger is read at melee.Id + 1, which works because trigger ids count up from 0
    // in record order and so match positions in RandomMap.Triggers.
    Trigger melee = RandomMap.Triggers.First(t => t.Name.StartsWith("UtilsCT_ModifyUnitDPS_"));
    Assert.Equal(new[] { "Eg_Inf_Spearman", "Eg_Inf_Axeman", "Eg_Cav_CamelRider", "Eg_Cav_WarElephant" }.Select(u => $"ModifyProtoUnit 2 {u} MeleeDPS {damage} {damage} {damage} {damage}"), melee.Effects);
    Assert.Equal($"ModifyProtoUnit 2 Eg_Arc_Slinger RangedDPS {damage} {damage} {damage} {damage}", RandomMap.Triggers[melee.Id + 1].Effects.Single());
    // Conditions[0] is "PlayerPopulation 1 >= N", so index 3 is the population mark N.
    var toggles = RandomMap.Triggers.Where(t => t.Name.EndsWith("_ON") && t.Effects[0].Contains("Eg_Inf_Spearman")).Select(t => t.Conditions[0].Split(' ')[3]);
    Assert.Equal(marks, string.Join(",", toggles));
    // Three resources, each with a sell and a buy trigger, for the one AI player give 6.
    Assert.Equal(6, RandomMap.Triggers.Count(t => t.Name.StartsWith("UtilsEC_Market") && t.Conditions[0] == "Timer 20"));
    Assert.Contains("PlayerResourceAdd 2 Food " + buy, record);
    Assert.Contains("PlayerResource 2 Food > 1500", record);
    Assert.Contains("ModifyProtoUnit 0 " + guardian + " Hitpoints", record);
    Assert.Equal(guardian == "Nugget_Npc_RaiderChief" ? 1 : 4, RandomMap.Triggers.Count(t => t.Effects.Any(e => e.StartsWith("ModifyProtoUnit 0 ") && e.Contains("Hitpoints"))));
  }

  [Fact]
  public void ToggleRaisesDamageAtTheMarkAndTakesItBackBelow() {
    Run(0);
    // SetDPSPopCheckToggle creates OFF right after ON, so its id is one more; the quest variable
    // is the ON name without "_ON".
    Trigger on = RandomMap.Triggers.First(t => t.Name.EndsWith("_ON")), off = RandomMap.Triggers[on.Id + 1];
    string flag = on.Name.Substring(0, on.Name.Length - 3);
    Assert.True(on.Loop && off.Loop && on.Active && off.Active);
    Assert.Equal(new[] { "PlayerPopulation 1 >= 40", "QuestVarCheck " + flag + " == 0" }, on.Conditions);
    // Only the first and last effects are compared; the ones between cover the other units.
    Assert.Equal(new[] { "ModifyProtoUnit 2 Eg_Inf_Spearman MeleeDPS 0.1 0.1 0.1 0.1", "QuestVarSet " + flag + " 1" }, new[] { on.Effects[0], on.Effects.Last() });
    Assert.Equal(new[] { "PlayerPopulation 1 < 40", "QuestVarCheck " + flag + " == 1" }, off.Conditions);
    Assert.Equal(new[] { "ModifyProtoUnit 2 Eg_Inf_Spearman MeleeDPS -0.1 -0.1 -0.1 -0.1", "QuestVarSet " + flag + " 0" }, new[] { off.Effects[0], off.Effects.Last() });
  }

  [Fact]
  public void EnemyTeamsComeFromTheListOrFallBackToTeamOne() {
    // Load subtracts one from each team: players 1 and 3 are on team 0 and players 2 and 4 on team
    // 1, with players 2 and 3 as the AIs.
    string[] players = { Scenario, "Egyptian:1:human", "Egyptian:2:ai", "Egyptian:1:ai", "Egyptian:2:human" };
    Run(0, players.Append("EnemyTeamID=1,2").ToArray());
    Assert.Equal(new[] { "Info: SetEnemyDPSHandlers: player:[3] team: [0]", "Info: SetEnemyDPSHandlers: player:[2] team: [1]" }, Lines("Info: SetEnemy"));
    // Once for each human player.
    Assert.Equal(2, RandomMap.Triggers.Count(t => t.Effects.Any(e => e.StartsWith("ModifyProtoUnit 2 Eg_Arc_Slinger RangedDPS -0.3"))));

    Run(0, players.Append("EnemyTeamID=x").ToArray());
    // An unreadable list is reported once, and the handlers then cover only player 2 on team 1.
    Assert.Single(Lines("Info: There wasn't a vaild EnemyTeamID"));
    Assert.Equal(new[] { "Info: SetEnemyDPSHandlers: player:[2] team: [1]" }, Lines("Info: SetEnemy"));
  }

  [Fact]
  public void LightingFollowsTheVariablesAndTheRegion() {
    Run(0);
    Assert.Empty(Lines("SetLightingSet"));
    Run(0, "lighting=Noon");
    Assert.Equal(new[] { "SetLightingSet Noon" }, Lines("SetLightingSet"));
    // Starting at Morning, the cycle adds three timed triggers at 120, 230 and 350 seconds.
    Run(0, "UseDayNigthCycle=true");
    Assert.Equal(new[] { "SetLightingSet Morning" }, Lines("SetLightingSet"));
    Assert.Equal(new[] { "Timer 120 SetLightingSet Noon", "Timer 230 SetLightingSet Afternoon", "Timer 350 SetLightingSet Evening" },
      RandomMap.Triggers.Where(t => t.Name.StartsWith("UtilsCT_DayNightCycle")).Select(t => t.Conditions.Single() + " " + t.Effects.Single()));

    // Twelve seeds, because the region's lighting varies with the seed: at least one run must give
    // MinoanMorning, and none the plain Morning.
    var lightSets = Enumerable.Range(0, 12).Select(seed => Run(seed, "IsREPEAT=true", "region=Minoan Crete")).ToList();
    Assert.All(lightSets, r => Assert.Contains("region:[Minoan Crete]", r));
    Assert.Contains(lightSets, r => r.Contains("SetLightingSet MinoanMorning"));
    Assert.DoesNotContain(lightSets, r => r.Contains("SetLightingSet Morning"));
  }
}
