using System.Collections.Generic;

public partial class RMScript : RandomMap {
  void UtilsCT_ModifyUnitHealth(int playerID, string unit, float hitpoints, float percent) {
    CreateTrigger(UtilsGT_TriggerName("UtilsCT_ModifyUnitHealth"), true, true);
    TriggerEffect_ModifyProtoUnit(playerID, unit, "Hitpoints", hitpoints, percent);
  }

  void UtilsCT_ModifyUnitMeleeDPS(int playerID, string unit, float value1, float value2, float value3, float value4) {
    UtilsCT_ModifyUnitDPS(playerID, new List<string> { unit }, value1, value2, value3, value4, true);
  }

  void UtilsCT_ModifyUnitRangedDPS(int playerID, string unit, float value1, float value2, float value3, float value4) {
    UtilsCT_ModifyUnitDPS(playerID, new List<string> { unit }, value1, value2, value3, value4, false);
  }

  // -0.2 is -20% damage.
  void UtilsCT_ModifyUnitDPS(int playerID, List<string> units, float value1, float value2, float value3, float value4, bool melee) {
    CreateTrigger(UtilsGT_TriggerName("UtilsCT_ModifyUnitDPS"), true, true);
    UtilsCT_AddDPSEffects(playerID, units, value1, value2, value3, value4, melee);
  }

  void UtilsCT_AddDPSEffects(int playerID, List<string> units, float value1, float value2, float value3, float value4, bool melee) {
    foreach (string unit in units) {
      TriggerEffect_ModifyProtoUnit(playerID, unit, melee ? "MeleeDPS" : "RangedDPS", value1, value2, value3, value4);
    }
  }

  /// <summary>
  /// The AI player's units gain amount while the human player's population is at population or
  /// more, and lose it again below. A quest variable remembers whether the gain is on.
  /// </summary>
  void UtilsCT_SetDPSPopCheckToggle(float amount, List<string> units, int aiPlayer, int humanPlayer, int population, bool melee) {
    string name = UtilsGT_TriggerName("UtilsCT_DPSPopCheckToggle");
    CreateTrigger(name + "_ON", true, false, true);
    TriggerCondition_PlayerPopulation(humanPlayer, ">=", population);
    TriggerCondition_QuestVarCheck(name, "==", 0);
    UtilsCT_AddDPSEffects(aiPlayer, units, amount, amount, amount, amount, melee);
    TriggerEffect_QuestVarSet(name, 1);
    CreateTrigger(name + "_OFF", true, false, true);
    TriggerCondition_PlayerPopulation(humanPlayer, "<", population);
    TriggerCondition_QuestVarCheck(name, "==", 1);
    UtilsCT_AddDPSEffects(aiPlayer, units, -amount, -amount, -amount, -amount, melee);
    TriggerEffect_QuestVarSet(name, 0);
  }

  // Times of day 1 to 4; the cycle moves on to the next one at each of the three times.
  void UtilsCT_StartDayNightCycle(int startingTod, float time1, float time2, float time3) {
    if (m_TODStarted) {
      return;
    }
    m_TODStarted = true;
    string[] lightSets = { "Morning", "Noon", "Afternoon", "Evening" };
    float[] times = { time1, time2, time3 };
    SetLightingSet(lightSets[startingTod - 1]);
    for (int i = 0; i < times.Length; i++) {
      CreateTrigger(UtilsGT_TriggerName("UtilsCT_DayNightCycle"), true, false);
      TriggerCondition_Timer(times[i]);
      TriggerEffect_SetLightingSet(lightSets[(startingTod + i) % 4]);
    }
  }

  /// <summary>
  /// Every interval seconds, each AI player of the team trades its stock: a resource above
  /// sellAbove changes by sellAmount, one below buyBelow by buyAmount.
  /// </summary>
  void UtilsEC_AddMarketManager(int team, int sellAbove, int buyBelow, int sellAmount, int buyAmount, float interval) {
    for (int player = 1; player < cNumberPlayers; player++) {
      if (GetPlayerTeam(player) != team || IsPlayerHuman(player)) {
        continue;
      }
      foreach (string resource in new[] { "Food", "Wood", "Gold" }) {
        CreateTrigger(UtilsGT_TriggerName("UtilsEC_MarketSell"), true, false, true);
        TriggerCondition_Timer(interval);
        TriggerCondition_PlayerResource(player, resource, ">", sellAbove);
        TriggerEffect_PlayerResourceAdd(player, resource, sellAmount);
        CreateTrigger(UtilsGT_TriggerName("UtilsEC_MarketBuy"), true, false, true);
        TriggerCondition_Timer(interval);
        TriggerCondition_PlayerResource(player, resource, "<", buyBelow);
        TriggerEffect_PlayerResourceAdd(player, resource, buyAmount);
      }
    }
  }
}
