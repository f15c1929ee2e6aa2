// The host's part: loads the map variables (name=value) and the players (civ:team:kind) into the
// engine stand-in, runs the mission and prints what it asked of the engine.
RandomMap.Load(args);
new RMScript().Main();
System.Console.WriteLine(RandomMap.RecordText());
