/*
 * Builds and tears down the uGUI screens of the online match service: login, registration,
 * password reminder and change, verification resend, match creation, match and application lists,
 * and single match or application details. Each public Enable/Show/List method first calls Reset,
 * which destroys the previous screen's buttons, list lines and sections, then instantiates the
 * prefabs for the new screen under this transform. Buttons are created by AddButtons and stored in
 * a dictionary keyed by their label text; the click handlers pass that same label to
 * WebServiceInput.Clicked. The Display calls and DisableButton/EnableButton address buttons by
 * that label. SetWebServiceInput and IsInitialized must both run before any screen method, because
 * Reset and AddLine depend on the collections they create.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WebServiceView : AbstractView
{
    /// <summary>
    /// Tint for the Image of ordinary list rows; LIST_HEADLINE_COLOR below tints the column-header
    /// row that list screens add first.
    /// </summary>
    public static Color LIST_LINE_COLOR = Color.white;
    public static Color LIST_HEADLINE_COLOR = Color.gray;

    public const string BUTTON_LOGIN = "Login";
    public const string BUTTON_REGISTER = "Register";
    /// <summary>
    /// The Cancel labels differ only in their count of trailing spaces, so each stays a distinct
    /// key: AddButtons uses the label as a Dictionary key and Clicked receives it as the action
    /// name, so two equal labels would make Dictionary.Add throw or merge two actions into one.
    /// </summary>
    public const string BUTTON_CANCEL_LOGIN = "Cancel ";
    public const string BUTTON_SHOW_MATCH = "Show Match";
    public const string BUTTON_CANCEL_REGISTRATION = "Cancel  ";
    public const string BUTTON_SEND_NEW_PASSWORD = "Send new password";
    public const string BUTTON_SEND_VERIFICATION = "Send\nverification link";
    public const string BUTTON_CHANGE_PASSWORD = "Change password";
    public const string BUTTON_CREATE_MATCH = "Create Match";
    public const string BUTTON_SELECT_SCENARIO = "Select Scenario";
    public const string BUTTON_CANCEL_CREATE_MATCH = "Cancel   ";
    public const string BUTTON_SHOW_FINISHED = "Show\nfinished matches";
    public const string BUTTON_HIDE_FINISHED = "Hide\nfinished matches";    
    public const string BUTTON_SHOW_ALL_MATCHES = "Show\nall matches";    
    public const string BUTTON_SEARCH_MATCHES = "Search";
    public const string BUTTON_RESET_SEARCH = "Reset";
    public const string BUTTON_SHOW_OPEN_APPLICATION = "Show\nopen Applications";
    public const string BUTTON_SHOW_OPEN_AND_ACCEPTED_APPLICATION = "Show\nall Applications";
    public const string BUTTON_SHOW_ACCEPTED_APPLICATION = "Show\naccepted Applications";
    public const string BUTTON_SHOW_REVOKED_APPLICATION = "Show\nrevoked Applications";
    public const string BUTTON_SHOW_DENIED_APPLICATION = "Show\ndenied Applications";
    public const string BUTTON_PAGE_NEWEST = "Newest";
    public const string BUTTON_PAGE_OLDEST = "Oldest";
    public const string BUTTON_PAGE_NEXT = "Next 20";
    public const string BUTTON_PAGE_PREVIOUS = "Previous 20";
    public const string BUTTON_SHOW_MATCH_DELETE = "Delete Match";
    public const string BUTTON_SHOW_MATCH_APPLY = "Apply to Match";
    public const string BUTTON_SHOW_MATCH_HOST = "Host Match\n(last Save)";
    public const string BUTTON_SHOW_MATCH_HOST_AUTOSAVE = "Host Match\n(last Autosave)";
    public const string BUTTON_SHOW_MATCH_HOST_WITH_SYNC = "Host Match\n(Sync from Guest)";
    public const string BUTTON_SHOW_MATCH_JOIN = "Join Match";
    public const string BUTTON_SHOW_MATCH_JOIN_WITH_SYNC = "Join Match\n(Sync from Host)";
    public const string BUTTON_SHOW_MATCH_LIST_APPLICATIONS = "List Applications";
    public const string BUTTON_SHOW_APPLICATION_REVOKE_APPLICATION = "Revoke Application";
    public const string BUTTON_SHOW_APPLICATION_ACCEPT_APPLICATION = "Accept Application";
    public const string BUTTON_SHOW_APPLICATION_DENY_APPLICATION = "Deny Application";
    public const string BUTTON_CANCEL_SEND_NEW_PASSWORD = "Cancel       ";
    public const string BUTTON_CANCEL_CHANGE_PASSWORD = "Cancel        ";
    public const string BUTTON_CANCEL_SEND_VERIFICATION = "Cancel         ";

    public const string BUTTON_SUBMIT_RESULT = "Submit Result";

    /// <summary>
    /// Button sets, one per screen, passed to AddButtons; a label may appear in several sets
    /// because only one set per section is added between Reset calls.
    /// </summary>
    private static string[] BUTTONS_LOGIN = { BUTTON_LOGIN, BUTTON_CANCEL_LOGIN };
    private static string[] BUTTONS_REGISTER = { BUTTON_REGISTER, BUTTON_CANCEL_REGISTRATION };
    private static string[] BUTTONS_REMIND_PASSWORD = { BUTTON_SEND_NEW_PASSWORD, BUTTON_CANCEL_SEND_NEW_PASSWORD };
    private static string[] BUTTONS_RESEND_VERIFICATION = { BUTTON_SEND_VERIFICATION, BUTTON_CANCEL_SEND_VERIFICATION };
    private static string[] BUTTONS_CHANGE_PASSWORD = { BUTTON_CHANGE_PASSWORD, BUTTON_CANCEL_CHANGE_PASSWORD };
    private static string[] BUTTONS_LIST_MY_MATCHES = { BUTTON_SHOW_FINISHED, BUTTON_HIDE_FINISHED };
    private static string[] BUTTONS_SEARCH_MATCHES = { BUTTON_SEARCH_MATCHES, BUTTON_RESET_SEARCH };
    private static string[] BUTTONS_LIST_MY_APPLICATIONS = { BUTTON_SHOW_OPEN_APPLICATION, BUTTON_SHOW_ACCEPTED_APPLICATION, BUTTON_SHOW_DENIED_APPLICATION };
    private static string[] BUTTONS_LIST_MATCH_APPLICATIONS = { BUTTON_SHOW_OPEN_AND_ACCEPTED_APPLICATION, BUTTON_SHOW_REVOKED_APPLICATION, BUTTON_SHOW_DENIED_APPLICATION };
    /// <summary>
    /// Paging buttons live in their own List Navigation section, so they can share the buttons
    /// dictionary with a screen's action buttons without key collisions.
    /// </summary>
    private static string[] BUTTONS_LIST_PAGING = { BUTTON_PAGE_NEWEST, BUTTON_PAGE_PREVIOUS, BUTTON_PAGE_NEXT, BUTTON_PAGE_OLDEST };
    private static string[] BUTTONS_CREATE_MATCH = { BUTTON_CREATE_MATCH, BUTTON_SELECT_SCENARIO, BUTTON_CANCEL_CREATE_MATCH };
    private static string[] BUTTONS_SHOW_MATCH = { BUTTON_SHOW_MATCH_DELETE, BUTTON_SHOW_MATCH_APPLY, 
            BUTTON_SHOW_MATCH_LIST_APPLICATIONS, BUTTON_SHOW_MATCH_HOST, BUTTON_SHOW_MATCH_HOST_AUTOSAVE, BUTTON_SHOW_MATCH_HOST_WITH_SYNC, BUTTON_SHOW_MATCH_JOIN, BUTTON_SHOW_MATCH_JOIN_WITH_SYNC, BUTTON_SUBMIT_RESULT };
    private static string[] BUTTONS_SHOW_APPLICATION = { BUTTON_SHOW_APPLICATION_REVOKE_APPLICATION, BUTTON_SHOW_APPLICATION_ACCEPT_APPLICATION, BUTTON_SHOW_APPLICATION_DENY_APPLICATION, BUTTON_SHOW_MATCH };
    /// <summary>
    /// Indexed directly by a match's numeric status: 0 to 3 have text, 4 to 8 show an empty string,
    /// and 9 shows "Deleted"; a status outside 0..9 throws IndexOutOfRangeException where the
    /// status column is built.
    /// </summary>
    private static string[] MATCH_STATUS = { "Created", "Guest accepted", "Started", "Finished", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Deleted" };
    /// <summary>
    /// Indexed by JSONMatch.isRated, so only 0 ("Not rated") and 1 ("Rated") have entries.
    /// </summary>
    private static string[] MATCH_IS_RATED = { "Not rated", "Rated" };
    /// <summary>
    /// Same layout as MATCH_STATUS, indexed by JSONApplication.status: for example, status 3 shows
    /// "Denied" and status 9 shows "Deleted".
    /// </summary>
    private static string[] APPLICATION_STATUS = { "Created", "Accepted", "Revoked", "Denied", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Deleted" };

    /// <summary>
    /// Prefabs assigned in the Unity inspector; every section and row on these screens is
    /// instantiated from one of them.
    /// </summary>
    public GameObject webServiceMatchesListLine;
    public GameObject webServiceMatchesListColumn;
    public GameObject webServiceListPrefab;
    public GameObject webServiceLoginPrefab;
    public GameObject webServiceLoggedInPrefab;
    public GameObject webServiceCreateMatchPrefab;
    public GameObject webServiceRegisterPrefab;
    public GameObject webServiceConfirmationPrefab;
    public GameObject webServiceNavigationPrefab;
    public GameObject webServiceRemindPasswordPrefab;
    public GameObject webServiceChangePasswordPrefab;
    public GameObject webServceSearchInputsPrefab;

    private WebService webService;
    private WebServiceInput webServiceInput;
    /// <summary>
    /// Buttons of the current screen keyed by label text; created in SetWebServiceInput and emptied
    /// by RemoveButtons on each Reset.
    /// </summary>
    private Dictionary<string, Button> buttons;
    private InputManager inputManager;
    private Transform confirmationSection;
    private Transform loginSection;
    private Transform registerSection;
    private Transform loggedInSection;
    private Transform navigationSection;
    private Transform listSection;
    private Transform listSectionContent;
    public Transform createMatchSection;
    private Transform remindPasswordSection;
    private Transform changePasswordSection;
    private Transform listNavigationSection;
    private Transform searchSection;
    private Text confirmationText;
    private Text loggedInUserName;
    /// <summary>
    /// Every row made by AddLine, kept so that ClearListLines can destroy them on the next Reset.
    /// </summary>
    private List<GameObject> viewLines;

    /// <summary>
    /// Must run before any screen method: Reset iterates the buttons dictionary created here, and
    /// every handler forwards clicks to webServiceInput.
    /// </summary>
    public void SetWebServiceInput(WebServiceInput webServiceInput_, WebService webService_)
    {
        webServiceInput = webServiceInput_;
        webService = webService_;
        buttons = new Dictionary<string, Button>();
    }

    /// <summary>
    /// Creates the row list that AddLine appends to and ClearListLines walks, so lists can only be
    /// drawn after initialization.
    /// </summary>
    public override void IsInitialized()
    {
        base.IsInitialized();

        viewLines = new List<GameObject>();
    }

    /// <summary>
    /// Leaves the online menus: Reset clears every screen section, then the two sections Reset
    /// keeps across screens are destroyed too. After Unity destroys them, the fields compare equal
    /// to null, so the next Reset recreates them.
    /// </summary>
    public void EnableScenarioPlayerMenu()
    {
        Reset();

        if (confirmationSection != null)
        {
            Destroy(confirmationSection.gameObject);
        }

        if (navigationSection != null)
        {
            Destroy(navigationSection.gameObject);
        }
    }

    /// <summary>
    /// Reset runs first because it removes the old buttons and creates confirmationText; calling
    /// AddButtons with labels still in the dictionary would throw on duplicate keys.
    /// </summary>
    public void EnableWebServiceLoginMenu(string confirmation)
    {
        Reset();

        loginSection = (Instantiate(webServiceLoginPrefab) as GameObject).transform;
        loginSection.SetParent(transform, false);
        webServiceInput.SetInputFieldsLogin(loginSection);

        confirmationText.text = confirmation;

        // Login and Cancel go into the shared navigation section, which Reset keeps between
        // screens and only empties of buttons.
        AddButtons(BUTTONS_LOGIN, navigationSection);

        vM.Display("EnableButton", new object[] { BUTTON_LOGIN });
        vM.Display("EnableButton", new object[] { BUTTON_CANCEL_LOGIN });
    }

    /// <summary>
    /// Shows no section of its own: it only sets the message and issues a WSListMatches request for
    /// the user's own list with finished matches shown, so the screen itself is drawn later through
    /// EnableWebServiceListMatchesMenu.
    /// </summary>
    public void EnableWebServiceLoggedInMenu(string confirmation)
    {
        Reset();

        confirmationText.text = confirmation;
        vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "WSListMatches", new object[] { WebService.LIST_TYPE_MY, WebService.LIST_SHOW_FINISHED, string.Empty, string.Empty, 0}, false, Net.DONT_SEND_OVER_NETWORK, true);
    }

    public void EnableWebServiceRegisterMenu(string confirmation)
    {
        Reset();

        confirmationText.text = confirmation;

        registerSection = (Instantiate(webServiceRegisterPrefab) as GameObject).transform;
        registerSection.SetParent(transform, false);
        webServiceInput.SetInputFieldsRegister(registerSection);

        AddButtons(BUTTONS_REGISTER, navigationSection);

        vM.Display("EnableButton", new object[] { BUTTON_REGISTER });
        vM.Display("EnableButton", new object[] { BUTTON_CANCEL_REGISTRATION });
    }

    public void EnableWebServiceRemindPasswordMenu(string confirmation)
    {
        Reset();

        confirmationText.text = confirmation;

        remindPasswordSection = (Instantiate(webServiceRemindPasswordPrefab) as GameObject).transform;
        remindPasswordSection.SetParent(transform, false);
        webServiceInput.SetInputFieldsRemindPassword(remindPasswordSection);

        AddButtons(BUTTONS_REMIND_PASSWORD, navigationSection);

        vM.Display("EnableButton", new object[] { BUTTON_SEND_NEW_PASSWORD });
        vM.Display("EnableButton", new object[] { BUTTON_CANCEL_SEND_NEW_PASSWORD });
    }

    /// <summary>
    /// Reuses the remind-password prefab and its input-field wiring, and only the button set
    /// differs from the reminder screen.
    /// </summary>
    public void EnableWebServiceResendVerificationMenu(string confirmation)
    {
        Reset();

        confirmationText.text = confirmation;

        remindPasswordSection = (Instantiate(webServiceRemindPasswordPrefab) as GameObject).transform;
        remindPasswordSection.SetParent(transform, false);
        webServiceInput.SetInputFieldsRemindPassword(remindPasswordSection);

        AddButtons(BUTTONS_RESEND_VERIFICATION, navigationSection);

        vM.Display("EnableButton", new object[] { BUTTON_SEND_NEW_PASSWORD });
        vM.Display("EnableButton", new object[] { BUTTON_CANCEL_SEND_NEW_PASSWORD });
    }

    /// <summary>
    /// Unlike the other forms, this screen has three buttons, since choosing a scenario file is a
    /// separate step from submitting the match.
    /// </summary>
    public void EnableWebServiceCreateMatchMenu(string confirmation)
    {
        Reset();

        confirmationText.text = confirmation;

        createMatchSection = (Instantiate(webServiceCreateMatchPrefab) as GameObject).transform;
        createMatchSection.SetParent(transform, false);
        webServiceInput.SetInputFieldsCreateMatch(createMatchSection);

        AddButtons(BUTTONS_CREATE_MATCH, navigationSection);
        // Called after the input fields are bound to the new section, so the reset acts on the
        // fields just instantiated.
        webServiceInput.ResetCreateMatchInput();

        vM.Display("EnableButton", new object[] { BUTTON_CREATE_MATCH });
        vM.Display("EnableButton", new object[] { BUTTON_CANCEL_CREATE_MATCH });
        vM.Display("EnableButton", new object[] { BUTTON_SELECT_SCENARIO });
    }

    /// <summary>
    /// Only the buttons are added here; the screen adds no Display call of its own to enable them.
    /// </summary>
    public void EnableWebServiceChangePasswordMenu(string confirmation)
    {
        Reset();

        confirmationText.text = confirmation;

        changePasswordSection = (Instantiate(webServiceChangePasswordPrefab) as GameObject).transform;
        changePasswordSection.SetParent(transform, false);
        webServiceInput.SetInputFieldsChangePassword(changePasswordSection);

        AddButtons(BUTTONS_CHANGE_PASSWORD, navigationSection);
    }

    /// <summary>
    /// Requires a create-match section to exist (set by EnableWebServiceCreateMatchMenu); it makes
    /// the section active again and writes the chosen file name into the scenario input field.
    /// </summary>
    public void FileSelectedOnline(string filename)
    {
        createMatchSection.gameObject.SetActive(true);
        webServiceInput.inputFieldCreateMatchScenario.text = filename;
    }

    /// <summary>
    /// Draws one match from webService.matchLoaded as label/value rows, then disables the action
    /// buttons that do not apply to the logged-in user's role and the match status. All buttons
    /// start interactable, so the code only ever disables buttons. A button stays usable only if no
    /// rule below disables it.
    /// </summary>
    public void ShowMatch(string confirmation)
    {
        Reset();

        confirmationText.text = confirmation;
        JSONMatch match = webService.matchLoaded;

        AddListSection();
        AddButtons(BUTTONS_SHOW_MATCH, navigationSection);
        
        // Host branch: the host can never join or apply to their own match.
        if (webService.userLoggedIn.id == match.matchHostID)
        {
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_JOIN });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_JOIN_WITH_SYNC });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_APPLY });

            // Hosting needs a match that a guest has accepted or that has started, and every other
            // status disables the three host buttons.
            if (match.status != JSONMatch.MATCH_STATUS_GUEST_ACCEPTED &&
                match.status != JSONMatch.MATCH_STATUS_STARTED)
            {
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_HOST });
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_HOST_AUTOSAVE });
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_HOST_WITH_SYNC });
            }

            // Relies on the numeric order of status values: once any status above GUEST_ACCEPTED
            // is reached, the host can no longer delete the match.
            if (match.status > JSONMatch.MATCH_STATUS_GUEST_ACCEPTED)
            {
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_DELETE });
            }

            // A result can only be submitted while the match is in the started state, for host and
            // guest alike.
            if (match.status != JSONMatch.MATCH_STATUS_STARTED)
            {
                vM.Display("DisableButton", new object[] { BUTTON_SUBMIT_RESULT });
            }
        }
        else
        {
            // Non-host branch: delete, listing applications and hosting belong only to the host.
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_DELETE });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_LIST_APPLICATIONS });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_HOST });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_HOST_AUTOSAVE });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_HOST_WITH_SYNC });

            // A user who is neither host nor guest can only view or apply, so join and submit are
            // all disabled.
            if (webService.userLoggedIn.id != match.matchGuestID)
            {
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_JOIN });
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_JOIN_WITH_SYNC });
                vM.Display("DisableButton", new object[] { BUTTON_SUBMIT_RESULT });
            }
            else
            {
                // The accepted guest may join under the same status rule that lets the host host:
                // guest accepted or started.
                if (match.status != JSONMatch.MATCH_STATUS_GUEST_ACCEPTED &&
                    match.status != JSONMatch.MATCH_STATUS_STARTED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_JOIN });
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_JOIN_WITH_SYNC });
                }

                if (match.status != JSONMatch.MATCH_STATUS_STARTED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SUBMIT_RESULT });
                }
            }
        }

        AddLine(listSectionContent, new string[] { "Match ID", match.id.ToString() }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Scenario", match.scenario.ToString() }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Created", match.dateCreated.ToString() }, LIST_LINE_COLOR);
        // Status text comes from MATCH_STATUS by index, so a status of 9 reads "Deleted" and
        // statuses 4 to 8 read as blank.
        AddLine(listSectionContent, new string[] { "Status", MATCH_STATUS[match.status] }, LIST_LINE_COLOR);
        // A result is shown only for finished matches; result 0 credits the host and any other
        // value credits the guest, so a finished match with result 1 shows "<guest name> won".
        AddLine(listSectionContent, new string[] { "Result", match.status != JSONMatch.MATCH_STATUS_FINISHED ? "-" : (match.result == 0 ? match.hostUserName + " won" : match.guestUserName + " won") },
                LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Is rated", MATCH_IS_RATED[match.isRated] }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Host", match.hostUserName + " [Elo " + match.hostElo + "]" }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Host role", match.hostRole }, LIST_LINE_COLOR);
        
        // A non-null guest name means the guest slot is filled, so applying is disabled for
        // everyone.
        if (match.guestUserName != null)
        {
            AddLine(listSectionContent, new string[] { "Guest", match.guestUserName + " [Elo " + match.guestElo + "]" }, LIST_LINE_COLOR);
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_APPLY });            
        }
        else
        {
            // With no guest yet, an applicationUserID other than -1 shows the open slot as already
            // applied to, and Apply is disabled.
            if (match.applicationUserID != -1)
            {
                AddLine(listSectionContent, new string[] { "Guest", "Open (You have applied)" }, LIST_LINE_COLOR);
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_APPLY });
            }
            else
            {
                // The host sees the raw application count; others see whether they may still
                // apply.
                if (webService.userLoggedIn.id == match.matchHostID)
                {
                    AddLine(listSectionContent, new string[] { "Guest", "Open (" + match.applicationsCount + " applications)" }, LIST_LINE_COLOR);
                }
                else
                {
                    // The limit is 5 applications: with 4 the row reads "Apply NOW", and from 5
                    // upward it reads "Too many applications" and Apply is disabled. The list
                    // screen uses the same threshold for its Guest column.
                    if (match.applicationsCount < 5)
                    {
                        AddLine(listSectionContent, new string[] { "Guest", "Open (Apply NOW)" }, LIST_LINE_COLOR);
                    }
                    else
                    {
                        AddLine(listSectionContent, new string[] { "Guest", "Open (Too many applications)" }, LIST_LINE_COLOR);                        
                        vM.Display("DisableButton", new object[] { BUTTON_SHOW_MATCH_APPLY });
                    }
                }
            }
        }

        AddLine(listSectionContent, new string[] { "Last Save", match.lastSave }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Last Autosave", match.lastAutoSave }, LIST_LINE_COLOR);
    }

    /// <summary>
    /// Draws webService.applicationLoaded and narrows its buttons by role: the match host may
    /// accept or deny, the applicant may revoke, and anyone else can only use Show Match, which no
    /// branch disables.
    /// </summary>
    public void ShowApplication(string confirmation)
    {
        Reset();

        JSONApplication application = webService.applicationLoaded;
        confirmationText.text = confirmation;
        AddListSection();
        AddButtons(BUTTONS_SHOW_APPLICATION, navigationSection);

        // Host branch: the host never revokes, and accepting or denying is possible only while the
        // application is still in the created state.
        if (application.matchHostID == webService.userLoggedIn.id)
        {
            // as Host
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_REVOKE_APPLICATION });

            if (application.status != JSONApplication.APPLICATION_STATUS_CREATED)
            {
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_DENY_APPLICATION });            
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_ACCEPT_APPLICATION });
            }
        }
        else if (application.applicationUserID != webService.userLoggedIn.id)
        {
            // logged in user is neither match host nor application user...
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_REVOKE_APPLICATION });
            // Deny and Accept are disabled here too, together with Revoke just above, leaving only
            // Show Match.
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_DENY_APPLICATION });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_ACCEPT_APPLICATION });
        }
        else
        {
            // Applicant branch: revoking is possible only while the application is still in the
            // created state, and deciding on it is never the applicant's role.
            if (application.status != JSONApplication.APPLICATION_STATUS_CREATED)
            {
                vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_REVOKE_APPLICATION });
            }

            vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_DENY_APPLICATION });
            vM.Display("DisableButton", new object[] { BUTTON_SHOW_APPLICATION_ACCEPT_APPLICATION });
        }

        AddLine(listSectionContent, new string[] { "Match ID", application.matchID.ToString() }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Scenario", application.scenarioName }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Host", application.hostUserName }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Applicant", application.applicationUserName + " [Elo " + application.applicationElo + "]" }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Created", application.dateCreated.ToString() }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Application ID", application.id.ToString() }, LIST_LINE_COLOR);
        AddLine(listSectionContent, new string[] { "Status", APPLICATION_STATUS[application.status] }, LIST_LINE_COLOR);
    }

    /// <summary>
    /// Shows a match list; the welcome header appears only for the user's own list. When matches is
    /// null, no list, search or paging section is added, so the screen shows just the message and,
    /// for the own list, the welcome header.
    /// </summary>
    public void EnableWebServiceListMatchesMenu(string confirmation, string listType, string showFinished, List<JSONMatch> matches)
    {
        Reset();

        confirmationText.text = confirmation;

        if (listType == WebService.LIST_TYPE_MY)
        {
            loggedInSection = (Instantiate(webServiceLoggedInPrefab) as GameObject).transform;
            loggedInSection.SetParent(transform, false);
            // Sibling index 0 places the welcome header above every other section already under
            // this transform.
            loggedInSection.SetSiblingIndex(0);
            loggedInUserName = loggedInSection.GetComponentInChildren<Text>();

            loggedInUserName.text = "Welcome back, " + webService.userLoggedIn.name + " [Elo " + webService.userLoggedIn.elo + "]";
        }

        if (matches != null)
        {
            AddListSection();            
            // Header row first, in the grey headline color, so data rows follow it in the same
            // column order.
            AddLine(listSectionContent, new string[] { "ID", "Scenario", "Host", "Guest", "Is rated", "Status" }, LIST_HEADLINE_COLOR);
            foreach (JSONMatch match in matches)
            {
                // The Guest column shows the guest name if set; otherwise it shows the open state,
                // with the application count below 5 (for example "Open (3 applications)") or
                // "Open (Too many applications)" from 5 upward.
                GameObject lineGO = AddLine(listSectionContent, new string[] { match.id.ToString(),
                                                                        match.scenario, 
                                                                        match.hostUserName + " [Elo " + match.hostElo + "]",
                                                                        match.guestUserName == null ? (match.applicationsCount < 5 ? "Open (" + match.applicationsCount + " applications)" : "Open (Too many applications)") : match.guestUserName,
                                                                        match.isRated == 1 ? "Yes" : "No",
                                                                        MATCH_STATUS[match.status] }, LIST_LINE_COLOR);
                // Adding a Button to the row makes the whole line clickable and opens that match
                // by id.
                Button lineButton = lineGO.AddComponent<Button>();
                // The id is copied into a local so each listener keeps the id of its own row.
                int clickID = match.id;
                lineButton.onClick.AddListener(delegate { webServiceInput.SelectMatch(clickID); });
            }            
            
            if (listType == WebService.LIST_TYPE_MY)
            {
                AddButtons(BUTTONS_LIST_MY_MATCHES, navigationSection);

                // The button for the filter already in force is disabled: when finished matches
                // are shown, "Show finished" is greyed and "Hide finished" stays usable, and the
                // reverse when they are hidden.
                if (showFinished == WebService.LIST_SHOW_FINISHED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_FINISHED });
                }
                else
                {
                    vM.Display("DisableButton", new object[] { BUTTON_HIDE_FINISHED });
                }
            }
            else
            {
                // Any list type other than the user's own gets the search inputs instead of the
                // finished/unfinished toggle.
                AddSearchInputSection(this.transform);
            }            

            AddListNavigation();
        }
    }

    /// <summary>
    /// Builds the search inputs and puts Search and Reset into the prefab's own button container.
    /// The buttons still go into the shared dictionary, so they are removed by the next Reset like
    /// the others.
    /// </summary>
    private void AddSearchInputSection(Transform parentSection)
    {
        searchSection = (Instantiate(webServceSearchInputsPrefab) as GameObject).transform;
        searchSection.SetParent(parentSection, false);
        // Sibling index 1 puts the search inputs directly after the first child of the parent.
        searchSection.SetSiblingIndex(1);

        // Looks up the container by its exact child name in the prefab; renaming that child in the
        // prefab breaks this lookup.
        Transform buttonsSection = searchSection.Find("Search Inputs Section Buttons").transform;
        AddButtons(BUTTONS_SEARCH_MATCHES, buttonsSection);
        webServiceInput.SetInputFieldsSearch(searchSection);
    }

    /// <summary>
    /// Lists applications with one clickable row each that opens the application by id; the filter
    /// buttons depend on webService.mode, and a null list leaves only the message shown.
    /// </summary>
    public void ListApplications(string confirmation, List<JSONApplication> applications)
    {
        Reset();

        confirmationText.text = confirmation;

        if (applications != null)
        {
            AddListSection();
            AddLine(listSectionContent, new string[] { "Match ID", "Scenario", "Host", "Applicant", "Date", "Application ID", "Status" }, LIST_HEADLINE_COLOR);
            foreach (JSONApplication application in applications)
            {
                GameObject lineGO = AddLine(listSectionContent, new string[] { application.matchID.ToString(),
                                                                        application.scenarioName,
                                                                        application.hostUserName,
                                                                        application.applicationUserName + " [Elo " + application.applicationElo + "]",
                                                                        application.dateCreated,
                                                                        application.id.ToString(),
                                                                        APPLICATION_STATUS[application.status] }, LIST_LINE_COLOR);
                Button lineButton = lineGO.AddComponent<Button>();
                int clickID = application.id;
                lineButton.onClick.AddListener(delegate { webServiceInput.SelectApplication(clickID); });
            }

            // Only the MyApplications and MatchApplications modes get filter buttons; any other
            // mode shows the rows and paging alone.
            if (webService.mode == WebServiceMode.MyApplications)
            {
                AddButtons(BUTTONS_LIST_MY_APPLICATIONS, navigationSection);

                // The button of the filter in use (webService.listType) is disabled so it cannot
                // be selected again.
                if (webService.listType == WebService.LIST_TYPE_OPEN)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_OPEN_APPLICATION });
                }
                else if (webService.listType == WebService.LIST_TYPE_ACCEPTED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_ACCEPTED_APPLICATION });
                }
                else if (webService.listType == WebService.LIST_TYPE_DENIED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_DENIED_APPLICATION });
                }
            }
            else if (webService.mode == WebServiceMode.MatchApplications)
            {
                // Match applications use another filter set: open and accepted together, revoked,
                // or denied.
                AddButtons(BUTTONS_LIST_MATCH_APPLICATIONS, navigationSection);

                if (webService.listType == WebService.LIST_TYPE_OPEN_AND_ACCEPTED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_OPEN_AND_ACCEPTED_APPLICATION });
                }
                else if (webService.listType == WebService.LIST_TYPE_REVOKED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_REVOKED_APPLICATION });
                }
                else if (webService.listType == WebService.LIST_TYPE_DENIED)
                {
                    vM.Display("DisableButton", new object[] { BUTTON_SHOW_DENIED_APPLICATION });
                }
            }
            
            AddListNavigation();
        }
    }

    /// <summary>
    /// Adds the four paging buttons in their own section and disables the ones that would leave the
    /// page range 0..GetMaxPages.
    /// </summary>
    private void AddListNavigation()
    {
        listNavigationSection = (Instantiate(webServiceNavigationPrefab) as GameObject).transform;
        listNavigationSection.name = "List Navigation";
        listNavigationSection.SetParent(transform, false);

        AddButtons(BUTTONS_LIST_PAGING, listNavigationSection);

        // Page 0 is the newest page; the highest page number is the oldest page.
        int pageNumber = webService.page;

        // On page 0, Newest and Previous are disabled.
        if (pageNumber == 0)
        {
            vM.Display("DisableButton", new object[] { BUTTON_PAGE_NEWEST });
            vM.Display("DisableButton", new object[] { BUTTON_PAGE_PREVIOUS });                    
        }
        // Both checks run on their own, so with a single page (page 0 and max 0) all four paging
        // buttons end up disabled.
        if (pageNumber == webService.GetMaxPages())
        {
            vM.Display("DisableButton", new object[] { BUTTON_PAGE_OLDEST });
            vM.Display("DisableButton", new object[] { BUTTON_PAGE_NEXT });                    
        }
    }

    /// <summary>
    /// Instantiates one row, tints its Image with the given color and adds one text column per
    /// string, in array order. The row is tracked for cleanup and returned so callers can make it
    /// clickable.
    /// </summary>
    private GameObject AddLine(Transform parentTransform, string[] columns, Color color)
    {
        GameObject gO = Instantiate(webServiceMatchesListLine) as GameObject;
        gO.GetComponent<Image>().color = color;
        gO.transform.SetParent(parentTransform, false);
        // Rows are tracked so ClearListLines can destroy them even if their list section is kept.
        viewLines.Add(gO);

        foreach (string columnValue in columns)
        {
            AddLineColumn(gO.transform, columnValue);
        }

        return gO;
    }

    /// <summary>
    /// Makes one column cell whose Text shows the value; cells are not tracked on their own and go
    /// when their parent row is destroyed.
    /// </summary>
    private void AddLineColumn(Transform parentTransform, string value)
    {
        GameObject line = Instantiate(webServiceMatchesListColumn) as GameObject;
        Text text = line.GetComponent<Text>();
        text.text = value;
        line.transform.SetParent(parentTransform, false);        
    }
    
    /// <summary>
    /// Creates one button per label under the given section, registers it under its label and
    /// routes clicks to webServiceInput.Clicked with that label. A label already in the dictionary
    /// makes Dictionary.Add throw, which is why callers Reset first and why the Cancel labels
    /// differ by trailing spaces.
    /// </summary>
    private void AddButtons(string[] items, Transform section)
    {
        foreach (string item in items)
        {
            GameObject buttonGO = vM.game.CreateButton();
            Button button = buttonGO.GetComponent<Button>();
            buttons.Add(item, button);
            buttonGO.transform.SetParent(section, false);
            buttonGO.GetComponentInChildren<Text>().text = item;
            // The label is copied into a local so each listener keeps the label of its own button.
            string clickItem = item;
            button.onClick.AddListener(delegate { webServiceInput.Clicked(clickItem); });
            
            // The ButtonEventHandler is given the same input object and label as the click
            // listener, so it reports events under the same label.
            ButtonEventHandler bEI = buttonGO.GetComponent<ButtonEventHandler>();
            bEI.Initialize(webServiceInput, clickItem);
        }
    }

    /// <summary>
    /// Creates the scrollable list section and keeps its content transform, the parent that AddLine
    /// rows go under.
    /// </summary>
    private void AddListSection()
    {
        listSection = (Instantiate(webServiceListPrefab) as GameObject).transform;
        listSection.SetParent(transform, false);

        // The rows' parent is found by its path inside the list prefab, so renaming either child
        // in the prefab breaks this lookup.
        listSectionContent = listSection.FindChild("Scroll Rect List/Web Service List Content").transform;
    }

    /// <summary>
    /// Clears the previous screen before a new one is built. Buttons and rows are always removed.
    /// Navigation and confirmation sections are created once and then kept, and every other section
    /// that exists is destroyed. Screen methods rely on confirmationText being set after this call.
    /// </summary>
    private void Reset()
    {
        vM.closeCombatInspector.SetActive(false);
        vM.HideFileExplorer();
        
        // Buttons go first, so the dictionary is empty before the new screen adds labels that may
        // match the old ones.
        RemoveButtons();
        ClearListLines();

        // Created only when missing, for example on first use or after EnableScenarioPlayerMenu
        // destroyed it.
        if (navigationSection == null)
        {
            navigationSection = (Instantiate(webServiceNavigationPrefab) as GameObject).transform;
            navigationSection.SetParent(transform, false);
        }

        // confirmationText is taken from the same object, so it is only valid after this block has
        // run at least once.
        if (confirmationSection == null)
        {
            confirmationSection = (Instantiate(webServiceConfirmationPrefab) as GameObject).transform;
            confirmationSection.SetParent(transform, false);
            confirmationText = confirmationSection.GetComponent<Text>();
        }

        // Every screen-specific section is destroyed here if it exists, so only the sections the
        // new screen creates remain.
        if (loginSection != null)
        {
            Destroy(loginSection.gameObject);
        }

        if (searchSection != null)
        {
            Destroy(searchSection.gameObject);
        }

        if (loggedInSection != null)
        {
            Destroy(loggedInSection.gameObject);
        }

        if (listSection != null)
        {
            Destroy(listSection.gameObject);
        }

        if (listNavigationSection != null)
        {
            Destroy(listNavigationSection.gameObject);
        }

        if (registerSection != null)
        {
            Destroy(registerSection.gameObject);
        }

        if (remindPasswordSection != null)
        {
            Destroy(remindPasswordSection.gameObject);
        }

        if (createMatchSection != null)
        {
            Destroy(createMatchSection.gameObject);
        }

        if (changePasswordSection != null)
        {
            Destroy(changePasswordSection.gameObject);
        }
    }

    /// <summary>
    /// Destroys every row recorded by AddLine.
    /// </summary>
    private void ClearListLines()
    {
        foreach (GameObject line in viewLines)
        {
            Destroy(line);
        }
    }

    /// <summary>
    /// Destroys each button's GameObject, then empties the dictionary so the next AddButtons can
    /// use the same labels as keys.
    /// </summary>
    private void RemoveButtons()
    {
        foreach (KeyValuePair<string, Button> keyValue in buttons)
        {
            Destroy(keyValue.Value.gameObject);
        }
        
        buttons.Clear();
    }

    /// <summary>
    /// Labels not on the current screen are ignored, so a request for a button the screen lacks
    /// does nothing.
    /// </summary>
    public void DisableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable = false;   
        }
    }

    /// <summary>
    /// Same lookup as DisableButton: only an existing label's button becomes interactable again.
    /// </summary>
    public void EnableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable = true;
        }
    }

    #region unused
    /// <summary>
    /// Log output is dropped by both overloads.
    /// </summary>
    public override void Log(string output) { }
    public override void Log(string output, int logType) { }
    #endregion
}
