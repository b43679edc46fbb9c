/*
 * Runs an online match between this process as host and a second program instance as guest, with
 * both connecting through a PhotonRelay. The host registers both accounts, creates a match,
 * accepts the guest's application and hosts it. The Guest class starts the program with dotnet and
 * feeds it the guest's console lines on standard input. Shows waits for a text in a log while
 * running engine frames, so the host keeps networking during the wait. Killing the guest must make
 * the host log a lost connection, and stopping the relay must then turn that into a failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class PhotonTests {

	class Guest : IDisposable {
		Process process;
		StringBuilder output = new StringBuilder();

		public Guest(params string[] lines) {
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
			// Each guest gets its own data directory, made unique with a new GUID.
			info.ArgumentList.Add(Path.Combine(Path.GetTempPath(), "ww2t-photon-" + Guid.NewGuid().ToString("N")));
			process = Process.Start(info);
			// Output arrives on another thread, so appends and the Output getter share a lock.
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			// All lines are written at once after reading starts, and the guest works through them
			// in order without the test waiting between them.
			foreach (string line in lines) {
				process.StandardInput.WriteLine(line);
			}
		}

		public string Output { get { lock (output) return output.ToString(); } }

		public void Dispose() {
			process.Kill();
			process.WaitForExit();
		}
	}

	static void Shows(Func<string> log, string text) {
		// There are at most 300 polls 50 ms apart, about 15 seconds, and each poll first runs one
		// Engine.Frame.
		for (int i = 0; i < 300 && !log().Contains(text); i++) {
			Engine.Frame();
			Thread.Sleep(50);
		}
		Assert.True(log().Contains(text), "No \"" + text + "\" in:\n" + log());
	}

	[Fact]
	public void HostAndGuestOfAMatchPlayItOverTheRelayTillOneLeaves() {
		WebService webService = StartTests.Start().ww2t.webService;
		PhotonRelay relay = new PhotonRelay(PhotonNetwork.PhotonServerSettings.ServerAddress, PhotonNetwork.PhotonServerSettings.ServerPort);
		try {
			Program.Do("click Play Match");
			Program.Do("click Online");
			Program.Do("WSRegister False False True hil pw hil@example.org");
			Program.Do("WSRegister False False True gil pw gil@example.org");
			Program.Do("WSLogin False False True hil pw");
			Program.Do("WSCreateMatch False False True demo_scenario 1 " + Scenario.SCENARIO_ATTACKER);
			string id = webService.matchLoaded.id.ToString();
			Program.Do("WSLogin False False True gil pw");
			Program.Do("WSApplyMatch False False True " + id);
			Program.Do("WSLogin False False True hil pw");
			Program.Do("WSAcceptApplication False False True " + webService.applicationLoaded.id);
			Program.Do("click Show Match");
			Program.Do("click Host Match\\n(last Save)");
			Shows(Program.Log, "Joined room, waiting for other player to connect ...");
			Assert.True(PhotonNetwork.isMasterClient);
			using (Guest guest = new Guest("click Play Match", "click Online", "WSLogin False False True gil pw", "click " + id, "click Join Match\\n(Sync from Host)")) {
				Shows(() => guest.Output, "Syncing Scenario from other player ...");
				Shows(() => guest.Output, "Both players ready to play");
				Shows(Program.Log, "Both players ready to play");
				Assert.Equal(2, PhotonNetwork.room.playerCount);
				Assert.NotNull(GameObject.Find("/PhotonNetSync(Clone)"));
				Program.Do("SendMessage hello guest");
				Shows(() => guest.Output, "Other Player said: hello guest");
			}
			// The guest was killed on leaving the using block, so the host now waits for it to
			// reconnect.
			Shows(Program.Log, "Lost connection to other player, please wait for other player to reconnect");
			relay.Stop();
			Shows(Program.Log, "Connection failed (1), please try to connect anew");
		} finally {
			relay.Stop();
		}
	}

	[Fact]
	public void WithTheRelayDownTheProgramLogsTheServiceIsNotReachableAndGoesOn() {
		Game game = StartTests.Start();
		Program.Do("click Play Match");
		game.net.ConnectToPhoton("room", true);
		Assert.Contains("Service not reacheable (1)... please try again later", Program.Log());
		Assert.False(PhotonNetwork.connected);
	}
}
