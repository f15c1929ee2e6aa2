using System.Collections.Generic;

public partial class RMScript : RandomMap {
  int m_UtilsTriggerIndex = 0;

  /// <summary>
  /// Before the scenario loads: fills the civ tables that the UtilsCH_ helpers read and reads the
  /// map's region.
  /// </summary>
  void UtilsGT_PreInit() {
    if (_gtPreInitComplete) {
      return;
    }
    m_CivNameArray = new string[6] { "Greek", "Egyptian", "Norse", "Atlantean", "Chinese", "Japanese" };
    m_CivPrefixArray = new string[6] { "Gr_", "Eg_", "No_", "At_", "Ch_", "Ja_" };
    int[] wallTechs = { 53, 54, 268, 302 };
    for (int civ = 0; civ < 6; civ++) {
      m_MILITARY_UNITS[civ] = new List<UnitTechInfo>();
      m_MILESTONE_TECH[civ] = new List<MilestoneTechInfo>();
      m_MISC_TECH[civ] = new List<MiscTechInfo>();
      // The ids of SetWallsAndTowersToAgeS: civ 5 has towers of its own, 302 is the age 4 tech of both.
      int[] towerTechs = (civ == 4) ? new int[] { 1502, 1503, 1504, 302 } : new int[] { 57, 58, 59, 302 };
      for (int age = 1; age <= 4; age++) {
        m_MISC_TECH[civ].Add(new MiscTechInfo { Type = MiscTechType.TechWAL, Age = age, TechID = wallTechs[age - 1] });
        m_MISC_TECH[civ].Add(new MiscTechInfo { Type = MiscTechType.TechTOW, Age = age, TechID = towerTechs[age - 1] });
      }
    }
    // The Egyptian units the mission names.
    m_MILITARY_UNITS[1].Add(new UnitTechInfo { Unit = "Eg_Inf_Spearman", AttackType = UnitAttackInfo.Melee });
    m_MILITARY_UNITS[1].Add(new UnitTechInfo { Unit = "Eg_Inf_Axeman", AttackType = UnitAttackInfo.Melee });
    m_MILITARY_UNITS[1].Add(new UnitTechInfo { Unit = "Eg_Cav_CamelRider", AttackType = UnitAttackInfo.Melee });
    m_MILITARY_UNITS[1].Add(new UnitTechInfo { Unit = "Eg_Cav_WarElephant", AttackType = UnitAttackInfo.Melee });
    m_MILITARY_UNITS[1].Add(new UnitTechInfo { Unit = "Eg_Arc_Slinger", AttackType = UnitAttackInfo.Ranged });
    // The age and milestone tech ids are this table's own numbers; the files give none.
    for (int age = 1; age <= 4; age++) {
      m_MILESTONE_TECH[1].Add(new MilestoneTechInfo { Age = age, AgeTechID = 900 + age, TechID = 910 + age });
    }
    region = VariableGet("region", "");
    _gtPreInitComplete = true;
  }

  /// <summary>
  /// After placement: the later helpers need nothing more yet.
  /// </summary>
  void UtilsGT_Init() {
    _gtInitComplete = true;
  }

  // A trigger name of its own for each helper call.
  string UtilsGT_TriggerName(string helper) {
    return helper + "_" + m_UtilsTriggerIndex++;
  }
}
