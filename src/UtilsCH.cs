/*
 * Answers civ-specific questions about a player by finding the player's civ in m_CivNameArray and
 * using that index into parallel per-civ tables of prefixes, units, techs and wall units. Every
 * lookup goes through UtilsCH_GetCivIndex, so a civ the names do not list gives an empty prefix,
 * an empty row list, a tech id of -1 or no replacement. UtilsGT_PreInit fills the name, prefix,
 * unit and tech tables and must run before any of these.
 */
using System;
using System.Collections.Generic;

public class UnitTechInfo {
  public string Unit;
  public RMScript.UnitAttackInfo AttackType;
}

public class MiscTechInfo {
  public RMScript.MiscTechType Type;
  public int Age;
  public int TechID;
}

public class MilestoneTechInfo {
  public int Age;
  public int AgeTechID;
  public int TechID;
}

// A row of m_MILITARY_FACTORIES; no helper reads one.
public class FactoryTechInfo {
}

public class TechLevelSet {
  public int Age;

  public TechLevelSet(int age) {
    Age = age;
  }
}

public partial class RMScript : RandomMap {
  public enum UnitAttackInfo { Melee, Ranged }
  public enum MiscTechType { TechWAL, TechTOW }

  // The player's civ as an index of the civ tables, -1 for a civ that they do not list.
  int UtilsCH_GetCivIndex(int player) {
    // Array.IndexOf gives -1 when the civ is absent, and the match is exact and case-sensitive.
    return Array.IndexOf(m_CivNameArray, GetPlayerCiv(player));
  }

  string UtilsCH_GetCivPrefix(int player) {
    int civ = UtilsCH_GetCivIndex(player);
    return (civ < 0) ? "" : m_CivPrefixArray[civ];
  }

  List<T> UtilsCH_GetCivRows<T>(List<T>[] table, int player) {
    int civ = UtilsCH_GetCivIndex(player);
    // The table's own list is returned, not a copy, so changing it changes the table; an unknown
    // civ gets a fresh empty list.
    return (civ < 0) ? new List<T>() : table[civ];
  }

  // Civs are numbered 1 to 6 in the order of m_WALL_UNITS.
  bool UtilsCH_IsCivMatching(int player, int civ) {
    // Example: an Egyptian player has index 1, so civ 2 matches and civ 1 does not.
    return UtilsCH_GetCivIndex(player) == civ - 1;
  }

  void UtilsCH_ReplaceUnitToMatchPlayerCiv(string unit, int player) {
    string prefix = UtilsCH_GetCivPrefix(player);
    // Example: prefix "No_" and unit "Eg_Bldg_TownCenter" drop everything through the first
    // underscore and give "No_Bldg_TownCenter". A name with no underscore gets the prefix in front
    // of the whole name, because IndexOf gives -1 and the substring starts at 0.
    if (prefix != "" && !unit.StartsWith(prefix)) {
      AddObjectReplacement(unit, prefix + unit.Substring(unit.IndexOf('_') + 1));
    }
  }

  void UtilsCH_ForceWallsToMatchPlayerCiv(int player) {
    int civ = UtilsCH_GetCivIndex(player);
    if (civ < 0) {
      return;
    }
    // m_WALL_UNITS follows the same civ order, so every other civ's wall is replaced by this civ's
    // wall, and the civ's own entry is skipped.
    foreach (string wall in m_WALL_UNITS) {
      if (wall != m_WALL_UNITS[civ]) {
        AddObjectReplacement(wall, m_WALL_UNITS[civ]);
      }
    }
  }

  string UtilsCH_GetFortress(int player) {
    return UtilsCH_GetCivPrefix(player) + "Bldg_Fortress";
  }

  string UtilsCH_GetGuardtower(int player) {
    return UtilsCH_GetCivPrefix(player) + "Bldg_GuardTower";
  }

  List<string> UtilsCH_GetMilitaryByAttackType(int player, UnitAttackInfo attackType) {
    return UtilsCH_GetCivRows(m_MILITARY_UNITS, player).FindAll(u => u.AttackType == attackType).ConvertAll(u => u.Unit);
  }

  int UtilsCH_GetMiscTechByTypeAndAge(int player, MiscTechType type, int age) {
    MiscTechInfo tech = UtilsCH_GetCivRows(m_MISC_TECH, player).Find(t => t.Type == type && t.Age == age);
    return (tech == null) ? -1 : tech.TechID;
  }

  int UtilsCH_GetAgeTechID(int player, int age) {
    MilestoneTechInfo tech = UtilsCH_GetCivRows(m_MILESTONE_TECH, player).Find(t => t.Age == age);
    return (tech == null) ? -1 : tech.AgeTechID;
  }

  // Sets the milestone techs of the age for the player, after delay seconds when timed.
  void UtilsCH_UpgradeTech(int player, TechLevelSet level, float delay, bool bTimed) {
    // The name depends only on player and age, so a second call for the same pair makes a second
    // trigger with the same name.
    CreateTrigger("UtilsCH_UpgradeTech_P" + player + "_Age" + level.Age, true, false);
    if (bTimed) {
      TriggerCondition_Timer(delay);
    }
    foreach (MilestoneTechInfo tech in UtilsCH_GetCivRows(m_MILESTONE_TECH, player).FindAll(t => t.Age == level.Age)) {
      TriggerEffect_SetTechStatus(player, tech.TechID, 2);
    }
  }

  /// <summary>
  /// Untimed, so no condition is added and the delay is unused.
  /// </summary>
  void UtilsCH_UpgradeTech(int player, TechLevelSet level) {
    UtilsCH_UpgradeTech(player, level, 0f, false);
  }
}
