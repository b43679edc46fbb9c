/*
 * Tests LAN play by running separate game processes and checking what they print. Each Side starts
 * one process, sends it command lines through standard input and collects its standard output.
 * Shows waits until a text has appeared often enough, or fails the test. The host is always
 * started before its client, and using blocks kill each process at the end of the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

public class LanTests {

	/// <summary>
	/// Owns one child process. Dispose kills it, so each Side is wrapped in a using block.
	/// </summary>
	class Side : IDisposable {
		Process process;
		/// <summary>
		/// Appended by the asynchronous reader and read by the test thread, so every access goes
		/// through lock(output).
		/// </summary>
		StringBuilder output = new StringBuilder();

		public Side(params string[] lines) {
			// Standard input and output are redirected so the test can type commands and read the
			// replies; standard error is not captured.
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
			// The second argument is a new path under the temp directory, built from a GUID in "N"
			// form, so no two Sides are given the same path.
			info.ArgumentList.Add(Path.Combine(Path.GetTempPath(), "ww2t-lan-" + Guid.NewGuid().ToString("N")));
			process = Process.Start(info);
			// The handler is attached before BeginOutputReadLine so that no line is missed. A null
			// e.Data at the end of the stream becomes an empty line.
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			// Startup lines are written at once, without waiting for any output; the process reads
			// them from standard input in order.
			foreach (string line in lines) {
				Do(line);
			}
		}

		public string Output { get { lock (output) return output.ToString(); } }

		public void Do(string line) {
			process.StandardInput.WriteLine(line);
		}

		/// <summary>
		/// Polls up to 300 times at 100 ms, about 30 seconds, and returns as soon as the count
		/// reaches times. On failure the message includes the whole output.
		/// </summary>
		public void Shows(string text, int times = 1) {
			for (int i = 0; i < 300 && Count(text) < times; i++) {
				Thread.Sleep(100);
			}
			Assert.True(Count(text) >= times, "No \"" + text + "\" in:\n" + Output);
		}

		public int Count(string text) {
			// Counts occurrences by splitting: "a b a" split on "a" gives 3 pieces, so the count
			// is 2. Overlapping matches are not counted twice.
			return Output.Split(text).Length - 1;
		}

		public void Dispose() {
			process.Kill();
			process.WaitForExit();
		}
	}

	[Fact]
	public void HostAndClientsPlayOneMatchAndEachWaitsAgainWhenTheOtherStops() {
		using (Side host = new Side("click Play Match", "CreateMatch False False True m1 demo_scenario scenarioAttacker", "click Cancel Load Match", "click LAN (Host)", "click m1", "click Load")) {
			using (Side client = new Side("click Play Match", "click LAN (Client)")) {
				host.Shows("Both players ready to play");
				client.Shows("Both players ready to play");
				client.Do("SelectCounter True True True 2");
				client.Do("SelectLocation True True True 30");
				client.Do("SetupUnit True True True");
				host.Shows("scenarioDefender SetupUnit True False True");
				host.Do("SendMessage hello client");
				client.Shows("Other Player said: hello client");
			}
			// The count taken before the disconnect makes the next wait need one new message, not
			// one that was already printed at startup.
			int waiting = host.Count("Waiting for other player to join");
			host.Shows("Client with IP 127.0.0.1 disconnected");
			host.Shows("Waiting for other player to join", waiting + 1);
			// The second client uses the sync variant. The host's output still holds the first
			// match's "Both players ready to play", so the host waits for two of them.
			using (Side client = new Side("click Play Match", "click LAN (Client sync w/Master)")) {
				client.Shows("Syncing Scenario from other player");
				client.Shows("Both players ready to play");
				host.Shows("Both players ready to play", 2);
				// The host is killed inside the client's block. The client must then report the
				// disconnect and a second "Waiting for master to start game".
				host.Dispose();
				client.Shows("Client with IP 127.0.0.1 disconnected");
				client.Shows("Waiting for master to start game", 2);
			}
		}
	}

	[Fact]
	public void AClientWithTheWrongPasswordIsRefused() {
		// The host starts as master with an argument list that includes secret. The client passes
		// no such argument and must fail to connect, and the host must never report a connection.
		using (Side host = new Side("click Play Match", "click LAN (Host)", "PlayLANClientOrMaster False False True secret master m1 false false"))
		using (Side client = new Side("click Play Match", "click LAN (Client)")) {
			host.Shows("Master started");
			client.Shows("Failed to connect to Master");
			Assert.DoesNotContain("Other player connected", host.Output);
		}
	}
}
