using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MovementFireTests {

	[Fact]
	public void Scratch() {
		Game game = StartTests.Start();
		foreach (string l in System.IO.File.ReadAllLines("/tmp/scratch/in.txt")) {
			if (l == "?") {
				Console.Error.WriteLine("BUTTONS: " + string.Join(" | ", Program.Find<Button>().Where(b => b.interactable && b.GetComponentInChildren<Text>() != null).Select(b => b.GetComponentInChildren<Text>().text.Replace("\n", "\\n"))));
				Console.Error.WriteLine("PHASE " + game.ww2t.scenario.phaseName + " actor " + game.ww2t.scenario.actor + " gui " + game.ww2t.guiActor + " blocking " + game.ww2t.scenarioPlayer.GetBlockingEvent());
			} else {
				Program.Do(l);
			}
		}
		System.IO.File.WriteAllText("/tmp/scratch/log.txt", Program.Log());
	}
}
