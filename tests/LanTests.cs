using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

public class LanTests {

	class Side : IDisposable {
		Process process;
		StringBuilder output = new StringBuilder();

		public Side(params string[] lines) {
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
			info.ArgumentList.Add(Path.Combine(Path.GetTempPath(), "ww2t-lan-" + Guid.NewGuid().ToString("N")));
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			foreach (string line in lines) {
				Do(line);
			}
		}

		public string Output { get { lock (output) return output.ToString(); } }

		public void Do(string line) {
			process.StandardInput.WriteLine(line);
		}

		public void Shows(string text, int times = 1) {
			for (int i = 0; i < 300 && Count(text) < times; i++) {
				Thread.Sleep(100);
			}
			Assert.True(Count(text) >= times, "No \"" + text + "\" in:\n" + Output);
		}

		int Count(string text) {
			return Output.Split(text).Length - 1;
		}

		public void Dispose() {
			process.Kill();
			process.WaitForExit();
		}
	}

	[Fact]
	public void AClientWithTheWrongPasswordIsRefused() {
		using (Side host = new Side("click Play Match", "click LAN (Host)", "PlayLANClientOrMaster False False True secret master m1 false false"))
		using (Side client = new Side("click Play Match", "click LAN (Client)")) {
			host.Shows("Master started");
			client.Shows("Failed to connect to Master");
			Assert.DoesNotContain("Other player connected", host.Output);
		}
	}
}
