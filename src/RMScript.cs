/*
 * Builds the pieces a random map script places around players: one compact area per eligible
 * player slot, a size-scaled scatter of nuggets kept away from players and from each other, single
 * nuggets at a fixed spot, and legendary nuggets set inside a freshly built area with an optional
 * defender grouping. Every nugget method draws from the shared counter m_NextNuggetIndex, so
 * successive calls get distinct nugget numbers. The avoid-player constraint measures distance to
 * the class that CreatePlayerAreas adds areas to. The static tables at the end are sized six, one
 * slot per civ.
 */
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
	bool _gtInitComplete = false;
	bool _gtPreInitComplete = false;

	bool isMapSkirmish;
	bool isTerrainPickerInitalized;
	TerrainData selectedData;
	string region;
	string questMapSize;

	/// <summary>
	/// Walks player slots 1 to cNumberPlayers - 1, so slot 0 never gets an area, and skips
	/// spectators and, when ignoreAI is set, every non-human slot. Area names count only the areas
	/// actually built: if slot 2 is skipped, slot 3's area is named "Player2".
	/// </summary>
	void CreatePlayerAreas (Class playerAreaClass, int tiles, bool debug, bool ignoreAI)
    {
		// create player areas
		int player = 1;
		// The tile count becomes a map fraction, used as both minimum and maximum size so each
		// player area gets the same size.
		float playerArea = RandomMap.AreaTilesToFraction( tiles );

		for( int iLoop = 1; iLoop < cNumberPlayers; iLoop++ )
		{
			if( ignoreAI && ( false == RandomMap.IsPlayerHuman( iLoop ) ) )
			{
				continue;
			}
			if (RandomMap.IsPlayerSpectator(iLoop)) continue;
			Area playerAreaUID = new Area( "Player" + player);
			player++;
			playerAreaUID.SetAsPlayersArea( iLoop );
			playerAreaUID.SetSize(playerArea, playerArea);
			playerAreaUID.AddToClass( playerAreaClass );
			// Full coherence together with the one-blob limits below keeps each area a single
			// compact region around the player's start.
			playerAreaUID.SetCoherence( 1.0f);
			if( debug )
			{
				// Only in debug mode is the area painted, so its extent can be seen on the map.
				playerAreaUID.SetTerrainType("greek\\citytile01_df");
			}
			playerAreaUID.SetMinBlobs( 1 );
			playerAreaUID.SetMaxBlobs( 1 );
			playerAreaUID.SetToPlayerLoc( iLoop );
			// A failed build is not warned about, so a crowded map does not report an error for
			// each player.
			playerAreaUID.SetWarnFailure(false);
			playerAreaUID.SetQuest( true );
			playerAreaUID.Build();
			// Make the player's map position be a target for preserve bits
			SetQuestTargetPlaceAtCenter("Player" + iLoop, true);
		}
    }

    /// <summary>
    /// Defaults ignoreAI to true, so only human players get areas.
    /// </summary>
    void CreatePlayerAreas (Class playerAreaClass, int tiles, bool debug)
    {
		CreatePlayerAreas( playerAreaClass, tiles, debug, true );
	}

    void CreatePlayerAreas (Class playerAreaClass, int tiles)
    {
		// Defaults debug to false; through the three-argument overload, ignoreAI is also true.
		CreatePlayerAreas( playerAreaClass, tiles, false);
	}

	/// <summary>
	/// Shared nugget number, starting at 1. The scatter and single-spot methods advance it only
	/// after a valid nugget; placeLegendaryNugget advances it on every exit path.
	/// </summary>
	int m_NextNuggetIndex = 1;

    /// <summary>
    /// Returns at once for PvP. Otherwise it picks an avoid-player radius and a count from the map
    /// size, compared case-insensitively. The radius is 60, or 180 when bAway is set, or 120 for
    /// "Small" when bAway is set. The count is 2 for "Small", 4 for "Large", otherwise 3. For
    /// example, "small" with bAway set places up to 2 nuggets at least 120 from players.
    /// </summary>
    void Core_GenerateNuggets( // required
					string strMapSize,
					// required. Player class
					Class cPlayer,
					// required.  must be defined
					Class cQuest,
					// required.  must be defined
					Class cCliff,
					// required
					bool bIsPvP,
					bool bAway
	)
	{
		if (bIsPvP) {
			// PvP games don't get nuggets...yet!
			return;
		}
		Class cNugget = new Class("nugget");

		float nuggetAvoidPlayerRadius = 60;

		if (bAway) {
			nuggetAvoidPlayerRadius = 180;
		
			if ( string.Compare(strMapSize, "Small", true) == 0 ) {
				nuggetAvoidPlayerRadius = 120;
			}
		}

		// Constraints
		Constraint cAvoidPlayer = new ClassDistanceConstraint("avoidPlayer"
																	, cPlayer		     // Player Class
																	, nuggetAvoidPlayerRadius      // Avoid Distance
																	);

		// Spacing rules: 5 from anything, 30 between nuggets, and 10 from quest and cliff classes.
		Constraint cAvoidAll    = new ClassDistanceConstraint("avoidAll"
																	, Class.All     // All Class
																	, 5.0f          // Avoid Distance
																	);

		Constraint cAvoidNugget = new ClassDistanceConstraint("avoidNugget"
																	, cNugget       // Nugget Class
																	, 30.0f          // Avoid Distance
																	);

		Constraint cAvoidQuest = new ClassDistanceConstraint("avoidQuest"
																		, cQuest       // Quest Class
																		, 10.0f          // Avoid Distance
																		);

		Constraint cAvoidCliff = new ClassDistanceConstraint("avoidCliff"
																		, cCliff       // Cliff Class
																		, 10.0f          // Avoid Distance
																		);

		int tgtNuggetCount = 3;
		if (string.Compare(strMapSize, "Small", true) == 0) {
			tgtNuggetCount = 2;
		} else if (string.Compare(strMapSize, "Large", true) == 0) {
			tgtNuggetCount = 4;
		}

		for (int count = 0; count < tgtNuggetCount; count++) {
			// init nugget
			Nugget randomNugget = new Nugget(m_NextNuggetIndex);
			// An invalid nugget leaves the counter unchanged, so the next iteration tries the same
			// number again, and fewer than the target count may be placed.
			if (randomNugget.IsValid()) {
				// Set min and max distance
				randomNugget.SetMinDistance(0);
				// Limits the search distance to between 0 and half the map's X size in meters,
				// starting from the center location used below.
				randomNugget.SetMaxDistance(RandomMap.XFractionToMeters(0.5f));

				// Add to class
				randomNugget.AddToClass(cNugget);

				// Add Constraints
				randomNugget.AddConstraint(cAvoidPlayer);
				randomNugget.AddConstraint(cAvoidAll);
				randomNugget.AddConstraint(cAvoidNugget);
				randomNugget.AddConstraint( cAvoidQuest );
				randomNugget.AddConstraint( cAvoidCliff );
		
				// Place nugget at location .5, .5 (should be center)
				randomNugget.PlaceAtLoc(0, .5f, .5f, 1);
		
				// Increment nugget counter
				m_NextNuggetIndex++;
			}
		}
	}

	/// <summary>
	/// Same sizing and counts as the other core overload, but the caller's constraint list replaces
	/// the fixed avoid-all, quest and cliff rules. The list must not be null, since foreach over
	/// null throws.
	/// </summary>
	void Core_GenerateNuggets( // required
					string strMapSize,
					// required. Player class
					Class cPlayer,
					// required.  must be defined
					List<Constraint> cConstraints,
					// required
					bool bIsPvP,
					bool bAway
	)
	{
		if (bIsPvP) {
			// PvP games don't get nuggets...yet!
			return;
		}
		Class cNugget = new Class("nugget");

		float nuggetAvoidPlayerRadius = 60;

		if (bAway) {
			nuggetAvoidPlayerRadius = 180;

			if ( string.Compare(strMapSize, "Small", true) == 0 ) {
				nuggetAvoidPlayerRadius = 120;
			}
		}

		// Constraints
		Constraint cAvoidPlayer = new ClassDistanceConstraint("avoidPlayer"
																	, cPlayer		     // Player Class
																	, nuggetAvoidPlayerRadius      // Avoid Distance
																	);

		Constraint cAvoidNugget = new ClassDistanceConstraint("avoidNugget"
																	, cNugget       // Nugget Class
																	, 30.0f          // Avoid Distance
																	);

		int tgtNuggetCount = 3;
		if (string.Compare(strMapSize, "Small", true) == 0) {
			tgtNuggetCount = 2;
		} else if (string.Compare(strMapSize, "Large", true) == 0) {
			tgtNuggetCount = 4;
		}

		for (int count = 0; count < tgtNuggetCount; count++) {
			// init nugget
			Nugget randomNugget = new Nugget(m_NextNuggetIndex);
			if (randomNugget.IsValid()) {
				// Set min and max distance
				randomNugget.SetMinDistance(0);
				randomNugget.SetMaxDistance(RandomMap.XFractionToMeters(0.5f));

				// Add to class
				randomNugget.AddToClass(cNugget);

				// Add Constraints
				randomNugget.AddConstraint(cAvoidPlayer);
				randomNugget.AddConstraint(cAvoidNugget);
				foreach (Constraint one in cConstraints) {
					randomNugget.AddConstraint(one);
				}

				// Place nugget at location .5, .5 (should be center)
				randomNugget.PlaceAtLoc(0, .5f, .5f, 1);

				// Increment nugget counter
				m_NextNuggetIndex++;
			}
		}
	}

	/// <summary>
	/// Scatters nuggets with the normal 60 avoid-player radius.
	/// </summary>
	public void GenerateNuggets(
			// required    //
			string strMapSize,
			// required // Player class
			Class cPlayer,
			// required //.  must be defined
			Class cQuest,
			// required //.  must be defined
			Class cCliff,
			// required //
			bool bIsPvP
	)
	{
		Core_GenerateNuggets(strMapSize, cPlayer, cQuest, cCliff, bIsPvP, false);
	}

	/// <summary>
	/// Normal-radius scatter using caller-supplied constraints.
	/// </summary>
	public void GenerateNuggets(
			// required    //
			string strMapSize,
			// required // Player class
			Class cPlayer,
			// required //.  must be defined
			List<Constraint> cConstraints,
			// required //
			bool bIsPvP
	)
	{
		Core_GenerateNuggets(strMapSize, cPlayer, cConstraints, bIsPvP, false);
	}

	/// <summary>
	/// Scatters with the enlarged avoid-player radius: 180, or 120 on small maps.
	/// </summary>
	public void GenerateNuggetsAwayFromPlayer(
			// required    //
			string strMapSize,
			// required // Player class
			Class cPlayer,
			// required //.  must be defined
			Class cQuest,
			// required //.  must be defined
			Class cCliff,
			// required //
			bool bIsPvP
	)
	{
		Core_GenerateNuggets(strMapSize, cPlayer, cQuest, cCliff, bIsPvP, true);
	}

	/// <summary>
	/// A min and max distance of 0 pins the nugget to the exact fraction location given. A null
	/// class is allowed, and an invalid number is logged without using up the counter.
	/// </summary>
	public void GenerateNuggetAtLoc(Class cNugget, float locX, float locZ)
	{
		Nugget nugget = new Nugget(m_NextNuggetIndex);
		if (!nugget.IsValid()) 
		{
			RandomMap.Info("nuggetUtils: GenerateNuggetAtLoc: Could not place the invalid nugget" + m_NextNuggetIndex);
			return;
		}
		
		nugget.SetMinDistance(0);
		nugget.SetMaxDistance(0);
		if( cNugget != null ) { nugget.AddToClass(cNugget); }
		
		nugget.PlaceAtLoc(0, locX, locZ, 1);

		m_NextNuggetIndex++;
	}

	bool areNuggetsLegendary = false;
	
	/// <summary>
	/// The flag makes the unit stat changes apply only once, however many legendary nuggets are
	/// placed.
	/// </summary>
	public void makeNuggetsLegendary() {
		if(!areNuggetsLegendary) {
			UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_RaiderChief", 1200f, 0f);
			UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_RaiderChief", 2.0f, 1.0f, 1.0f, 1.0f);//this means doubling
			
			areNuggetsLegendary = true;
		}
	}
	
	/// <summary>
	/// Upgrades nugget units once, builds an area under the given constraints, then places optional
	/// defenders and the nugget at the area's location. It returns true only when the nugget itself
	/// is placed. Every return path advances the counter, so a failed attempt still uses up its
	/// number.
	/// </summary>
	public bool placeLegendaryNugget(List<Constraint> nuggetConstraints, 
		Class nuggetClass, 
		float xFrac, 
		float zFrac, 
		float minNuggetAreaSize, 
		float maxNuggetAreaSize, 
		int nuggetDefenderID,
		string nuggetDefenseGrouping,
		bool excludeDefenseGrouping) {

		makeNuggetsLegendary();

		// init nugget
		Nugget nugget1 = new Nugget(m_NextNuggetIndex);
		if (!nugget1.IsValid()) 
		{
			RandomMap.Info("nuggetUtils: placeLegendaryNugget: Nugget" + m_NextNuggetIndex + " was invalid and could not be placed!");
			m_NextNuggetIndex++;
			return false;
		}
		
		// set up area to place nugget
		Area nuggetArea = new Area("NuggetArea" + m_NextNuggetIndex);
		
		// An x or z of -1 leaves the location unset, so the area's constraints alone decide where
		// it goes.
		if (xFrac != -1 && zFrac != -1) {
			nuggetArea.SetLocation(xFrac, zFrac);
		}
		
		nuggetArea.SetSize(minNuggetAreaSize ,maxNuggetAreaSize );
		nuggetArea.SetCoherence(1.0f);
		
		if(nuggetConstraints != null) {
      		for(int i = 0; i < nuggetConstraints.Count; i++) {
				nuggetArea.AddConstraint(nuggetConstraints[i]);
			}
		}
		
		if (!nuggetArea.Build()) 
		{
			RandomMap.Info("nuggetUtils: placeLegendaryNugget: Failed to place the nugget Area for nugget" + m_NextNuggetIndex + "!"); 
			m_NextNuggetIndex++;
			return false;
		}
		
		float x = 0.0f;
		float z = 0.0f;
		// The built area's location is read back so defenders and nugget share one point.
		nuggetArea.GetLocation(ref x, ref z);
		
		// Place nugget defenders
		if(!excludeDefenseGrouping) {
			Grouping extraNuggetDefenders;
			// An empty grouping name falls back to the default legendary defense grouping.
			if(nuggetDefenseGrouping == "") {
				extraNuggetDefenders = new Grouping("extraNuggetDefense" + m_NextNuggetIndex, "Nuggets\\legendaryNuggetDefense");	
			} else {
				extraNuggetDefenders = new Grouping("extraNuggetDefense" + m_NextNuggetIndex, nuggetDefenseGrouping);	
			}
			if( nuggetClass != null ) 
			{
				extraNuggetDefenders.AddToClass(nuggetClass);
			}
				
			// A defender placement failure is only logged; the nugget is still placed.
			if( extraNuggetDefenders.PlaceAtLoc( nuggetDefenderID, x, z, 1) == 0) 
			{	// ignoring it and continuing because not essential to the nugget
				RandomMap.Info("nuggetUtils: placeLegendaryNugget: Failed to place nugget " + m_NextNuggetIndex + " defenders!"); 
			}
		}
		if( nugget1.PlaceAtLoc(0, x, z, 1) == 1) 
		{
			// The class is added only after a successful placement.
			if( nuggetClass != null ) 
			{
				nugget1.AddToClass(nuggetClass);
			} 
			m_NextNuggetIndex++;
			return true;
		}
		m_NextNuggetIndex++;
		return false;
	}
	
	//Oasis
	
	int _mainPlayerId = 1;
	/// <summary>
	/// Player ids for the main and co-op slots, with _isMapCoop marking co-op maps.
	/// </summary>
	int _coopPlayerId = 2;
	
	bool _isMapCoop = false;
	
	bool m_MaxTroopCountSet = false;
	bool m_AttackManagementSet = false;
	
	//dTechList
	static Dictionary<string, int> dTechList;

	/// <summary>
	/// Zero is the value used for an inactive tech status.
	/// </summary>
	public int m_TechStatusInactive = 0;
	
	// Civ Name Arrays
	static string[]		m_CivPrefixArray = new string[6];
	static string[]		m_CivNameArray = new string[6];
	
	bool m_TODStarted = false;

	bool _bIsElite = false;
	bool _bIsLegendary = false;
	bool _bIsRepeat = false;

	// Custom Unit Arrays
	static Dictionary<string, int> m_COMMON_UNITS = new Dictionary<string, int>();
	/// <summary>
	/// Per-civ arrays of six slots; the list and dictionary elements stay null until something
	/// assigns them.
	/// </summary>
	static Dictionary<string, int>[] m_CUSTOM_UNITS = new Dictionary<string, int>[6];
	static List<FactoryTechInfo>[] m_MILITARY_FACTORIES = new List<FactoryTechInfo>[6];
	static List<UnitTechInfo>[] m_MILITARY_UNITS = new List<UnitTechInfo>[6];
	
	// Skirmish Unit Arrays
	static string[,] m_SKIRMISH_GUARD_UNITS = new string[4,6];
	/// <summary>
	/// One string per civ, null until set.
	/// </summary>
	static string[] m_SKIRMISH_HIGH_RESOURCES_UNIT = new string[6];
	
	// Converting Priest Units
	static string[] m_CONVERTING_PRIEST_UNITS = new string[6];
	
	// Client Kill Stuff
	static string[] m_CUSTOM_SURVIVAL_UNIT = new string[6];
	/// <summary>
	/// Per-civ siege building and unit names, null until assigned.
	/// </summary>
	static string[] m_CUSTOM_SIEGE_BUILDING = new string[6];
	static string[] m_CUSTOM_SIEGE_UNIT = new string[6];
	
	// Client Nodes
	static List<Dictionary<string , int>> m_NODE_CAPTURE_UNITS = new List<Dictionary<string , int>>();
	
	// Client Walls
	static string[] m_WALL_UNITS = new string[6] { "CellTower",										// 1 Greek
                                                   "CellTower",										// 2 Egyptian
												   "CellTower",										// 3 Norse
												   "CellTower",										// 4 Atlantean
												   "CellTower",										// 5 Chinese
												   "CellTower",										// 6 Japanese
												 };

	// Custom Misc Tech Arrays
	static List<MiscTechInfo>[] m_MISC_TECH = new List<MiscTechInfo>[6];
	
	// Adviser List
	static Dictionary<string, List<int> > dAdvisorList = new Dictionary<string, List<int> >();
	
	// Unit Upgrade Milestone Arrays
	static List<MilestoneTechInfo>[]	m_MILESTONE_TECH = new List<MilestoneTechInfo>[6];

}
