using Xunit;
public class LanDebugTmp {
	[Fact]
	public void Dbg() {
		Game g = StartTests.Start();
		Program.Do("click Play Match");
		Program.Do("CreateMatch False False True m1 demo_scenario scenarioAttacker");
		System.Console.Error.WriteLine("MODE " + g.ww2t.ww2tmode + " " + g.ww2t.scenarioPlayer.multiPlayerChoice);
		Program.Do("click LAN (Host)");
		System.Console.Error.WriteLine("MODE " + g.ww2t.ww2tmode + " " + g.ww2t.scenarioPlayer.multiPlayerChoice + " " + g.ww2t.scenarioPlayer.masterOrClientChoice);
		Program.Do("click m1");
		System.Console.Error.WriteLine("MODE " + g.ww2t.ww2tmode + " " + g.ww2t.scenarioPlayer.multiPlayerChoice + " " + g.ww2t.scenarioPlayer.masterOrClientChoice);
	}
}
