/*
 * Binds the web-service menu's input fields and buttons, found by hierarchy path under each
 * section Transform. It turns the button labels passed to Clicked into engine actions run through
 * ww2t.Do on ACTOR_ENGINE with Net.DONT_SEND_OVER_NETWORK. SetInputManager and SetWebServiceView
 * must run before any handler, and a section's SetInputFields method must run before that
 * section's handler reads its fields. The match, application, list type, page and search terms an
 * action uses come from the shared webService object. Handlers that take typed input check it
 * first; on failure they log an error and re-display their menu with a message.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class WebServiceInput : MonoBehaviour, InputInterface {
	
	/// <summary>
	/// Set only by SetWebServiceView. It supplies the loaded match and application, the logged-in
	/// user, the list mode, type and page, and the stored search terms.
	/// </summary>
	private WebService webService;
	
	/// <summary>
	/// Set by SetInputManager; it is the route to ww2t.Do and to the view manager.
	/// </summary>
	private InputManager iM;
	
	/// <summary>
	/// Each InputField and Button below stays null until the SetInputFields method for its section
	/// has run.
	/// </summary>
	private InputField inputFieldLoginUserName;
	private InputField inputFieldLoginPassword;
	
	/// <summary>
	/// These registration user-name and email fields are also bound by
	/// SetInputFieldsRemindPassword, and RemindPassword and ResendVerification read them too.
	/// Whichever of those setters ran last decides which section's fields are read.
	/// </summary>
	private InputField inputFieldRegistrationUserName;
	private InputField inputFieldRegistrationPassword;
	private InputField inputFieldRegistrationEmail;
	
	private InputField inputFieldChangePasswordOld;
	private InputField inputFieldChangePasswordNew;
	
	private InputField inputFieldSearchMatchID;
	private InputField inputFieldSearchHostName;
	private InputField inputFieldSearchScenarioName;
	
	/// <summary>
	/// Public, unlike the other fields, so code outside this class can read or replace it.
	/// </summary>
	public InputField inputFieldCreateMatchScenario;
	
	private Button buttonCreateMatchRatedYes;
	private Button buttonCreateMatchRatedNo;
	private Button buttonCreateMatchRoleAttacker;
	private Button buttonCreateMatchRoleDefender;

	/// <summary>
	/// Holds WebService.MATCH_RATED or MATCH_NOT_RATED, and createMatchRole holds a Scenario role
	/// constant. Only the CreateMatchSelect methods set them, and CreateMatch sends them.
	/// </summary>
	private int createMatchRated;
	private string createMatchRole;
	
	public WebServiceInput() {
		
	}

	public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}
	
	/// <summary>
	/// Paths are relative to section and must match the hierarchy names exactly, spaces included.
	/// </summary>
	public void SetInputFieldsLogin(Transform section) {
		inputFieldLoginUserName = section.FindChild("Login Section User Name/Login Input User Name").GetComponent<InputField>();
		inputFieldLoginPassword = section.FindChild("Login Section Password/Login Input Password").GetComponent<InputField>();
	}

	/// <summary>
	/// Binds nothing; no fields are looked up for this section.
	/// </summary>
	public void SetInputFieldsMyMatchesList() {
	}

	/// <summary>
	/// Reads webService, so SetWebServiceView must already have run. It pre-fills the host and
	/// scenario fields with the last stored search terms so a rebuilt search section shows the
	/// previous query. The match ID field is not pre-filled.
	/// </summary>
	public void SetInputFieldsSearch(Transform section) {
		inputFieldSearchMatchID = section.FindChild("Search Inputs Section Match ID/Match ID Input").GetComponent<InputField>();
		
		inputFieldSearchHostName = section.FindChild("Search Inputs Section Host Name/Host Name Input").GetComponent<InputField>();
		// Only a non-empty stored term overwrites the field; otherwise the field keeps whatever
		// text it already has.
		if(webService.searchTermHostName != string.Empty) {
			inputFieldSearchHostName.text = webService.searchTermHostName;
		}

		inputFieldSearchScenarioName = section.FindChild("Search Inputs Section Scenario Name/Scenario Name Input").GetComponent<InputField>();
		if(webService.searchTermScenarioName != string.Empty) {
			inputFieldSearchScenarioName.text = webService.searchTermScenarioName;
		}
	}
	
	public void SetInputFieldsRegister(Transform section) {
		inputFieldRegistrationUserName = section.FindChild("Register Section User Name/Registration Input User Name").GetComponent<InputField>();
		inputFieldRegistrationPassword = section.FindChild("Register Section Password/Registration Input Password").GetComponent<InputField>();
		inputFieldRegistrationEmail = section.FindChild("Register Section Email/Registration Input Email").GetComponent<InputField>();
	}
	
	/// <summary>
	/// Reuses the registration paths and fields but binds no password field, since password
	/// reminders need only user name and email.
	/// </summary>
	public void SetInputFieldsRemindPassword(Transform section) {
		inputFieldRegistrationUserName = section.FindChild("Register Section User Name/Registration Input User Name").GetComponent<InputField>();
		inputFieldRegistrationEmail = section.FindChild("Register Section Email/Registration Input Email").GetComponent<InputField>();
	}
	
	public void SetInputFieldsChangePassword(Transform section) {
		inputFieldChangePasswordOld = section.FindChild("Change Section Password Old/Change Input Password Old").GetComponent<InputField>();
		inputFieldChangePasswordNew = section.FindChild("Change Section Password New/Change Input Password New").GetComponent<InputField>();
	}
	
	/// <summary>
	/// Besides binding, this wires each button to its select method. AddListener appends, so
	/// another call for the same buttons adds a second listener per button. The select methods only
	/// assign state, so the assignment simply runs twice.
	/// </summary>
	public void SetInputFieldsCreateMatch(Transform section) {
		inputFieldCreateMatchScenario = section.FindChild("Scenario/Create Match Input Scenario").GetComponent<InputField>();
		
		buttonCreateMatchRatedYes = section.FindChild("Rated/Create Match Input Rated/Create Match Rated Yes").GetComponent<Button>();
		buttonCreateMatchRatedNo = section.FindChild("Rated/Create Match Input Rated/Create Match Rated No").GetComponent<Button>();
		buttonCreateMatchRoleAttacker = section.FindChild("Role/Create Match Input Role/Create Match Role Attacker").GetComponent<Button>();
		buttonCreateMatchRoleDefender = section.FindChild("Role/Create Match Input Role/Create Match Role Defender").GetComponent<Button>();
		
		buttonCreateMatchRatedYes.onClick.AddListener(() => CreateMatchSelectRatedYes());
		buttonCreateMatchRatedNo.onClick.AddListener(() => CreateMatchSelectRatedNo());
		buttonCreateMatchRoleAttacker.onClick.AddListener(() => CreateMatchSelectAttacker());
		buttonCreateMatchRoleDefender.onClick.AddListener(() => CreateMatchSelectDefender());
	}
	
	public void OnPointerEnter(string item) { 
	}
	
	public void OnPointerExit(string item) { 
	}
	
	/// <summary>
	/// Only the WebService is kept; the view argument is not stored.
	/// </summary>
	public void SetWebServiceView(WebServiceView webServiceView_, WebService webService_) {
		this.webService = webService_;
	}

	/// <summary>
	/// Same call shape as every engine action in this class: the ID goes as a string, and the
	/// action stays local rather than being sent over the network.
	/// </summary>
	public void SelectMatch(int matchID) {
		iM.ww2t.Do(
			WW2T.ACTOR_ENGINE,
			"WSShowMatch",
			new object[] { matchID.ToString() },
			false,
			Net.DONT_SEND_OVER_NETWORK,
			true
		);
	}

	public void SelectApplication(int applicationID) {
		iM.ww2t.Do(
			WW2T.ACTOR_ENGINE,
			"WSShowApplication",
			new object[] { applicationID.ToString() },
			false,
			Net.DONT_SEND_OVER_NETWORK,
			true
		);
	}
	
	/// <summary>
	/// Restores the defaults of attacker and rated. It touches the create-match buttons, so
	/// SetInputFieldsCreateMatch must have run first.
	/// </summary>
	public void ResetCreateMatchInput() {
		CreateMatchSelectAttacker();
		CreateMatchSelectRatedYes();
	}

	/// <summary>
	/// The chosen button is made non-interactable so it shows the current choice, and its partner
	/// is re-enabled. The other three select methods follow the same toggle pattern.
	/// </summary>
	public void CreateMatchSelectAttacker() {
		createMatchRole = Scenario.SCENARIO_ATTACKER;
		buttonCreateMatchRoleAttacker.interactable = false;
		buttonCreateMatchRoleDefender.interactable = true;
	}
	
	public void CreateMatchSelectDefender() {
		createMatchRole = Scenario.SCENARIO_DEFENDER;
		buttonCreateMatchRoleAttacker.interactable = true;
		buttonCreateMatchRoleDefender.interactable = false;
	}
	
	public void CreateMatchSelectRatedYes() {
		createMatchRated = WebService.MATCH_RATED;
		buttonCreateMatchRatedNo.interactable = true;
		buttonCreateMatchRatedYes.interactable = false;
	}
	
	public void CreateMatchSelectRatedNo() {
		createMatchRated = WebService.MATCH_NOT_RATED;
		buttonCreateMatchRatedNo.interactable = false;
		buttonCreateMatchRatedYes.interactable = true;
	}

	/// <summary>
	/// item is a button label and must match a case exactly, including trailing spaces and embedded
	/// newlines. The Cancel cases differ only in their number of trailing spaces, which tells apart
	/// the cancel buttons of different menus. An unmatched label does nothing.
	/// </summary>
	public void Clicked(string item) {
		
		Command c = null;
		
		switch (item){
		case "Cancel " :
			// Leaves the web-service panel entirely and returns to the scenario player menu.
			iM.ww2t.game.vM.Display("EnableScenarioPlayerMenu", null);
			iM.ww2t.game.vM.webService.SetActive(false);
			break;

		case "Cancel  " :
			// Returns to the login menu with an empty message line.
			iM.ww2t.game.vM.Display("EnableWebServiceLoginMenu", new object[] { string.Empty });
			break;

		case "Login" :
			Login();
			break;
			
		case "Show Match" :
			// Jumps from the loaded application to the match it belongs to, using the
			// application's matchID rather than its own id.
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSShowMatch",
				new object[] { webService.applicationLoaded.matchID.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Register" :
			Register();
			break;

		case "Submit Result" :
			SubmitResult();
			break;

		case "Send new password" :
			RemindPassword();
			break;

		case "Send\nverification link" :
			ResendVerification();
			break;

		case "Change password" :
			ChangePassword();
			break;

		case "Cancel   " :
			iM.ww2t.game.vM.Display("EnableWebServiceLoggedInMenu", new object[] {string.Empty});
			break;
			
		case "Cancel        " :
			iM.ww2t.game.vM.Display("EnableWebServiceLoggedInMenu", new object[] {string.Empty});
			break;
			
		case "Search" :
			SearchMatches();
			break;

		case "Reset" :
			// Clears all filters by sending list type new, finished hidden, empty host and
			// scenario terms and page 0. WSListMatches takes its arguments in the order list type,
			// finished flag, host term, scenario term, page.
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSListMatches",
				new object[] { WebService.LIST_TYPE_NEW, WebService.LIST_HIDE_FINISHED, string.Empty, string.Empty, 0 },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;
		
		case "Create Match" :
			CreateMatch();
			break;

		case "Select Scenario" :
			// The web-service panel is hidden before the file explorer opens on the configured
			// scenario directory.
			iM.ww2t.game.vM.webService.SetActive(false);
			iM.ww2t.game.vM.ShowFileExplorer();
			iM.ww2t.game.vM.Display("EnableScenarioSelectMenuOnline", new object[] { Game.CONFIG[Game.CONFIG_DIR_SCENARIOS] });
			break;
			
		case "Delete Match" :
			DeleteMatch();
			break;

		case "Apply to Match" :
			// Every action on a match from here to Host Match with Sync uses
			// webService.matchLoaded, so a match must have been loaded first.
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSApplyMatch",
				new object[] { webService.matchLoaded.id.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "List Applications" :
			// Always starts at page 0 with open and accepted applications, whatever list was shown
			// before.
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSMatchApplications",
				new object[] { WebService.LIST_TYPE_OPEN_AND_ACCEPTED, webService.matchLoaded.id.ToString(), 0 },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Host Match\n(last Save)" :
			// The second argument is "false" here and "true" in the autosave case below, matching
			// the two button labels.
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSHostMatch",
				new object[] { webService.matchLoaded.id.ToString(), "false" },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;
			
		case "Host Match\n(last Autosave)" :
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSHostMatch",
				new object[] { webService.matchLoaded.id.ToString(), "true" },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;
			
		case "Join Match" :
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSJoinMatch",
				new object[] { webService.matchLoaded.id.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Join Match\n(Sync from Host)" :
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSJoinMatchWithSync",
				new object[] { webService.matchLoaded.id.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Host Match\n(Sync from Guest)" :
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSHostMatchWithSync",
				new object[] { webService.matchLoaded.id.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Revoke Application" :
			// The three application actions use webService.applicationLoaded.id, so an application
			// must have been loaded first.
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSRevokeApplication",
				new object[] { webService.applicationLoaded.id.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;
			
		case "Accept Application" :
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSAcceptApplication",
				new object[] { webService.applicationLoaded.id.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Deny Application" :
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSDenyApplication",
				new object[] { webService.applicationLoaded.id.ToString() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		// Re-requests the list that matches the current mode, keeping its list type and filters,
		// one page further; for example, page 2 becomes a request for page 3. In any other mode
		// nothing is sent.
		case "Next 20" :
			if(webService.mode == WebServiceMode.Matches) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListMatches",
					new object[] { webService.listType, webService.showFinished, webService.searchTermHostName, webService.searchTermScenarioName, webService.page + 1 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MyApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListApplications",
					new object[] { webService.listType, webService.page + 1 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MatchApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSMatchApplications",
					new object[] { webService.listType, webService.matchLoaded.id.ToString(), webService.page + 1 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			}
			break;

		// Same as Next 20 but one page back; for example, page 2 becomes a request for page 1.
		case "Previous 20" :
			if(webService.mode == WebServiceMode.Matches) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListMatches",
					new object[] { webService.listType, webService.showFinished, webService.searchTermHostName, webService.searchTermScenarioName, webService.page - 1 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MyApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListApplications",
					new object[] { webService.listType, webService.page - 1 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MatchApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSMatchApplications",
					new object[] { webService.listType, webService.matchLoaded.id.ToString(), webService.page - 1 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			}
			break;

		// Page 0 holds the newest entries, so Newest always requests page 0.
		case "Newest" :
			if(webService.mode == WebServiceMode.Matches) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListMatches",
					new object[] { webService.listType, webService.showFinished, webService.searchTermHostName, webService.searchTermScenarioName, 0 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MyApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListApplications",
					new object[] { webService.listType, 0 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MatchApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSMatchApplications",
					new object[] { webService.listType, webService.matchLoaded.id.ToString(), 0 },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			}
			break;

		// The oldest entries sit on the last page, so Oldest requests the page number returned by
		// webService.GetMaxPages().
		case "Oldest" :
			if(webService.mode == WebServiceMode.Matches) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListMatches",
					new object[] { webService.listType, webService.showFinished, webService.searchTermHostName, webService.searchTermScenarioName, webService.GetMaxPages() },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MyApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListApplications",
					new object[] { webService.listType, webService.GetMaxPages() },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if (webService.mode == WebServiceMode.MatchApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSMatchApplications",
					new object[] { webService.listType, webService.matchLoaded.id.ToString(), webService.GetMaxPages() },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			}
			break;
			
		// Toggles the finished flag while keeping list type and page, but sends empty search
		// terms, so any host or scenario filter is dropped.
		case "Show\nfinished matches" :
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSListMatches",
				new object[] { webService.listType, WebService.LIST_SHOW_FINISHED, string.Empty, string.Empty, webService.page },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Hide\nfinished matches" :
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSListMatches",
				new object[] { webService.listType, WebService.LIST_HIDE_FINISHED, string.Empty, string.Empty, webService.page },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		// Unlike the paging buttons, this ignores the mode and always lists the loaded match's
		// applications.
		case "Show\nall Applications" :
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSMatchApplications",
				new object[] { WebService.LIST_TYPE_OPEN_AND_ACCEPTED, webService.matchLoaded.id.ToString(), webService.page },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;
			
		case "Show\nopen Applications" :
			// The open and accepted filters list the user's own applications through
			// WSListApplications, whatever the mode.
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSListApplications",
				new object[] { WebService.LIST_TYPE_OPEN, webService.page },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;
			
		case "Show\naccepted Applications" :
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSListApplications",
				new object[] { WebService.LIST_TYPE_ACCEPTED, webService.page },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;

		case "Show\ndenied Applications" :
			// Denied is the only filter shown in both modes, so it checks the mode to choose the
			// action; in any other mode nothing is sent.
			if(webService.mode == WebServiceMode.MyApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSListApplications",
					new object[] { WebService.LIST_TYPE_DENIED, webService.page },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			} else if(webService.mode == WebServiceMode.MatchApplications) {
				iM.ww2t.game.ww2t.Do(
					WW2T.ACTOR_ENGINE,
					"WSMatchApplications",
					new object[] { WebService.LIST_TYPE_DENIED, webService.matchLoaded.id.ToString(), webService.page },
					false,
					Net.DONT_SEND_OVER_NETWORK,
					true
				);
			}
			break;
			
		case "Show\nrevoked Applications" :
			// Revoked applications are listed only for the loaded match.
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSMatchApplications",
				new object[] { WebService.LIST_TYPE_REVOKED, webService.matchLoaded.id.ToString(), webService.page },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			break;
		}
		
		if(c != null) {
			iM.ExecuteCommand(c);
		}
	}
	
	/// <summary>
	/// Both fields must be non-empty, and the trimmed values are sent. The emptiness check runs on
	/// the untrimmed text, so a field holding only spaces passes it and is sent as an empty string.
	/// </summary>
	private void Login() {
		if(inputFieldLoginUserName.text != string.Empty && inputFieldLoginPassword.text != string.Empty) {
			
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSLogin",
				new object[] { inputFieldLoginUserName.text.Trim(), inputFieldLoginPassword.text.Trim() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);

			// Cleared right after dispatch so the password does not stay in the field.
			inputFieldLoginPassword.text = string.Empty;

		} else {
			// Logged as an error, then the login menu is shown again with the message.
			string s = "Please enter a valid user name and password.";
			iM.ww2t.game.vM.Log(s, Game.LOG_TYPE_ERROR);
			iM.ww2t.game.vM.Display("EnableWebServiceLoginMenu", new object[] { s });
		}
	}
	
	private void Register() {
		// Each of the three fields must be non-empty and contain no space. With spaces already
		// rejected, Trim can only strip other whitespace such as tabs or line breaks.
		if (inputFieldRegistrationUserName.text != string.Empty && inputFieldRegistrationPassword.text != string.Empty && inputFieldRegistrationEmail.text != string.Empty && !inputFieldRegistrationUserName.text.Contains(" ") && !inputFieldRegistrationPassword.text.Contains(" ") && !inputFieldRegistrationEmail.text.Contains(" ")){
			// The log line includes user name and email but leaves out the password.
			iM.ww2t.game.vM.Log("WSRegister " + inputFieldRegistrationUserName.text.Trim() + " " + inputFieldRegistrationEmail.text.Trim());
			// Unlike the other actions in this class, the last argument here is false.
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSRegister",
				new object[] { inputFieldRegistrationUserName.text.Trim(), inputFieldRegistrationPassword.text.Trim(), inputFieldRegistrationEmail.text.Trim() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				false
			);
		} else {
			string s = "Please enter a valid user name, password and email address. User name and password must not contain blanks.";
			iM.ww2t.game.vM.Log(s, Game.LOG_TYPE_ERROR);
			iM.ww2t.game.vM.Display("EnableWebServiceRegisterMenu", new object[] { s });
		}
	}

	private void RemindPassword() {
		// Needs user name and email but, unlike Register, does not reject spaces. It reads the
		// fields bound by whichever registration-style setter ran last.
		if (inputFieldRegistrationUserName.text != string.Empty && inputFieldRegistrationEmail.text != string.Empty){
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSRemindPassword",
				new object[] { inputFieldRegistrationUserName.text.Trim(), inputFieldRegistrationEmail.text.Trim() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
		} else {
			string s = "Please enter user name and email address of your registered user.";
			iM.ww2t.game.vM.Log(s, Game.LOG_TYPE_ERROR);
			iM.ww2t.game.vM.Display("EnableWebServiceRemindPasswordMenu", new object[] { s });
		}
	}

	private void ResendVerification() {
		// Same check and same shared fields as RemindPassword; only the action and the menu shown
		// on failure differ.
		if (inputFieldRegistrationUserName.text != string.Empty && inputFieldRegistrationEmail.text != string.Empty){
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSResendVerification",
				new object[] { inputFieldRegistrationUserName.text.Trim(), inputFieldRegistrationEmail.text.Trim() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
		} else {
			string s = "Please enter user name and email address of your registered user.";
			iM.ww2t.game.vM.Log(s, Game.LOG_TYPE_ERROR);
			iM.ww2t.game.vM.Display("EnableWebServiceResendVerificationMenu", new object[] { s });
		}
	}

	private void ChangePassword() {
		// Both passwords must be non-empty and free of spaces, though the error message mentions
		// only the new one.
		if (inputFieldChangePasswordOld.text != string.Empty && inputFieldChangePasswordNew.text != string.Empty && !inputFieldChangePasswordOld.text.Contains(" ") && !inputFieldChangePasswordNew.text.Contains(" ")){
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSChangePassword",
				new object[] { inputFieldChangePasswordOld.text.Trim(), inputFieldChangePasswordNew.text.Trim() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
		} else {
			string s = "Please enter a new password not containing blanks.";
			iM.ww2t.game.vM.Log(s, Game.LOG_TYPE_ERROR);
			iM.ww2t.game.vM.Display("EnableWebServiceChangePasswordMenu", new object[] { s });
		}
	}

	private void CreateMatch() {
		// The scenario text must be non-empty and contain no space. The rated choice is sent as
		// its integer's string form, and the role is trimmed before sending.
		if (inputFieldCreateMatchScenario.text != string.Empty && !inputFieldCreateMatchScenario.text.Contains(" ")){
			
			iM.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSCreateMatch",
				new object[] { inputFieldCreateMatchScenario.text.Trim(), createMatchRated.ToString(), createMatchRole.Trim() },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
			
		} else {
			string s = "Please select a scenario for the match.";
			iM.ww2t.game.vM.Log(s, Game.LOG_TYPE_ERROR);
			iM.ww2t.game.vM.Display("EnableWebServiceCreateMatchMenu", new object[] { s });
		}
	}
	
	private void SearchMatches(){
		// A match ID takes precedence. If that field has text, the match is shown directly and the
		// host and scenario fields are ignored. The ID text is passed raw, neither trimmed nor
		// parsed.
		if(inputFieldSearchMatchID.text != string.Empty) {
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSShowMatch",
				new object[] { inputFieldSearchMatchID.text },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
		} else {
	
			string hostName = string.Empty;
			string scenarioName = string.Empty;
	
			// A term is used only when it is non-empty and contains no space; otherwise an empty
			// term is sent. For example, host text "a b" searches with no host filter.
			if(inputFieldSearchHostName.text != string.Empty && !inputFieldSearchHostName.text.Contains(" ")) {
				hostName = inputFieldSearchHostName.text;
			}
	
			if(inputFieldSearchScenarioName.text != string.Empty && !inputFieldSearchScenarioName.text.Contains(" ")) {
				scenarioName = inputFieldSearchScenarioName.text;
			}

			// The search keeps the current list type and finished flag and starts from page 0.
			iM.ww2t.game.ww2t.Do(
				WW2T.ACTOR_ENGINE,
				"WSListMatches",
				new object[] { webService.listType, webService.showFinished, hostName, scenarioName, 0 },
				false,
				Net.DONT_SEND_OVER_NETWORK,
				true
			);
		}
	}

	private void DeleteMatch() {
		// Button labels and callbacks are parallel arrays matched by index: Delete runs
		// DeleteMatchConfirmed, and Cancel just closes the dialog.
		iM.ww2t.game.vM.ShowDialog("Delete Match", "Do you really want to delete the match with ID " + webService.matchLoaded.id + " ?", new string[] { "Delete", "Cancel" }, new ViewManager.DialogCallbackDelegate[] { DeleteMatchConfirmed, iM.ww2t.game.vM.CancelDialog });
	}
	
	private void DeleteMatchConfirmed(int id) {
		// The dialog is closed first, then the delete for the loaded match is sent locally.
		iM.ww2t.game.vM.CancelDialog(0);
		
		iM.ww2t.Do(
			WW2T.ACTOR_ENGINE,
			"WSDeleteMatch",
			new object[] { webService.matchLoaded.id.ToString() },
			false,
			Net.DONT_SEND_OVER_NETWORK,
			true
		);
	}

	private void SubmitResult() {
		// Three labels map by index to SubmitResultWon, SubmitResultLost and CancelDialog.
		iM.ww2t.game.vM.ShowDialog("Submit Result", "Submit a result for match ID " + webService.matchLoaded.id + " manually if automatic submittal of the result failed at match end. Did you lose or win the match?", new string[] { "I've won", "I've lost", "Cancel" }, new ViewManager.DialogCallbackDelegate[] { SubmitResultWon, SubmitResultLost, iM.ww2t.game.vM.CancelDialog });
	}

	private void SubmitResultWon(int id) {
		iM.ww2t.game.vM.CancelDialog(0);
		// The user is the attacker when they are host and the host role is attacker, or guest and
		// the host role is defender. A user who is neither host nor guest counts as not attacker
		// and is given the client role below.
		bool iAmAttacker = (webService.matchLoaded.matchHostID == webService.userLoggedIn.id && webService.matchLoaded.hostRole == Scenario.SCENARIO_ATTACKER) || (webService.matchLoaded.matchGuestID == webService.userLoggedIn.id && webService.matchLoaded.hostRole == Scenario.SCENARIO_DEFENDER);
		iM.ww2t.webService.FinishMatch(webService.matchLoaded.id.ToString(), webService.matchLoaded.matchHostID == webService.userLoggedIn.id ? ScenarioPlayer.MULTIPLAYER_ROLE_MASTER : ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT, iAmAttacker);
		// Reloads the match so the view reflects the submitted result.
		iM.ww2t.Do(
			WW2T.ACTOR_ENGINE,
			"WSShowMatch",
			new object[] { webService.matchLoaded.id.ToString() },
			false,
			Net.DONT_SEND_OVER_NETWORK,
			true
		);
	}
	
	private void SubmitResultLost(int id) {
		iM.ww2t.game.vM.CancelDialog(0);
		bool iAmAttacker = (webService.matchLoaded.matchHostID == webService.userLoggedIn.id && webService.matchLoaded.hostRole == Scenario.SCENARIO_ATTACKER) || (webService.matchLoaded.matchGuestID == webService.userLoggedIn.id && webService.matchLoaded.hostRole == Scenario.SCENARIO_DEFENDER);
		iM.ww2t.webService.FinishMatch(webService.matchLoaded.id.ToString(), webService.matchLoaded.matchHostID == webService.userLoggedIn.id ? ScenarioPlayer.MULTIPLAYER_ROLE_MASTER : ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT, !iAmAttacker);
		iM.ww2t.Do(
			WW2T.ACTOR_ENGINE,
			"WSShowMatch",
			new object[] { webService.matchLoaded.id.ToString() },
			false,
			Net.DONT_SEND_OVER_NETWORK,
			true
		);
	}
}
