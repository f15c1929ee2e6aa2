using System.Collections.Generic;

public partial class RMScript : RandomMap {
  int m_CurrentCampIndex = 0;

  // A camp with no forced army, offsets, rotation, quest variable or factory limits.
  int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, int MaintainCount) {
    return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, strCampGrouping, 0f, 0f, false, null, MaintainCount, null, 0f, 0f, 0f, -1);
  }

  // x and z are in meters; the grouping is placed by map fraction. No engine call here takes a rotation.
  void UtilsAH_AddGrouping(int player, string grouping, float x, float z, string campName, int campIndex, bool rotate) {
    new Grouping(campName + campIndex + "_GROUPING", grouping).PlaceAtLoc(player, x / XFractionToMeters(1f), z / ZFractionToMeters(1f), 1);
  }

  string UtilsAH_ConvertAreaToTriggerString(string areaName) {
    float x, z;
    GetAreaLocation(areaName, out x, out z);
    return GetTriggerLocationString(x, z);
  }

  void UtilsAH_SetAttackComplete(float seconds) {
    CreateTrigger("UtilsAH_ATTACK_COMPLETE", true, false);
    TriggerCondition_Timer(seconds);
    TriggerEffect_QuestVarSet("ATTACK_COMPLETE", 1);
  }

  // waves waves of count units, interval seconds apart from start, each from one of the from
  // locations to one of the to locations.
  void UtilsWA_SpawnWave(float start, int player, string unit, int count, int waves, int interval, List<string> from, List<string> to) {
    string name = UtilsGT_TriggerName("UtilsWA_WAVE");
    int army = CreateArmy(player, name + "_ARMY");
    for (int wave = 0; wave < waves; wave++) {
      CreateTrigger(name + "_" + wave, true, false);
      TriggerCondition_Timer(start + wave * interval);
      TriggerEffect_ArmyDeploy(player, army, unit, from[RandInt(0, from.Count - 1)], count, "true");
      TriggerEffect_ArmyMove(player, army, to[RandInt(0, to.Count - 1)], "true");
    }
  }
}
