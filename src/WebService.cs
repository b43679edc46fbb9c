using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/** The WebService class uses HTTP requests issued via RESTful API to communicate with the web page server.
*/
public class WebService : AbstractFact
{
    private delegate void CallbackDelegateResult(JSONResult jsonResult);

    // boolean flags
    public bool isRequestRunning;
    public bool isAuthenticated;

    // "Finished" flag for match list
    public string showFinished;

    // list type argument for match list
    public string listType;

    // search criteria for match list
    public string searchTermHostName;

    // search criteria for match list
    public string searchTermScenarioName;

    // page number of loaded match list
    public int page;

    // number of total matches which matches the search criteria current page of ListMatches command
    public int rows;

    // number of items per page
    public static int ITEMS_PER_PAGE = 20;

    // display mode of web service page, used as argument for callback and pagination requests
    public WebServiceMode mode;

    // last loaded match, stored in order to create match from given template
    public JSONMatch matchLoaded;

    // last loaded application, stored in order to create match from given template
    public JSONApplication applicationLoaded;

    // contains all user properties of the user loggin in (if logged in)
    public JSONUser userLoggedIn;

    // HTTP request headers for session cookie
    private Dictionary<string, string> headers;

    // session cookie string value
    private string sessionID;

    // time when last request was issued, used to check if no connection was possible
    private float timeOfLastRequest;

    // Match not rated flag
    public static int MATCH_NOT_RATED = 0;

    // Match rated flag
    public static int MATCH_RATED = 1;

    // Any of my matches applied for and/or hosted ( = I have applied for or I am the host in the match)
    public static string LIST_TYPE_MY = "my";

    // Any new matches which are open for applications and where I am not the host in the match
    public static string LIST_TYPE_NEW = "new";

    // has an open application state
    public static string LIST_TYPE_OPEN_AND_ACCEPTED = "openaccepted";

    // open applications state
    public static string LIST_TYPE_OPEN = "open";

    // accepted applications state
    public static string LIST_TYPE_ACCEPTED = "accepted";

    // revoked applications state
    public static string LIST_TYPE_REVOKED = "revoked";

    // denied applications state
    public static string LIST_TYPE_DENIED = "denied";

    // "Finished" flag string value
    public static string LIST_SHOW_FINISHED = "true";

    // "Finished" flag string value for hiding finished matches
    public static string LIST_HIDE_FINISHED = "false";

    // base URL of the server
    private static string URL = System.Environment.GetEnvironmentVariable("WW2T_WEBSERVICE_URL");

    // session cookie name string constant
    private static string WEBPY_SESSION_ID = "webpy_session_id=";

    // HTTP request cookie string value
    private static string COOKIE = "Cookie";

    // HTTP response cookie string value
    private static string SET_COOKIE = "SET-COOKIE";

    // cookie parsing delimiters
    private static char[] DELIMITERS = new char[] { '=', ';' };

    // JSON status value for a successful server request
    private static string PAYLOAD_OK = "ok";

    // JSON status value for an unsuccessful server request, user not authorized
    private static string NOT_AUTHENTICATED = "notauthenticated";

    public WebService()
    {
        this.priority = 200;
    }

    /**
     * Sets all relevant fields, gets initial session ID from local storage.
     *
     * @return void
     */
    public override void IsInitialized()
    {
        base.IsInitialized();
        this.isAuthenticated = false;
        this.sessionID = PlayerPrefs.GetString(Game.PLAYER_PREF_SESSION_ID);
        this.headers = new Dictionary<string, string>();
        this.headers.Add(WebService.COOKIE, this.sessionID);
        this.timeOfLastRequest = 0;
        this.vM.Log("WebService initialized");
    }

    /**
     * Calculates maximum number of pages for the number of total 'rows' (of matches or applications) and items per page.
     *
     * @return int
     */
    public int GetMaxPages()
    {
        return (int)Mathf.Ceil((this.rows - 1) / WebService.ITEMS_PER_PAGE);
    }

    /**
     * Displays login menu when authorization fails.
     *
     * @return void
     */
    private void Authenticate()
    {
        string message = "User not authenticated, must login first";
        this.vM.Log(message, Game.LOG_TYPE_ERROR);
        this.vM.Display("EnableWebServiceLoginMenu", message);
    }

    /**
     * Get current Session. ( we just check if the cookie is valid) and if is valid we put the user in
     * LoggedIn state with an empty message
     *
     * @return void
     */
    public void Command_WSSession(string actor)
    {
        this.Call(string.Empty, new WebService.CallbackDelegateResult(this.SessionCallback));
    }

    /**
     * JSON response mapping to local User object on login.
     *
     * @param JSONResult User object, as parsed by webpy JSON response formatter
     * @return void
     */
    private void SessionCallback(JSONResult jsonResult)
    {
        this.isAuthenticated = true;
        JObject jObject = (JObject)jsonResult.payload;
        this.userLoggedIn = jObject.ToObject<JSONUser>();
        this.vM.Display("EnableWebServiceLoggedInMenu", string.Empty);
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSQueryHost(string actor, string matchID)
    {
        this.Call("match/queryhost?id=" + matchID, new WebService.CallbackDelegateResult(this.QueryHostCallback));
    }

    /**
     * JSON response mapping to host IP.
     *
     * @param JSONResult host's IP adress
     * @return void
     */
    private void QueryHostCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.vM.Log("Host IP is " + jsonResult.payload.ToString());
        }
        else
        {
            this.vM.Log("Could not query host ip", Game.LOG_TYPE_ERROR);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSJoinMatch(string actor, string matchID)
    {
        // Let's do a hard sync at the beginning with the other player to be sure
        // to have the same scenario state
        ww2t.scenarioPlayer.syncScenarioWithOtherPlayer = false;
        
        this.Call("match/join?id=" + matchID, new WebService.CallbackDelegateResult(this.JoinMatchCallback));
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSJoinMatchWithSync(string actor, string matchID)
    {
        // Let's a synchronize only if the guest is younger or if the Master wants to do it
        ww2t.scenarioPlayer.syncScenarioWithOtherPlayer = true;
        
		this.Call("match/join?id=" + matchID, new WebService.CallbackDelegateResult(this.JoinMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult JSON object for a match object
     * @return void
     */
    private void JoinMatchCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.vM.Log("Joining match ... ");
            JObject jObject = (JObject)jsonResult.payload;
            JSONOpenJoinMatch match = jObject.ToObject<JSONOpenJoinMatch>();
            this.JoinMatch(match);
        }
        else
        {
            this.vM.Log("Could not join match, match does not exist or is finished already", Game.LOG_TYPE_ERROR);
        }

    }

    /**
     * Initializes and connects to photon server.
     *
     * @param JSONOpenJoinMatch match object, as parsed by webpy JSON response formatter
     * @return void
     */
    private void JoinMatch(JSONOpenJoinMatch match)
    {
      
        ww2t.scenarioPlayer.matchFileNameChoice = match.scenario.Trim();

        // Save Master ClientChoice status
        ww2t.scenarioPlayer.masterOrClientChoice = ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT;
		
        // Save the ID of the last saved online match state
        ww2t.scenarioPlayer.wanMatchLastSave = match.lastSave;

        ww2t.scenarioPlayer.wanMatchLastAutoSave = match.lastAutoSave;
        
        // set opposite role for first attacker/defender control when booting up the next room
        if (match.hostRole.Trim() == Scenario.SCENARIO_ATTACKER)
        {
            ww2t.scenarioPlayer.attackerOrDefenderChoice = Scenario.SCENARIO_DEFENDER;
        }
        else
        {
            ww2t.scenarioPlayer.attackerOrDefenderChoice = Scenario.SCENARIO_ATTACKER;
        }

        ww2t.game.net.ConnectToPhoton(match.roomID.Trim(), ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER);
    }

    public void Command_WSHostMatchWithSync(string actor, string matchID)
    {
        ww2t.scenarioPlayer.syncScenarioWithOtherPlayer = true;
        this.Call("match/open?id=" + matchID, new WebService.CallbackDelegateResult(this.HostMatchCallback));
    }
    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSHostMatch(string actor, string matchID, string fromAutosave)
    {
        ww2t.scenarioPlayer.fromAutosaveChoice = (fromAutosave == "true") ? true : false;
        this.Call("match/open?id=" + matchID, new WebService.CallbackDelegateResult(this.HostMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult JSON object for a match object
     * @return void
     */
    private void HostMatchCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.vM.Log("Hosting match... waiting for guest to join");
            JObject jObject = (JObject)jsonResult.payload;
            JSONOpenJoinMatch match = jObject.ToObject<JSONOpenJoinMatch>();
            this.OpenMatch(match);
        }
        else
        {
            this.vM.Log("Could not open match, match does not exist or is finished already: " + jsonResult.payload.ToString(), Game.LOG_TYPE_ERROR);
        }

    }

    /**
     * Initializes and connects to photon server.
     *
     * @param JSONOpenJoinMatch match object, as parsed by webpy JSON response formatter
     * @return void
     */
    private void OpenMatch(JSONOpenJoinMatch match)
    {
        ww2t.scenarioPlayer.matchFileNameChoice = match.id.Trim();

        ww2t.scenarioPlayer.masterOrClientChoice = ScenarioPlayer.MULTIPLAYER_ROLE_MASTER;

        // Save the ID of the last saved match state
        ww2t.scenarioPlayer.wanMatchLastSave = match.lastSave;

        ww2t.scenarioPlayer.wanMatchLastAutoSave = match.lastAutoSave;
        
        // set scenario to host's last saved match state
        string scenarioFileName = match.scenario.Trim();

        if (match.lastSave != null && match.lastSave.Trim() != string.Empty)
        {
            scenarioFileName = match.lastSave.Trim();
        }

        if (ww2t.scenarioPlayer.fromAutosaveChoice && match.lastAutoSave != null && match.lastAutoSave.Trim() != string.Empty)
        {
            scenarioFileName = match.lastAutoSave.Trim();
        }

        ww2t.scenarioPlayer.scenarioFileNameChoice = scenarioFileName;

        // set guest to same role as host after synchronizing the scenario
        ww2t.scenarioPlayer.attackerOrDefenderChoice = match.hostRole.Trim();

        ww2t.game.net.ConnectToPhoton(match.roomID.Trim(), ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER);
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSRevokeApplication(string actor, string applicationID)
    {
        this.Call("application/revoke?id=" + applicationID, new WebService.CallbackDelegateResult(this.RevokeApplicationCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status object
     * @return void
     */
    private void RevokeApplicationCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            JObject jObject = (JObject)jsonResult.payload;
            this.applicationLoaded = jObject.ToObject<JSONApplication>();
            message = "Application successfully revoked. You cannot apply again for this match.";
            this.vM.Display("ShowApplication", message);
        }
        else
        {
            message = "Could not revoke application: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSAcceptApplication(string actor, string applicationID)
    {
        this.Call("application/accept?id=" + applicationID, new WebService.CallbackDelegateResult(this.AcceptApplicationCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status object
     * @return void
     */
    private void AcceptApplicationCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            JObject jObject = (JObject)jsonResult.payload;
            this.applicationLoaded = jObject.ToObject<JSONApplication>();
            message = "Application accepted. You can start hosting the match now and the guest player can join it.";
            this.vM.Display("ShowApplication", message);
        }
        else
        {
            message = "Could not accept application: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSDenyApplication(string actor, string applicationID)
    {
        this.Call("application/deny?id=" + applicationID, new WebService.CallbackDelegateResult(this.DenyApplicationCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status object
     * @return void
     */
    private void DenyApplicationCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            JObject jObject = (JObject)jsonResult.payload;
            this.applicationLoaded = jObject.ToObject<JSONApplication>();
            message = "Application successfully denied.";
            this.vM.Display("ShowApplication", message);
        }
        else
        {
            message = "Could not deny application: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSShowApplication(string actor, string applicationID)
    {
        this.Call("application/show?id=" + applicationID, new WebService.CallbackDelegateResult(this.ShowApplicationCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status object
     * @return void
     */
    private void ShowApplicationCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            JObject jObject = (JObject)jsonResult.payload;
            this.applicationLoaded = jObject.ToObject<JSONApplication>();
            this.vM.Display("ShowApplication", message);
        }
        else
        {
            message = "Could not fetch an application with given ID: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSListApplications(string actor, string listType_, int page_)
    {
        this.mode = WebServiceMode.MyApplications;
        this.listType = listType_;
        this.page = page_;
        this.Call("application/list?listtype=" + listType + "&page=" + this.page * WebService.ITEMS_PER_PAGE, new WebService.CallbackDelegateResult(this.ListApplicationsCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult JSON array containing application objects, as parsed by webpy JSON response formatter
     * @return void
     */
    private void ListApplicationsCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.rows = jsonResult.rows;
            JArray jArray = (JArray)jsonResult.payload;
            List<JSONApplication> appList = jArray.ToObject<List<JSONApplication>>();
            message = "Your applications to other player's matches.";
            this.vM.Display("ListApplications", message, appList);
        }
        else
        {
            message = "Could not fetch applications: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSMatchApplications(string actor, string listType_, string matchID, int page_)
    {
        this.mode = WebServiceMode.MatchApplications;
        this.listType = listType_;
        this.page = page_;
        this.Call("match/applications?id=" + matchID + "&listtype=" + this.listType + "&page=" + this.page * WebService.ITEMS_PER_PAGE, new WebService.CallbackDelegateResult(this.MatchApplicationsCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult JSON array containing application objects, as parsed by webpy JSON response formatter
     * @return void
     */
    private void MatchApplicationsCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.rows = jsonResult.rows;
            JArray jArray = (JArray)jsonResult.payload;
            List<JSONApplication> appList = jArray.ToObject<List<JSONApplication>>();
            message = "Applications by other players to your match.";
            this.vM.Display("ListApplications", message, appList);
        }
        else
        {
            message = "Could not fetch applications: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSApplyMatch(string actor, string matchID)
    {
        this.Call("match/apply?id=" + matchID, new WebService.CallbackDelegateResult(this.ApplyMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult JSON object for an application object, as parsed by webpy JSON response formatter
     * @return void
     */
    private void ApplyMatchCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.listType = LIST_TYPE_OPEN;
            message = "Successfully applied to match";
            this.vM.Log(message);
            JObject jObject = (JObject)jsonResult.payload;
            this.applicationLoaded = jObject.ToObject<JSONApplication>();
            this.vM.Display("ShowApplication", message);
        }
        else
        {
            message = "Could not apply to match: " + jsonResult.payload.ToString() + " If you have exceeded the limit for open applications (20) please delete some of your applications first.";
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            ww2t.game.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSShowMatch(string actor, string matchID)
    {
        this.Call("match/show?id=" + matchID, new WebService.CallbackDelegateResult(this.ShowMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult JSON object for a match object
     * @return void
     */
    private void ShowMatchCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            JObject jObject = (JObject)jsonResult.payload;
            this.matchLoaded = jObject.ToObject<JSONMatch>();
            this.vM.Display("ShowMatch", message);
        }
        else
        {
            message = "Could not fetch a match with given ID: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            ww2t.game.vM.Display("EnableWebServiceLoggedInMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSListMatches(string actor, string listType_, string showFinished_, string searchTermHostName_, string searchTermScenarioName_, int page_)
    {
        this.mode = WebServiceMode.Matches;
        this.listType = listType_;
        this.searchTermHostName = searchTermHostName_;
        this.searchTermScenarioName = searchTermScenarioName_;
        this.showFinished = showFinished_;
        this.page = page_;
        
        if (this.listType == LIST_TYPE_MY)
        {
        	this.Call("match/list?listtype=" + this.listType + "&hostname=" + this.searchTermHostName + "&scenarioname=" + this.searchTermScenarioName + "&showfinished=" + this.showFinished + "&page=" + this.page * WebService.ITEMS_PER_PAGE, new WebService.CallbackDelegateResult(this.ListMatchesCallbackMy));
		}
		else
		{
			this.Call("match/list?listtype=" + WebService.LIST_TYPE_NEW + "&hostname=" + this.searchTermHostName + "&scenarioname=" + this.searchTermScenarioName + "&showfinished=" + WebService.LIST_HIDE_FINISHED + "&page=" + this.page * WebService.ITEMS_PER_PAGE, new WebService.CallbackDelegateResult(this.ListMatchesCallbackNew));
		}
    }

    /**
     * JSON response mapping, when I asked for my matches
     *
     * @param JSONResult JSON array containing match objects, as parsed by webpy JSON response formatter
     * @return void
     */
    private void ListMatchesCallbackMy(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.rows = jsonResult.rows;
            JArray jArray = (JArray)jsonResult.payload;
            List<JSONMatch> matchList = jArray.ToObject<List<JSONMatch>>();
            message = "Your matches. Click on Show all matches to see all new matches. Click on a match to view its details.";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceListMatchesMenu", message, WebService.LIST_TYPE_MY, this.showFinished, matchList);
        }
        else
        {
            message = "Could not fetch any matches: " + jsonResult.payload.ToString();
            this.vM.Display("EnableWebServiceListMatchesMenu", message, WebService.LIST_TYPE_MY, this.showFinished, null);
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
        }
    }
    
    /**
     * JSON response mapping, when I asked for New matches
     *
     * @param JSONResult JSON array containing match objects, as parsed by webpy JSON response formatter
     * @return void
     */
	private void ListMatchesCallbackNew(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.rows = jsonResult.rows;
            JArray jArray = (JArray)jsonResult.payload;
            List<JSONMatch> matchList = jArray.ToObject<List<JSONMatch>>();
            message = "New matches. Click on Show my matches to see matches you participate in. Click on a match to view its details.";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceListMatchesMenu", message, WebService.LIST_TYPE_NEW, this.showFinished, matchList);
        }
        else
        {
            message = "Could not fetch any matches: " + jsonResult.payload.ToString();
            this.vM.Display("EnableWebServiceListMatchesMenu", message, WebService.LIST_TYPE_NEW, this.showFinished, null);
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
        }
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSDeleteMatch(string actor, string matchID)
    {
        this.Call("match/delete?id=" + matchID, new WebService.CallbackDelegateResult(this.DeleteMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status object
     * @return void
     */
    private void DeleteMatchCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            message = "Match successfully deleted. All applications denied.";
            this.vM.Log("Match deleted");
        }
        else
        {
            message = "Match could not be deleted: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
        }
        ww2t.game.vM.Display("EnableWebServiceLoggedInMenu", message);
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSCreateMatch(string actor, string scenarioName, string isRated, string hostRole)
    {
        this.Call("match/create?scenario=" + scenarioName + "&is_rated=" + isRated + "&host_role=" + hostRole, new WebService.CallbackDelegateResult(this.CreateMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult JSON object for a match object, as parsed by webpy JSON response formatter
     * @return void
     */
    private void CreateMatchCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            message = "Match created";
            this.vM.Log(message);
            JObject jObject = (JObject)jsonResult.payload;
            this.matchLoaded = jObject.ToObject<JSONMatch>();
            this.vM.Display("ShowMatch", message);
        }
        else
        {
            message = "Match could not be created: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceCreateMatchMenu", message);
        }
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSRegister(string actor, string name, string password, string email)
    {
        WWWForm form = new WWWForm();
        form.AddField("password", password);
        this.Call("register?name=" + name + "&email=" + email, new WebService.CallbackDelegateResult(this.RegisterCallback), form.data);
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult object containing new user name (if successful)
     * @return void
     */
    private void RegisterCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            message = "Successfully registered new user. Please check your email and click on the confirmation link before login.";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceLoginMenu", message);
        }
        else
        {
            message = "Could not register new user: " + jsonResult.payload.ToString() + ". Please try again.";
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceRegisterMenu", message);
        }
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSLogout(string actor)
    {
        this.Call("logout", new WebService.CallbackDelegateResult(this.LogoutCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status object
     * @return void
     */
    private void LogoutCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.isAuthenticated = false;
            PlayerPrefs.SetString(Game.PLAYER_PREF_SESSION_ID, string.Empty);
            string message = "User logged out";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceLoginMenu", message);
        }
        else
        {
            string message = "Logout failed";
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSLogin(string actor, string name, string password)
    {
        PlayerPrefs.SetString(Game.PLAYER_PREF_USER_NAME, name);
        WWWForm form = new WWWForm();
        form.AddField("password", password);
        this.Call("login?name=" + name, new WebService.CallbackDelegateResult(this.LoginCallback), form.data);
    }

    /**
     * JSON response mapping to local User object on login.
     *
     * @param JSONResult User object, as parsed by webpy JSON response formatter
     * @return void
     */
    private void LoginCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.isAuthenticated = true;
            JObject jObject = (JObject)jsonResult.payload;
            this.userLoggedIn = jObject.ToObject<JSONUser>();
            string message = "User logged in successfully.";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }
        else
        {
            string message = "Authentication failed - User name or password wrong or user not verified yet. Please check your Email and click on the verification link if you haven't done so.";
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoginMenu", message);
        }
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSRemindPassword(string actor, string name, string email)
    {
        // only allow if user is not authenticated
        if (!this.isAuthenticated)
        {
            this.Call("remind?name=" + name + "&email=" + email, new WebService.CallbackDelegateResult(this.RemindPasswordCallback));
        }
        else
        {
            this.vM.Log("User still authenticated", Game.LOG_TYPE_ERROR);
        }
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult confirmation object containing username
     * @return void
     */
    private void RemindPasswordCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.isAuthenticated = false;
            string message = "An email with a new password has been sent to your email address. Please use this password to login with your user. You can change the password once logged in.";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceLoginMenu", message);
        }
        else
        {
            string message = "Could not send password reminder email to the given email address. Please make sure your user is registered with the given email address.";
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceLoginMenu", message);
        }
    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSResendVerification(string actor, string name, string email)
    {
        // only allow if user is not authenticated
        if (!this.isAuthenticated)
        {
            this.Call("reverify?name=" + name + "&email=" + email, new WebService.CallbackDelegateResult(this.ResendVerificationCallback));
        }
        else
        {
            this.vM.Log("User still authenticated", Game.LOG_TYPE_ERROR);
        }
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult confirmation object containing username
     * @return void
     */
    private void ResendVerificationCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            message = "We've sent another email to you. Please check your email and click on the verification link before login.";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceLoginMenu", message);
        }
        else
        {
            message = "Could not send verification email to the given email address. Please make sure your user is registered with the given email address: " + jsonResult.payload.ToString() + ". Please try again.";
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceResendVerificationMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @return void
     */
    public void Command_WSChangePassword(string actor, string passwordOld, string passwordNew)
    {
        // only allow if user is authenticated
        if (this.isAuthenticated)
        {
            WWWForm form = new WWWForm();
            form.AddField("passwordold", passwordOld);
            form.AddField("passwordnew", passwordNew);
            this.Call("changepassword", new WebService.CallbackDelegateResult(this.ChangePasswordCallback), form.data);
        }
        else
        {
            this.vM.Log("User not authenticated", Game.LOG_TYPE_ERROR);
        }
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult confirmation object
     * @return void
     */
    private void ChangePasswordCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            string message = "Your password has been changed.";
            this.vM.Log(message);
            this.vM.Display("EnableWebServiceLoggedInMenu", message);
        }
        else
        {
            string message = "Could not change password. Make sure your old password was spelled correctly.";
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
            this.vM.Display("EnableWebServiceChangePasswordMenu", message);
        }

    }

    /**
     * Invokes REST command.
     *
     * @param string id
     * @param string lastSave
     * @param string lastAutoSave
     * @return void
     */
    public void SaveMatch(string id, string lastSave, string lastAutoSave)
    {
        this.Call("match/save?id=" + id + "&last_save=" + lastSave + "&last_autosave=" + lastAutoSave, new WebService.CallbackDelegateResult(this.SaveMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status information
     * @return void
     */
    private void SaveMatchCallback(JSONResult jsonResult)
    {
        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            this.vM.Log("Successfully updated online match");
        }
        else
        {
            this.vM.Log("Could not update online match: " + jsonResult.payload.ToString(), Game.LOG_TYPE_ERROR);
        }
    }

    /**
     * Invokes REST command.
     *
     * @param string id
     * @return void
    */
    public void FinishMatch(string id, string masterOrClientChoice, bool attackerWon)
    {
        this.Call("match/finish?id=" + id + "&hostorclient=" + masterOrClientChoice + "&attackerwon=" + (attackerWon ? "true" : "false"), new WebService.CallbackDelegateResult(this.FinishMatchCallback));
    }

    /**
     * JSON response mapping.
     *
     * @param JSONResult status information
     * @return void
     */
    private void FinishMatchCallback(JSONResult jsonResult)
    {
        string message = string.Empty;

        // check whether request succeeded
        if (jsonResult.result == PAYLOAD_OK)
        {
            JObject jObject = (JObject)jsonResult.payload;
            JSONMatchResult jsonMatchResult = jObject.ToObject<JSONMatchResult>();
            message = "You result has been submitted.";
            
            if(jsonMatchResult.matchStatus == JSONMatch.MATCH_STATUS_STARTED)
            {
                message = message + " You Elo score will be updated once the other player has submitted the result as well. The new Elo scores will be ";
            }
            else
            {
                message = message + " Both player's Elo score have been updated. The new Elo scores are ";
            }
            
            message = message + jsonMatchResult.newEloValueHost + " points for host player " + jsonMatchResult.nameHost + " and " + jsonMatchResult.newEloValueGuest + " points for guest player " + jsonMatchResult.nameGuest + ".";
            message = message + " Thank you for playing WW2T!";
            this.vM.Log(message);

            this.userLoggedIn.elo = ( jsonMatchResult.hostID == this.userLoggedIn.id ) ? jsonMatchResult.newEloValueHost : jsonMatchResult.newEloValueGuest ;

            this.vM.ShowDialog("Match results", message, new string[] { "Ok" }, new ViewManager.DialogCallbackDelegate[] { this.vM.CancelDialog });
        }
        else
        {
            message = "Could not finish online match: " + jsonResult.payload.ToString();
            this.vM.Log(message, Game.LOG_TYPE_ERROR);
        }
    }

    /**
     * Helper method to call URL and execute callback delegate.
     * Also updates user's session.
     * 
     * @param string restCommand
     * @param CallbackDelegateResult callbackDelegate
     * @return void
     */
    private void Call(string restCommand, WebService.CallbackDelegateResult callbackDelegate, byte[] postData = null)
    {
        ww2t.game.StartCoroutine(this.CallURL(WebService.URL + restCommand, callbackDelegate, postData));
    }

    /**
     * Actual call function, which is wrapped by an IEnumerator. Retrieves server response and triggers callback on success.
     * 
     * @param string url
     * @param CallbackDelegateResult callbackDelegate
     * @return IEnumerator
     */
    private IEnumerator CallURL(string url, WebService.CallbackDelegateResult callbackDelegate, byte[] postData)
    {
        // make sure no concurrent request is being made (although that should not happen anyway)
        if (this.isRequestRunning == false || Time.time > this.timeOfLastRequest + 5.0f)
        {
            this.isRequestRunning = true;
            this.timeOfLastRequest = Time.time;

            this.headers[WebService.COOKIE] = WebService.WEBPY_SESSION_ID + this.sessionID;
            WWW www = new WWW(url, postData, this.headers);

            yield return www;

            string returnedSessionID = string.Empty;
            if (www.responseHeaders.Count > 0)
            {
                // retrieve session ID for this content and save it
                string cookieLine = www.responseHeaders[WebService.SET_COOKIE];
                string[] cookieLineSplit = cookieLine.Split(WebService.DELIMITERS);

                returnedSessionID = cookieLineSplit[1].Trim();
            }

            if ( returnedSessionID != this.sessionID )
            {
                this.sessionID = returnedSessionID;
                PlayerPrefs.SetString(Game.PLAYER_PREF_SESSION_ID, returnedSessionID);
            }

            this.isRequestRunning = false;

            if (www.isDone)
            {
                JSONResult jsonResult = JsonConvert.DeserializeObject<JSONResult>(www.text);

                if (jsonResult == null || jsonResult.result == WebService.NOT_AUTHENTICATED)
                {
                    // only authenticate if web service is actually loaded (could also be another request failing after menu has been left)
                    if (this.vM.webService.activeSelf)
                    {
                        this.Authenticate();
                    }
                }
                else
                {
                    callbackDelegate(jsonResult);
                }
            }
            else
            {
                this.vM.Log("Could not connect to WebService, please check your internet connection", Game.LOG_TYPE_ERROR);
            }
        }
        else
        {
            this.vM.Log("Another request is still running...", Game.LOG_TYPE_ERROR);
        }
    }
}
