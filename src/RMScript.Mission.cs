/*
 * Builds a scripted mission map on top of a scenario file: Main reads the mission flags, loads the
 * scenario, and then sets up enemy AI, timed waves and conditional spawn camps, all through the
 * engine's trigger API. Trigger conditions and effects attach to whichever trigger was created or
 * made current last, so the order of calls inside each method decides which trigger a condition
 * belongs to. The mission flags are read once into the _bIsRepeat, _bIsElite, _bIsLegendary,
 * _mainPlayerId and _coopPlayerId fields. PostInitSetup, AddConditionalCamp and SetUpExtraUnits
 * read those fields later. Difficulty is layered: legendary is checked first, then repeat, and the
 * elite flag only changes values inside those branches.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap {
  /// <summary>
  /// Sets up a spawn camp and returns the id of its spawn trigger so callers can add more
  /// conditions. The position comes from a placed factory unit or, with no factory, from fractional
  /// map coordinates. An optional grouping is placed at that position plus the offset. Optional
  /// move triggers send the attack army to strTargetLoc, and a spawn trigger deploys one
  /// strDeployUnit per firing. m_CurrentCampIndex makes every name for this camp unique and is
  /// incremented only at the end, so all names built in one call share the same index.
  /// </summary>
  private int Core_MakeCampAtLoc(
    int playerID, 
    string strFactoryUnit, 
    string strDeployUnit, 
    float nStartDelay, 
    float nSpawnInterval, 
    string strTargetLoc, 
    bool bForceArmy, 
    Class cSpawnerClass, 
    float locX, 
    float locZ, 
    string strCampGrouping, 
    float offsetX, 
    float offsetZ, 
    bool bRotate, 
    string strReqQuestVar, 
    int MaintainCount, 
    List<Constraint> factoryConstraints, 
    float minFactoryDistance, 
    float maxFactoryDistance, 
    float nLoopDelay, 
    int nPredefinedArmyID) {
    float locWorldPosX = 0f;
    float locWorldPosZ = 0f;
    string campName = "UtilsCA_CAMPL_";
    string strForceSpawn = "true";
    string strSpawnerLoc = null;
    int triggerLoop = -1;
    int triggerMove = -1;
    int triggerSpawn = -1;
    int armySpawner = -1;
    // A predefined army id of -1 means a new deploy army is created; any other value reuses that
    // army, so several camps can feed one army.
    int armyAttack = nPredefinedArmyID;
    if (armyAttack == -1) {
      armyAttack = CreateArmy(playerID, campName + m_CurrentCampIndex + "_ARMY_DEPLOY");
    }
    if (!string.IsNullOrEmpty(strFactoryUnit)) {
      var of = new ObjectDef(campName + m_CurrentCampIndex + "_FACTORY");
      of.AddItem(strFactoryUnit, 1);
      of.SetMinDistance(minFactoryDistance);
      of.SetMaxDistance(maxFactoryDistance);
      of.AddToClass(cSpawnerClass);
      if (factoryConstraints != null) {
        foreach (Constraint constraint in factoryConstraints) {
          of.AddConstraint(constraint);
        }
      }
      // After placement the factory's real world position is read back, because the constraints
      // and the min and max distances can move it away from (locX, locZ); spawns and the grouping
      // then use that real position.
      of.PlaceAtLoc(playerID, locX, locZ);
      GetUnitPosition(of.GetUnitPlacedOfPlayer(playerID), out locWorldPosX, out locWorldPosZ);
      strSpawnerLoc = GetTriggerLocationString(locWorldPosX, locWorldPosZ);
      armySpawner = CreateArmy(playerID, campName + m_CurrentCampIndex + "_ARMY_SPAWN");
      AddUnitsToArmy(playerID, armySpawner, of.mID);
    } else {
      // With no factory the fractions are converted straight to meters, and no spawner army
      // exists, so armySpawner stays -1 and the distance condition below is skipped.
      locWorldPosX = XFractionToMeters(locX);
      locWorldPosZ = ZFractionToMeters(locZ);
      strSpawnerLoc = GetTriggerLocationString(locWorldPosX, locWorldPosZ);
    }
    if (!string.IsNullOrEmpty(strCampGrouping)) {
      UtilsAH_AddGrouping(playerID, strCampGrouping, locWorldPosX + offsetX, locWorldPosZ + offsetZ, campName, m_CurrentCampIndex, bRotate);
    }
    if (!string.IsNullOrEmpty(strTargetLoc)) {
      // With bForceArmy, a looping trigger keeps re-issuing the move every nLoopDelay seconds. Its
      // id is passed to the move effect below; without bForceArmy that id stays -1.
      if (bForceArmy) {
        triggerLoop = CreateTrigger(campName + m_CurrentCampIndex + "_TRIGGER_LOOP", false, false, true);
        TriggerCondition_Timer(nLoopDelay);
        TriggerEffect_ArmyMove(playerID, armyAttack, strTargetLoc, "true");
      }
      // The move trigger gets no condition of its own; the spawn trigger fires it after each
      // deploy, so the army is ordered to the target right after every spawn.
      triggerMove = CreateTrigger(campName + m_CurrentCampIndex + "_TRIGGER_MOVE", false, false);
      TriggerEffect_ArmyMove(playerID, armyAttack, strTargetLoc, "true", triggerLoop);
    }
    triggerSpawn = CreateTrigger(campName + m_CurrentCampIndex + "_TRIGGER_SPAWN", true, false, true);
    // Spawn intervals of 5 seconds or less get trigger priority 4.
    if (nSpawnInterval <= 5f) {
      SetTriggerPriority(4);
    }
    TriggerCondition_Timer(nSpawnInterval);
    if (armySpawner > -1) {
      // With a factory, spawning also needs the spawner army to stay within 10 of the factory's
      // recorded position.
      TriggerCondition_ArmyDistanceToPoint(playerID, armySpawner, strSpawnerLoc, "<", 10f);
    }
    // With MaintainCount 3, a spawn happens only while the player has fewer than 3 strDeployUnit
    // units, so losses are refilled up to that count.
    if (MaintainCount > 0) {
      TriggerCondition_PlayerUnitCount(playerID, strDeployUnit, "<", MaintainCount);
    }
    // A quest variable gate holds spawning only while that variable equals 0.
    if (!string.IsNullOrEmpty(strReqQuestVar)) {
      TriggerCondition_QuestVarCheck(strReqQuestVar, "==", 0);
    }
    // Every camp stops spawning at a player population of 180 or more, and once ATTACK_COMPLETE is
    // set to anything but 0.
    TriggerCondition_PlayerPopulation(playerID, "<", 180);
    TriggerCondition_QuestVarCheck("ATTACK_COMPLETE", "==", 0);
    TriggerEffect_ArmyDeploy(playerID, armyAttack, strDeployUnit, strSpawnerLoc, 1, strForceSpawn);
    if (triggerMove > -1) {
      TriggerEffect_FireEvent(triggerMove);
    }
    // A start delay switches the spawn trigger off, and a separate start trigger fires it after
    // nStartDelay seconds. This start trigger is created last, which is why callers must make the
    // spawn trigger current again before adding conditions.
    if (nStartDelay > 0f) {
      SetTriggerActive(false);
      CreateTrigger(campName + m_CurrentCampIndex + "_TRIGGER_START", true, false);
      TriggerCondition_Timer(nStartDelay);
      TriggerEffect_FireEvent(triggerSpawn);
    }
    m_CurrentCampIndex++;
    return triggerSpawn;
  }

  /// <summary>
  /// Applies lighting or a day-night cycle, sets up the AI for each enemy team, then buffs the
  /// guardians, all from flags passed as arguments.
  /// </summary>
  void CommonMapSetup(bool bIsRepeat, bool bIsElite, bool bIsLegendary) {
    if (VariableGet("UseDayNigthCycle", false)) {
      SetDayNigthCycle(bIsRepeat);
    } else {
      SetMapLighting(bIsRepeat);
    }

    // EnemyTeamID is a comma-separated list of 1-based team numbers. For example "2,3" sets up AI
    // teams 1 and 2.
    string stringEnemyTeamID = VariableGet("EnemyTeamID", string.Empty);
    try {
      if (!string.IsNullOrEmpty(stringEnemyTeamID)) {
        string[] stringArray = stringEnemyTeamID.Split(',');
        if (stringArray.Length > 0) {
          foreach (var s in stringArray) {
            // Convert.ToInt32 throws on a piece that is not a number, such as the empty piece in
            // "2,". Teams handled before that piece stay set up, and the catch below then also
            // sets up team 1.
            int teamId = Convert.ToInt32(s) - 1;
            SetupAiEnemy(bIsRepeat, bIsElite, bIsLegendary, teamId);
          }
        } else {
          throw new Exception("Invalid EnemyTeamID");
        }
      } else {
        throw new Exception("Invalid EnemyTeamID");
      }
    } catch (Exception) {
      Info("There wasn't a vaild EnemyTeamID");
      // The fallback 1 is already 0-based, so it matches an EnemyTeamID of "2".
      SetupAiEnemy(bIsRepeat, bIsElite, bIsLegendary, 1);
    }

    ModifyGuardians(bIsLegendary);
  }

  /// <summary>
  /// Applies DPS handlers and the market manager to every AI of the team; the fortress and tech
  /// boosts are added only on repeat runs.
  /// </summary>
  void SetupAiEnemy(bool bIsRepeat, bool bIsElite, bool bIsLegendary, int teamId) {
    AddDPSHandlers(bIsRepeat, bIsElite, bIsLegendary, teamId);
    AddMarketManager(bIsRepeat, bIsLegendary, teamId);
    if (bIsRepeat) {
      AddSpecialEnemyBoosts(bIsElite, bIsLegendary, teamId);
    }
  }

  /// <summary>
  /// Changes guardian units of player 0: the legendary path changes only the raider chief, and
  /// other runs change the four other guardian types with the same melee multipliers.
  /// </summary>
  void ModifyGuardians(bool bIsLegendary) {
    if (bIsLegendary) {
      UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_RaiderChief", 1200f, 0f);
      UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_RaiderChief", 2f, 1f, 1f, 1f);
    } else {
      UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_Hippikon", 2500f, 0f);
      UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_Hippikon", 2f, 2f, 2f, 1f);
      UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_GuardWolf", 800f, 0f);
      UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_GuardWolf", 2f, 2f, 2f, 1f);
      UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_BanditArcher", 800f, 0f);
      UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_BanditArcher", 2f, 2f, 2f, 1f);
      UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_BadariSlinger", 800f, 0f);
      UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_BadariSlinger", 2f, 2f, 2f, 1f);
    }
  }

  /// <summary>
  /// An explicit "lighting" variable always wins. Without it, only repeat runs pick a random set,
  /// and first runs leave the lighting untouched.
  /// </summary>
  void SetMapLighting(bool bIsRepeat) {
    string lighting = VariableGet("lighting", "");
    if (string.IsNullOrEmpty(lighting)) {
      if (bIsRepeat) {
        switch(RandInt(1, 4)) {
          case 1:
            // On Minoan Crete, the morning roll uses its own lighting set; the region name is
            // compared without regard to case.
            lighting = (string.Compare(region, "Minoan Crete", StringComparison.OrdinalIgnoreCase)==0) ? "MinoanMorning" : "Morning";
            break;
          case 2:
            lighting = "Noon";
            break;
          case 3:
            lighting = "Afternoon";
            break;
          case 4:
            lighting = "Evening";
            break;
          default:
            lighting = "INVALID";
            break;
        }
        Info("SetMapLighting: Random: LightSet:[" + lighting + "]");
        SetLightingSet(lighting);
      }
    } else {
      Info("SetMapLighting: NonRandom: LightSet:[" + lighting + "]");
      SetLightingSet(lighting);
    }
  }

  void SetDayNigthCycle(bool bIsRepeat) {
    // The first run always starts at time of day 1; repeat runs start at a random value from
    // RandInt(1,4).
    int startingTod = (bIsRepeat)?RandInt(1,4):1;
    Info("SetDayNigthCycle: StartingTod:[" + startingTod + "]");
    UtilsCT_StartDayNightCycle(startingTod, 120f, 230f, 350f);
  }

  /// <summary>
  /// The three difficulty branches differ only in the fourth argument: 800 for legendary, 500 for
  /// repeat and 350 otherwise. Legendary is tested first, so it wins on a legendary repeat.
  /// </summary>
  void AddMarketManager(bool bIsRepeat, bool bIsLegendary, int nTeam) {
    if (bIsLegendary) {
      UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 800, 20f);
    } else if (bIsRepeat) {
      UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 500, 20f);
    } else {
      UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 350, 20f);
    }
  }

  /// <summary>
  /// Loops over the AI players of the team, starting at player 1, so player 0 is never changed. For
  /// each human player it applies a base DPS change to the AI's melee and ranged units, then one
  /// population check per threshold.
  /// </summary>
  void AddDPSHandlers(bool bIsRepeat, bool bIsElite, bool bIsLegendary, int nTeam) {
    for (int i = 1; i < cNumberPlayers; i++) {
      if (GetPlayerTeam(i) == nTeam && !IsPlayerHuman(i)) {
        Info("SetEnemyDPSHandlers: player:[" + i + "] team: [" + nTeam + "]");
        List<string> melee = UtilsCH_GetMilitaryByAttackType(i, RMScript.UnitAttackInfo.Melee);
        List<string> ranged = UtilsCH_GetMilitaryByAttackType(i, RMScript.UnitAttackInfo.Ranged);
        // The inner loop runs once for each human player, so with two humans every call in the
        // chosen branch is made twice for the same AI player.
        for (int j = 0; j < cNumberPlayers; j++) {
          if (IsPlayerHuman(j)) {
            // Legendary: -0.2 base, then checks at 30, 40 and 50 with 0.1 and at 80 to 180 with
            // 0.2.
            if (bIsLegendary) {
              UtilsCT_ModifyUnitDPS(i, melee, -0.2f, -0.2f, -0.2f, -0.2f, true);
              UtilsCT_ModifyUnitDPS(i, ranged, -0.2f, -0.2f, -0.2f, -0.2f, false);

              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 30, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 40, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 50, true);
              UtilsCT_SetDPSPopCheckToggle(0.2f, melee, i, j, 80, true);
              UtilsCT_SetDPSPopCheckToggle(0.2f, melee, i, j, 120, true);
              UtilsCT_SetDPSPopCheckToggle(0.2f, melee, i, j, 160, true);
              UtilsCT_SetDPSPopCheckToggle(0.2f, melee, i, j, 180, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 30, false);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 40, false);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 50, false);
              UtilsCT_SetDPSPopCheckToggle(0.2f, ranged, i, j, 80, false);
              UtilsCT_SetDPSPopCheckToggle(0.2f, ranged, i, j, 120, false);
              UtilsCT_SetDPSPopCheckToggle(0.2f, ranged, i, j, 160, false);
              UtilsCT_SetDPSPopCheckToggle(0.2f, ranged, i, j, 180, false);
            } else if (bIsRepeat) {
              // Repeat: the base is -0.2, or -0.5 when elite, then checks at 30 to 50 and 80 to
              // 160.
              float DPSReduction = -0.2f;
              if (bIsElite) {
                DPSReduction = -0.5f;
              }
              UtilsCT_ModifyUnitDPS(i, melee, DPSReduction, DPSReduction, DPSReduction, DPSReduction, true);
              UtilsCT_ModifyUnitDPS(i, ranged, DPSReduction, DPSReduction, DPSReduction, DPSReduction, false);

              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 30, true);
              UtilsCT_SetDPSPopCheckToggle(0.05f, melee, i, j, 40, true);
              UtilsCT_SetDPSPopCheckToggle(0.05f, melee, i, j, 50, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 30, false);
              UtilsCT_SetDPSPopCheckToggle(0.05f, ranged, i, j, 40, false);
              UtilsCT_SetDPSPopCheckToggle(0.05f, ranged, i, j, 50, false);

              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 80, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 120, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 160, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 80, false);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 120, false);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 160, false);
            } else {
              // First run: -0.3 base, with checks only at populations 40 to 70.
              UtilsCT_ModifyUnitDPS(i, melee, -0.3f, -0.3f, -0.3f, -0.3f, true);
              UtilsCT_ModifyUnitDPS(i, ranged, -0.3f, -0.3f, -0.3f, -0.3f, false);

              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 40, true);
              UtilsCT_SetDPSPopCheckToggle(0.05f, melee, i, j, 50, true);
              UtilsCT_SetDPSPopCheckToggle(0.05f, melee, i, j, 60, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, melee, i, j, 70, true);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 40, false);
              UtilsCT_SetDPSPopCheckToggle(0.05f, ranged, i, j, 50, false);
              UtilsCT_SetDPSPopCheckToggle(0.05f, ranged, i, j, 60, false);
              UtilsCT_SetDPSPopCheckToggle(0.1f, ranged, i, j, 70, false);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Calls the full overload with upgradeTech true.
  /// </summary>
  void AddSpecialEnemyBoosts(bool bIsElite, bool bIsLegendary, int nTeam) {
    AddSpecialEnemyBoosts(bIsElite, bIsLegendary, nTeam, true);
  }

  /// <summary>
  /// For each AI player of the team: sets fortress health, adds the legendary tower buffs, forces
  /// walls and towers, and optionally upgrades techs per age.
  /// </summary>
  void AddSpecialEnemyBoosts(bool bIsElite, bool bIsLegendary, int nTeam, bool upgradeTech) {
    for (int playerId = 1; playerId < cNumberPlayers; playerId++) {
      if (GetPlayerTeam(playerId) == nTeam && !IsPlayerHuman(playerId)) {
        UtilsCT_ModifyUnitHealth(playerId, UtilsCH_GetFortress(playerId), 15000f, 0);
        if (bIsLegendary) {
          UtilsCT_ModifyUnitRangedDPS(playerId, UtilsCH_GetFortress(playerId), 0f, 0.5f, 0.5f, 0.5f);
        }

        if (bIsLegendary) {
          UtilsCT_ModifyUnitHealth(playerId, UtilsCH_GetGuardtower(playerId), 5000f, 0);
          UtilsCT_ModifyUnitRangedDPS(playerId, UtilsCH_GetGuardtower(playerId), 0f, 0.5f, 0.5f, 0.5f);
        }
        
        // The SetWallsAndTowersToAgeS variable takes precedence over the elite and legendary path.
        // Otherwise elite or legendary set the wall and tower techs of ages 1 to 4 to status 2
        // inside one trigger per player.
        if (VariableGet("SetWallsAndTowersToAgeS", false)) {
            SetWallsAndTowersToAgeS(playerId);
        } else if (bIsElite || bIsLegendary) {
          CreateTrigger("p" + playerId +  "setWallsAndTowersToAge4", true, true);
          for (int age = 1; age <= 4; age++) {
            TriggerEffect_SetTechStatus(playerId, UtilsCH_GetMiscTechByTypeAndAge(playerId, RMScript.MiscTechType.TechWAL, age), 2);
            TriggerEffect_SetTechStatus(playerId, UtilsCH_GetMiscTechByTypeAndAge(playerId, RMScript.MiscTechType.TechTOW, age), 2);
          }
        }
        if (upgradeTech) {
          // Each age gets its own duration argument; legendary halves every value, for example age
          // 4 goes from 1800 to 900.
          float age1DurationBonus = 480f;
          float age2DurationBonus = 900f;
          float age3DurationBonus = 1200f;
          float age4DurationBonus = 1800f;
          if (bIsLegendary) {
            age1DurationBonus = 240f;
            age2DurationBonus = 450f;
            age3DurationBonus = 600f;
            age4DurationBonus = 900f;
          }
          UtilsCH_UpgradeTech(playerId, new TechLevelSet(1), age1DurationBonus, true);
          UtilsCH_UpgradeTech(playerId, new TechLevelSet(2), age2DurationBonus, true);
          UtilsCH_UpgradeTech(playerId, new TechLevelSet(3), age3DurationBonus, true);
          UtilsCH_UpgradeTech(playerId, new TechLevelSet(4), age4DurationBonus, true);
        }
      }
    }
  }

  /// <summary>
  /// Uses one trigger per player to set a fixed list of tech ids to status 2. The list depends on
  /// whether the civ matches 5, and both lists end with 302.
  /// </summary>
  private void SetWallsAndTowersToAgeS(int playerId) {
    CreateTrigger("p" + playerId + "setWallsAndTowersToAgeS", true, true);
    TriggerEffect_SetTechStatus(playerId, 53, 2);
    TriggerEffect_SetTechStatus(playerId, 54, 2);
    TriggerEffect_SetTechStatus(playerId, 268, 2);

    if (UtilsCH_IsCivMatching(playerId, 5)) {
      TriggerEffect_SetTechStatus(playerId, 1502, 2);
      TriggerEffect_SetTechStatus(playerId, 1503, 2);
      TriggerEffect_SetTechStatus(playerId, 1504, 2);
      TriggerEffect_SetTechStatus(playerId, 302, 2);
    } else {
      TriggerEffect_SetTechStatus(playerId, 57, 2);
      TriggerEffect_SetTechStatus(playerId, 58, 2);
      TriggerEffect_SetTechStatus(playerId, 59, 2);
      TriggerEffect_SetTechStatus(playerId, 302, 2);
    }
  }

  /// <summary>
  /// The tech upgrade runs before the age check, so it still happens when age is below 1.
  /// </summary>
  private void ForcePlayerAgeUp(int playerId, int age, bool upgradeTech) {
    if (upgradeTech) {
            UtilsCH_UpgradeTech(playerId, new TechLevelSet(age));
    }

    if (age < 1) {
      return;
    }

    CreateTrigger("UtilsSelmevo_Force_Age_" + age + "_P" + playerId, true, true, false, 4);
    // The loop sets age techs from age 2 up to the target age. A civ matching 2 breaks at once and
    // sets none. A civ matching 5 breaks only when the target age is 2; with target age 3 it sets
    // the techs for ages 2 and 3.
    for (int i = 2; i <= age; i++) {
            if (UtilsCH_IsCivMatching(playerId, 2) || (age == 2 && UtilsCH_IsCivMatching(playerId, 5))) {
              // any age beyond age II will not be upgraded
              break;
            }
      TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, i), 2);
    }
  }

// map code
  public override void Main() {
    // The order matters here: the flags must be read before PreInitSetup and PostInitSetup use
    // them, and the scenario is loaded between those two steps.
    UtilsGT_PreInit();
    SetStatusText("", .01f);
    _bIsRepeat = VariableGet("IsREPEAT", false);
    _bIsElite = VariableGet("bIsELITE", false);
    _bIsLegendary = VariableGet("IsLEGENDARY", false);
    _mainPlayerId = VariableGet("MainPlayerID", -1);
    if (_mainPlayerId == -1) {
      Info("No MainPlayerID specified, defaulting to 1");
      _mainPlayerId = 1;
    }
    _coopPlayerId = VariableGet("CoopPlayerID", -1);
    // Coop needs both a CoopPlayerID and that player being human; a set id with an AI player keeps
    // the map single-player.
    _isMapCoop = (_coopPlayerId != -1) && IsPlayerHuman(_coopPlayerId);

    string scenarioFile = VariableGet("scenarioFile", "");
    // Without a scenario file the map reports failure and stops before any object or trigger is
    // created.
    if (string.IsNullOrEmpty(scenarioFile)) {
      SetStatusText("Failed to load. Invalid scenarioFile.", 1f);
      return;
    }

    // Unit and object replacements are registered before the scenario is loaded.
    PreInitSetup();

    GetTerrain("Egyptian Sand");
    InitializeFromScenario(scenarioFile);
    SetSkipBeautify(true);
    // Externally supplied objects are placed in the questTargets class, with a constraint named
    // for a 30 distance between members of that class.
    Class questTargets = new Class("questTargets");
    new ClassDistanceConstraint("quest target constraint", questTargets, 30f);
    PlaceExternalObjects(questTargets, 0f);
    UtilsGT_Init();
    
    PostInitSetup();

// map-specific code
    List<string> lsAreaToPlayer3And4 = new List<string>() { UtilsAH_ConvertAreaToTriggerString("Player3"), UtilsAH_ConvertAreaToTriggerString("Player4") };
    // Each area name is turned into a trigger location string once, and every wave below reuses
    // these lists.
    List<string> lsQuestAreasToPlayer3And4 = new List<string>() { UtilsAH_ConvertAreaToTriggerString("Quest_Area_A"), UtilsAH_ConvertAreaToTriggerString("Quest_Area_C"), UtilsAH_ConvertAreaToTriggerString("Quest_Area_D") };
    List<string> lsQuestAreasAndPlayer2And1 = new List<string>() { UtilsAH_ConvertAreaToTriggerString("Quest_Area_A"), UtilsAH_ConvertAreaToTriggerString("Quest_Area_C"), UtilsAH_ConvertAreaToTriggerString("Quest_Area_D"),UtilsAH_ConvertAreaToTriggerString("Player2"),UtilsAH_ConvertAreaToTriggerString("Player1") };
    List<string> lsAreaToPlayer1And2 = new List<string>() { UtilsAH_ConvertAreaToTriggerString("Player2"), UtilsAH_ConvertAreaToTriggerString("Player1") };

    // Apply Campaign Mission DPS scaling
    UtilsCT_ModifyUnitMeleeDPS(2, "NPC_Badari_Spearman", -0.2f, -0.2f, -0.2f, -0.2f);
    UtilsCT_ModifyUnitMeleeDPS(2, "NPC_Badari_Axeman", -0.2f, -0.2f, -0.2f, -0.2f);
    UtilsCT_ModifyUnitMeleeDPS(2, "NPC_Badari_WarLeader", -0.2f, -0.2f, -0.2f, -0.2f);
    UtilsCT_ModifyUnitRangedDPS(2, "NPC_Badari_Slinger", -0.2f, -0.2f, -0.2f, -0.2f);

    // Apply WAVE spawns
    UtilsWA_SpawnWave(0f, 2, "NPC_Badari_Spearman", 3, 26, 33, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(50f, 2, "NPC_Badari_Spearman", 3, 26, 31, lsQuestAreasToPlayer3And4, lsAreaToPlayer3And4);
    
    UtilsWA_SpawnWave(180, 2, "NPC_Badari_Axeman", 2, 16, 44, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(180, 2, "NPC_Badari_Spearman", 4, 16, 44, lsAreaToPlayer1And2, lsAreaToPlayer3And4);

    UtilsWA_SpawnWave(240, 2, "NPC_Badari_Axeman", 2, 14, 44, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(240, 2, "NPC_Badari_Spearman", 4, 14, 44, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    
    UtilsWA_SpawnWave(295, 2, "NPC_Badari_Spearman", 6, 1, 4, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(295, 2, "NPC_Badari_WarLeader", 2, 1, 4, lsAreaToPlayer1And2, lsAreaToPlayer3And4);

    UtilsWA_SpawnWave(300, 2, "NPC_Badari_Spearman", 10, 1, 4, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    // These waves use the quest areas as their first list instead of the player 1 and 2 areas.
    UtilsWA_SpawnWave(240, 2, "NPC_Badari_Axeman", 2, 10, 61, lsQuestAreasToPlayer3And4, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(240, 2, "NPC_Badari_Slinger", 4, 10, 61, lsQuestAreasToPlayer3And4, lsAreaToPlayer3And4);

    UtilsWA_SpawnWave(475, 2, "NPC_Badari_Spearman", 6, 3, 5, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(479, 2, "NPC_Badari_WarLeader", 4, 1, 0, lsAreaToPlayer1And2, lsAreaToPlayer3And4);

    UtilsWA_SpawnWave(494, 2, "Eg_Cav_WarElephant", 1, 1, 0, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    
    UtilsWA_SpawnWave(600, 2, "NPC_Badari_Spearman", 6, 1, 0, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    
    UtilsWA_SpawnWave(660, 2, "NPC_Badari_Spearman", 2, 9, 21, lsQuestAreasAndPlayer2And1, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(660, 2, "NPC_Badari_Axeman", 2, 9, 21, lsQuestAreasAndPlayer2And1, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(660, 2, "NPC_Badari_Slinger", 1, 9, 21, lsQuestAreasAndPlayer2And1, lsAreaToPlayer3And4);

    UtilsWA_SpawnWave(720, 2, "NPC_Badari_Spearman", 5, 2, 4, lsAreaToPlayer1And2, lsAreaToPlayer3And4);
    UtilsWA_SpawnWave(732, 2, "Eg_Cav_WarElephant", 1, 2, 10, lsAreaToPlayer1And2, lsAreaToPlayer3And4);

    // Camps come in groups that share a start delay of 300, 480, 600 or 720 seconds. Each camp is
    // gated on how many of the checked unit the main player owns, so the enemy scales with the
    // player's own build-up.
    AddConditionalCamp("NPC_Badari_Slinger", 300f, 11, 6, 6, "Eg_Bldg_GuardTower");
    AddConditionalCamp("NPC_Badari_Spearman", 300f, 11, 6, 12, "Eg_Inf_Axeman");
    AddConditionalCamp("Npc_Badari_Axeman", 300f, 11, 6, 12, "Eg_Arc_Slinger");
    AddConditionalCamp("Eg_Cav_CamelRider", 300f, 41, 3, 16, "Eg_Inf_Spearman");

    AddConditionalCamp("NPC_Badari_Slinger", 480f, 17, 10, 12, "Eg_Bldg_GuardTower");
    AddConditionalCamp("NPC_Badari_Spearman", 480f, 18, 10, 24, "Eg_Inf_Axeman");
    AddConditionalCamp("Npc_Badari_Axeman", 480f, 19, 10, 24, "Eg_Arc_Slinger");
    AddConditionalCamp("Eg_Cav_WarElephant", 480f, 61, 1, 1, "Eg_Bldg_Fortress");

    AddConditionalCamp("NPC_Badari_Slinger", 600f, 21, 14, 18, "Eg_Bldg_GuardTower");
    AddConditionalCamp("NPC_Badari_Spearman", 600f, 23, 14, 30, "Eg_Inf_Axeman");
    AddConditionalCamp("Npc_Badari_Axeman", 600f, 25, 14, 30, "Eg_Arc_Slinger");
    AddConditionalCamp("Eg_Cav_WarElephant", 600f, 61, 2, 3, "Eg_Bldg_Fortress");

    // The 720-second camps all check LogicalTypeNeededForVictory, with rising thresholds from 60
    // to 100 units and larger maintain counts.
    AddConditionalCamp("Eg_Cav_CamelRider", 720f, 10, 6, 60, "LogicalTypeNeededForVictory");
    AddConditionalCamp("Eg_Cav_CamelRider", 720f, 5, 16, 70, "LogicalTypeNeededForVictory");
    AddConditionalCamp("Eg_Cav_CamelRider", 720f, 5, 30, 90, "LogicalTypeNeededForVictory");
    AddConditionalCamp("Eg_Cav_WarElephant", 720f, 20, 2, 65, "LogicalTypeNeededForVictory");
    AddConditionalCamp("Eg_Cav_WarElephant", 720f, 10, 3, 85, "LogicalTypeNeededForVictory");
    AddConditionalCamp("Eg_Cav_WarElephant", 720f, 5, 5, 100, "LogicalTypeNeededForVictory");

    // Passes 900 to UtilsAH_SetAttackComplete; camp spawning stops once ATTACK_COMPLETE is no
    // longer 0.
    UtilsAH_SetAttackComplete(900);

    SetStatusText("Done.", 1f);
  }

  /// <summary>
  /// Swaps the scenario's town center, villager, scout, walls and lookout tower for the main
  /// player's civ versions.
  /// </summary>
  private void PreInitSetup() {
    // Replace buildings to match player civ if required
    UtilsCH_ReplaceUnitToMatchPlayerCiv("Eg_Bldg_TownCenter", _mainPlayerId);
    UtilsCH_ReplaceUnitToMatchPlayerCiv("Eg_Civ_Villager", _mainPlayerId);
    UtilsCH_ReplaceUnitToMatchPlayerCiv("Eg_Cav_Scout", _mainPlayerId);
    UtilsCH_ForceWallsToMatchPlayerCiv(_mainPlayerId);
    UtilsCH_ReplaceUnitToMatchPlayerCiv("Eg_Bldg_LookoutTower", _mainPlayerId);
    
    string civName = GetPlayerCiv(_mainPlayerId);
    // Registers a replacement for the temple unless the main civ is Egyptian, and for the ziggurat
    // unless it is Babylonian.
    if (civName != "Egyptian") {
      AddObjectReplacement("Eg_Bldg_Temple1", "");
    }
    if (civName != "Babylonian") {
      AddObjectReplacement("Ba_Bldg_Ziggurat", "");
    }
  }
  /// <summary>
  /// Runs the same setup as CommonMapSetup with the flags stored by Main, logs the settings and
  /// coop id, and then adds the main player's extra units.
  /// </summary>
  private void PostInitSetup() {
    if (_isMapCoop) {
      Info("MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat + "], bIsELITE:[" + _bIsElite + "], bIsLEGENDARY:[" + _bIsLegendary + "], region:[" + region + "], MainPlayerID:[" + _mainPlayerId +"], CoopPlayerID:[" + _coopPlayerId + "]");
    } else {
      Info("MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat + "], bIsELITE:[" + _bIsElite + "], bIsLEGENDARY:[" + _bIsLegendary + "], region:[" + region + "], MainPlayerID:[" + _mainPlayerId +"]");
    }
    if (VariableGet("UseDayNigthCycle", false)) {
      SetDayNigthCycle(_bIsRepeat);
    } else {
      SetMapLighting(_bIsRepeat);
    }
    string stringEnemyTeamID = VariableGet("EnemyTeamID", string.Empty);
    try {
      if (!string.IsNullOrEmpty(stringEnemyTeamID)) {
        string[] stringArray = stringEnemyTeamID.Split(',');
        if (stringArray.Length > 0) {
          foreach (var s in stringArray) {
            int teamId = Convert.ToInt32(s) - 1;
            SetupAiEnemy(_bIsRepeat, _bIsElite, _bIsLegendary, teamId);
          }
        } else {
          throw new Exception("Invalid EnemyTeamID");
        }
      } else {
        throw new Exception("Invalid EnemyTeamID");
      }
    } catch (Exception) {
      Info("There wasn't a vaild EnemyTeamID");
      SetupAiEnemy(_bIsRepeat, _bIsElite, _bIsLegendary, 1);
    }

    ModifyGuardians(_bIsLegendary);

    SetUpExtraUnits(_mainPlayerId);
  }

  /// <summary>
  /// Makes a player-2 camp through UtilsCA_MakeCampAtLoc with no factory, a fixed target location
  /// and random offsets between 0.05 and 0.2. It then gates the camp's spawn trigger on the main
  /// player's count of strCheckUnit. For example, the first call spawns slingers only once the main
  /// player has at least 6 Eg_Bldg_GuardTower.
  /// </summary>
  void AddConditionalCamp(string strUnitType, float nStartDelay, float nSpawnInterval, int nMaintainCount, int checkCount, string strCheckUnit) 
  {
    int triggerSpawn = UtilsCA_MakeCampAtLoc(2, null, strUnitType, nStartDelay, nSpawnInterval, "270,0,270", null, RandFloat(.05f,.2f), RandFloat(.05f, .2f), null, nMaintainCount);
    // This condition attaches to the spawn trigger, which is made current again because a start
    // delay makes the start trigger the last one created.
    SetCurrentTrigger(triggerSpawn);
    TriggerCondition_PlayerUnitCount(_mainPlayerId, strCheckUnit, ">=", checkCount);
  }

  /// <summary>
  /// Gives the player extra starting units through a trigger, chosen by a case-sensitive substring
  /// match on the civ name. The first match wins, and civs matching none of the three get nothing.
  /// </summary>
  void SetUpExtraUnits(int PlayerID) {
    string civName = GetPlayerCiv(PlayerID);
    CreateTrigger("P" + PlayerID + "_SetUpExtraUnits", true, true, false, 4);
    string strTriggerLoc1 = "";
    string strTriggerLoc2 = "";
    // Only player 1 gets map coordinates for its two spawn points.
    if (PlayerID == 1) {
      strTriggerLoc1 = GetTriggerLocationString(224, 289);
      strTriggerLoc2 = GetTriggerLocationString(226, 292);
    }
    if (civName.Contains("No")) {
      TriggerEffect_UnitCreate(PlayerID, "No_Inf_Scout1", strTriggerLoc1);
      TriggerEffect_UnitCreate(PlayerID, "No_Inf_Scout2", strTriggerLoc2);
    } else if (civName.Contains("Ba")) {
      TriggerEffect_UnitCreate(PlayerID, "Ba_Civ_OxCart", strTriggerLoc1);
    } else if (civName.Contains("Eg")) {
      TriggerEffect_UnitCreate(PlayerID, "Eg_Spc_PriestRa", strTriggerLoc1);
    }
  }
}
