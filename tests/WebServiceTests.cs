/*
 * Exercises the online match service through the UI and through WS console commands: accounts,
 * sessions, matches, applications and joining. Online restarts the program, optionally deleting
 * the stored session id first, opens the online screen and returns the new WebService; when passed
 * false, a saved session logs back in by itself. Register and Login fill dialogs by field name,
 * and Login always clicks Logout first. Shown reads the confirmation text, LastLog reads the last
 * non-empty log line, and Lines flattens each listed row into its texts joined by "|", so rows
 * compare as strings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WebServiceTests {

	static WebService Online(bool newSession) {
		if (newSession) {
			PlayerPrefs.DeleteKey(Game.PLAYER_PREF_SESSION_ID);
		}
		WebService webService = StartTests.Start().ww2t.webService;
		Program.Do("click Play Match");
		Program.Do("click Online");
		return webService;
	}

	static void Register(string name) {
		Program.Do("click Register\\nNew User");
		Program.Do("type Registration_Input_User_Name " + name);
		Program.Do("type Registration_Input_Password pw");
		Program.Do("type Registration_Input_Email " + name + "@example.org");
		Program.Do("click Register");
	}

	static void Login(string name, string password) {
		Program.Do("click Logout");
		Program.Do("type Login_Input_User_Name " + name);
		Program.Do("type Login_Input_Password " + password);
		Program.Do("click Login");
	}

	static string Shown() {
		return GameObject.Find("WS Confirmation(Clone)").GetComponent<Text>().text;
	}

	static string LastLog() {
		return Program.Log().Split('\n').Last(l => l.Length > 0);
	}

	static string[] Lines() {
		// Rows are matched by the name of their Image clone, with each row's texts in hierarchy
		// order.
		return Program.Find<Image>().Where(i => i.name == "WS Line(Clone)").Select(i => string.Join("|", i.gameObject.GetComponentsInChildren<Text>().Select(t => t.text))).ToArray();
	}

	[Fact]
	public void AccountsRegisterLogInChangePasswordAndKeepTheirSession() {
		WebService webService = Online(true);
		// A new session starts unauthenticated.
		Assert.Equal("User not authenticated, must login first", LastLog());
		Register("ann");
		// Registering the same name twice is refused, with a message in the confirmation.
		Register("ann");
		Assert.Equal("Could not register new user: User name ann is taken already. Please try again.", Shown());
		// The label ends in two spaces, which must be matched exactly.
		Program.Do("click Cancel  ");
		Login("ann", "wrong");
		Assert.StartsWith("Authentication failed", LastLog());
		Login("ann", "pw");
		Assert.Equal("ann", webService.userLoggedIn.name);
		Program.Do("WSChangePassword False False True wrong pw2");
		Assert.StartsWith("Could not change password", Shown());
		Program.Do("WSChangePassword False False True pw pw2");
		// After the change, the old password no longer authenticates.
		Login("ann", "pw");
		Assert.False(webService.isAuthenticated);
		Login("ann", "pw2");
		// Restarting without deleting the session id restores the login, and the greeting shows a
		// new account at Elo 1000.
		webService = Online(false);
		Assert.True(webService.isAuthenticated);
		Assert.Equal("Welcome back, ann [Elo 1000]", GameObject.Find("WS Logged In(Clone)").GetComponent<Text>().text);
		Program.Do("click Logout");
		Program.Do("click Send me\\nnew password");
		Program.Do("type Registration_Input_User_Name ann");
		Program.Do("type Registration_Input_Email ann@example.org");
		Program.Do("click Send new password");
		Assert.StartsWith("An email with a new password has been sent", Shown());
		// Resending verification with an email that does not match the account fails.
		Program.Do("click Resend\\nverification link");
		Program.Do("type Registration_Input_User_Name ann");
		Program.Do("type Registration_Input_Email other@example.org");
		Program.Do("click Send\\nverification link");
		Assert.StartsWith("Could not send verification email", Shown());
	}

	[Fact]
	public void HostAcceptsOneApplicationDeniesAnotherAndBothPlayTheMatch() {
		WebService webService = Online(true);
		Register("hal");
		Register("gus");
		Register("ida");
		Login("hal", "pw");
		Program.Do("click Create new Match");
		Program.Do("type Create_Match_Input_Scenario small_scenario");
		Program.Do("click Create Match");
		string id = webService.matchLoaded.id.ToString();
		Program.Do("click Show\\nmy Matches");
		// A new match row holds its id, its scenario, the host with Elo, and zero applications.
		Assert.Contains(id + "|small_scenario|hal [Elo 1000]|Open (0 applications)|Yes|Created", Lines());
		// The first applicant is the one loaded and denied below; the second is accepted and
		// becomes Guest.
		foreach (string guest in new[] { "ida", "gus" }) {
			Login(guest, "pw");
			Program.Do("click Show\\nall Matches");
			Program.Do("click " + id);
			Program.Do("click Apply to Match");
			Assert.Equal("Successfully applied to match", Shown());
		}
		Login("hal", "pw");
		Program.Do("click " + id);
		Program.Do("click List Applications");
		Program.Do("click " + id);
		Assert.Equal("ida", webService.applicationLoaded.applicationUserName);
		Program.Do("click Deny Application");
		// The second column of the last row is the application's state.
		Assert.Equal("Denied", Lines().Last().Split('|')[1]);
		Program.Do("click Show Match");
		Program.Do("click List Applications");
		Program.Do("click " + id);
		Program.Do("click Accept Application");
		Assert.Equal("Accepted", Lines().Last().Split('|')[1]);
		Program.Do("click Show Match");
		Assert.Contains("Guest|gus [Elo 1000]", Lines());
		// Hosting with sync from the guest makes this side master and attacker.
		Program.Do("click Host Match\\n(Sync from Guest)");
		Assert.Equal(ScenarioPlayer.MULTIPLAYER_ROLE_MASTER, webService.ww2t.scenarioPlayer.masterOrClientChoice);
		Assert.Equal(Scenario.SCENARIO_ATTACKER, webService.ww2t.scenarioPlayer.attackerOrDefenderChoice);
		// A fresh session plays the applicant who was accepted.
		webService = Online(true);
		Login("gus", "pw");
		Program.Do("WSQueryHost False False True " + id);
		// The host address is reported as 127.0.0.1.
		Assert.Equal("Host IP is 127.0.0.1", LastLog());
		Program.Do("click " + id);
		// Joining gives the client and defender roles, with the match's scenario as the file name.
		Program.Do("click Join Match\\n(Sync from Host)");
		Assert.Equal(ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT, webService.ww2t.scenarioPlayer.masterOrClientChoice);
		Assert.Equal(Scenario.SCENARIO_DEFENDER, webService.ww2t.scenarioPlayer.attackerOrDefenderChoice);
		Assert.Equal("small_scenario", webService.ww2t.scenarioPlayer.matchFileNameChoice);
	}

	[Fact]
	public void ApplicantRevokesForGoodAndHostDeletesTheMatch() {
		WebService webService = Online(true);
		Register("kim");
		Register("lou");
		Login("kim", "pw");
		Program.Do("click Create new Match");
		Program.Do("type Create_Match_Input_Scenario small_scenario");
		Program.Do("click Create Match");
		string id = webService.matchLoaded.id.ToString();
		Login("lou", "pw");
		Program.Do("click Show\\nall Matches");
		Program.Do("click " + id);
		Program.Do("click Apply to Match");
		Program.Do("click Revoke Application");
		Assert.Equal("Revoked", Lines().Last().Split('|')[1]);
		// A revoked application cannot be made again.
		Program.Do("WSApplyMatch False False True " + id);
		Assert.Contains("Could not apply to match: You have applied to match " + id + " already", Program.Log());
		Login("kim", "pw");
		Program.Do("click " + id);
		Program.Do("click Delete Match");
		Program.Do("click Delete");
		// A deleted match stays listed with the state Deleted.
		Assert.Contains(id + "|small_scenario|kim [Elo 1000]|Open (0 applications)|Yes|Deleted", Lines());
		// Deleting again is refused, and no match has id 0.
		Program.Do("WSDeleteMatch False False True " + id);
		Assert.Contains("Match could not be deleted: Match " + id + " cannot be deleted by you", Program.Log());
		Program.Do("WSShowMatch False False True 0");
		Assert.Contains("Could not fetch a match with given ID: No match 0", Program.Log());
	}
}
