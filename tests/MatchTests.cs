using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class MatchTests {

	ITestOutputHelper output;
	public MatchTests(ITestOutputHelper output_) { output = output_; }

	static Game Open() {
		Game game = StartTests.Start();
		foreach (string line in File.ReadAllLines("/tmp/m9_create.txt")) {
			Program.Do(line);
		}
		return game;
	}

	string Active() {
		return string.Join(" | ", Program.Find<Button>().Where(b => b.interactable && b.GetComponentInChildren<Text>() != null).Select(b => b.GetComponentInChildren<Text>().text.Replace("\n", " ")));
	}

	[Fact]
	public void Scratch() {
		Game game = Open();
		output.WriteLine("queue " + game.ww2t.scenario.GetEventQueue().Count + " blocking " + game.ww2t.scenarioPlayer.GetBlockingEvent());
		output.WriteLine(Active());
		WW2TEvent ev = game.ww2t.scenario.GetEventQueue()[0];
		output.WriteLine(ev + " " + ev.isBlocking + " " + ev.hasBeenDisplayed);
		Phase p = game.ww2t.scenarioPlayer.GetCurrentPhase();
		output.WriteLine(p.GetType().GetMethod("Refresh").DeclaringType + " " + typeof(AbstractPhase).Assembly.Location);
		((AbstractPhase)p).Refresh();
		output.WriteLine("queue " + game.ww2t.scenario.GetEventQueue().Count + " blocking " + game.ww2t.scenarioPlayer.GetBlockingEvent() + " phase " + game.ww2t.scenarioPlayer.GetCurrentPhase());
		output.WriteLine(Active());
	}
}
