/*
 * Turns game bar button events into engine and GUI commands. Hovering a button whose action can be
 * refused sends an "AskCan…" query to the GUI actor, and leaving any button hides the tooltip. A
 * click dispatches on the button constant. Most cases issue a command through ww2t.Do, some open
 * editors or menus directly, and a few go through small helpers that fill fixed argument lists.
 * SetInputManager has to run before any pointer or click event, because every handler reaches the
 * engine through the stored InputManager.
 */
using UnityEngine;

public class GameBarInput : MonoBehaviour, InputInterface {

  InputManager iM;
  GameBarView gameBarView;

  public void SetInputManager(InputManager iM_) {
    this.iM = iM_;
  }

  public void SetGameBarView(GameBarView gV) {
    this.gameBarView = gV;
  }

  /// <summary>
  /// Only the buttons listed here ask whether their action is allowed; hovering any other button
  /// sends nothing.
  /// </summary>
  public void OnPointerEnter(string item) {
    switch (item) {
      case GameBarView.BUTTON_SWITCH_PLAYER:
        AskCan("SwitchPlayer", item);
        break;
      case GameBarView.BUTTON_EXIT_PLAY:
        AskCan("ExitPlay", item);
        break;
      case GameBarView.BUTTON_READ_LOG:
        AskCan("ReadLogFile", item);
        break;
      case GameBarView.BUTTON_WRITE_LOG:
        AskCan("WriteLogFile", item);
        break;
      case GameBarView.BUTTON_STOP_LOG:
        AskCan("StopLogFile", item);
        break;
      case GameBarView.BUTTON_SAVE_MATCH:
        AskCan("SaveMatch", item);
        break;
      case GameBarView.BUTTON_SAVE_MATCH_AS:
        AskCan("SaveMatchAs", item);
        break;
      case GameBarView.BUTTON_RECONNECT:
        AskCan("Reconnect", item);
        break;
    }
  }

  /// <summary>
  /// Prefixes the action with "AskCan", so hovering the save button sends "AskCanSaveMatch" with
  /// the button constant as its only argument. The command is not logged, not sent over the network
  /// and not shown in the log.
  /// </summary>
  void AskCan(string action, string item) {
    this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCan" + action, new object[] { item }, false, Net.DONT_SEND_OVER_NETWORK, false);
  }

  /// <summary>
  /// syncWithMaster arrives as the text "true" or "false" rather than a bool and goes out as the
  /// fifth argument after the client role. The command is shown in the log but is not logged or
  /// sent over the network.
  /// </summary>
  void PlayLANClient(string syncWithMaster) {
    this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "PlayLANClientOrMaster", new object[] { string.Empty, ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT, string.Empty, "false", syncWithMaster }, false, Net.DONT_SEND_OVER_NETWORK, true);
  }

  /// <summary>
  /// The explorer is shown before the menu is displayed; directory is a key into Game.CONFIG, and
  /// the menu receives the configured path.
  /// </summary>
  void ShowFileExplorer(string menu, string directory) {
    this.iM.ww2t.game.vM.ShowFileExplorer();
    this.iM.ww2t.game.vM.Display(menu, Game.CONFIG[directory]);
  }

  /// <summary>
  /// Both match lists go through here with the same fixed arguments after listType, so only the
  /// list type differs between them.
  /// </summary>
  void ListMatches(string listType) {
    this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "WSListMatches", new object[] { listType, WebService.LIST_SHOW_FINISHED, string.Empty, string.Empty, 0 }, false, Net.DONT_SEND_OVER_NETWORK, true);
  }

  public void OnPointerExit(string item) {
    this.iM.ww2t.game.vM.Display("HideTooltip");
  }

  /// <summary>
  /// An unknown item matches no case but still reaches the tooltip hide at the end.
  /// </summary>
  public void Clicked(string item) {
    switch (item) {
      case GameBarView.BUTTON_PLAY_HOTSEAT:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "PlayHotseat");
        break;
      case GameBarView.BUTTON_PLAY_LAN_MASTER:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "PlayLANMaster");
        break;
      case GameBarView.BUTTON_PLAY_ONLINE:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "PlayOnline");
        break;
      case GameBarView.BUTTON_SELECT_SCENARIO:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SelectScenario");
        break;
      case GameBarView.BUTTON_SAVE_SCENARIO:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SaveScenario");
        break;
      case GameBarView.BUTTON_CLOSE_SCENARIO:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CloseScenario");
        break;
      case GameBarView.BUTTON_LOGOUT:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "WSLogout", default(object[]), false, Net.DONT_SEND_OVER_NETWORK, true);
        break;
      case GameBarView.BUTTON_SWITCH_PLAYER:
        // Unlike the other GUI actor commands, this one passes WW2T.DONT_INCREASE_COMMAND_INDEX as
        // the command index.
        this.iM.ww2t.Do(WW2T.DONT_INCREASE_COMMAND_INDEX, this.iM.ww2t.guiActor, "SwitchPlayer", default(object[]), false, false, true);
        break;
      case GameBarView.BUTTON_EXIT_PLAY:
        this.iM.ww2t.Do(iM.ww2t.guiActor, "ExitPlay", default(object[]), false, Net.DONT_SEND_OVER_NETWORK, true);
        break;
      case GameBarView.BUTTON_SAVE_MATCH:
        this.iM.ww2t.Do(iM.ww2t.guiActor, "SaveMatch", default(object[]), false, Net.DONT_SEND_OVER_NETWORK, true);
        break;
      case GameBarView.BUTTON_STOP_LOG:
        this.iM.ww2t.Do(iM.ww2t.guiActor, "StopLogFile", default(object[]), false, Net.DONT_SEND_OVER_NETWORK, true);
        break;
      case GameBarView.BUTTON_RECONNECT:
        this.iM.ww2t.Do(iM.ww2t.guiActor, "Reconnect", default(object[]), false, Net.DONT_SEND_OVER_NETWORK, true);
        break;
      case GameBarView.BUTTON_EXIT_GAME:
        Application.Quit();
        break;
      case GameBarView.BUTTON_PLAY_GAME:
        this.iM.ww2t.OpenScenarioPlayer();
        break;
      case GameBarView.BUTTON_EDIT_SCENARIO:
        this.iM.ww2t.OpenScenarioEditor();
        break;
      case GameBarView.BUTTON_EXIT_SCENARIO_EDITOR:
        this.iM.ww2t.CloseScenarioEditor();
        break;
      case GameBarView.BUTTON_EDIT_MAP:
        this.iM.ww2t.OpenMapEditor();
        break;
      case GameBarView.BUTTON_ABOUT:
        ViewManager vM = this.iM.ww2t.game.vM;
        // The dialog has a single Ok button whose callback is the view manager's CancelDialog, so
        // pressing it closes the dialog.
        vM.ShowDialog(GameBarView.BUTTON_ABOUT, "WW2T " + Game.VERSION, new string[] { "Ok" }, new ViewManager.DialogCallbackDelegate[] { vM.CancelDialog });
        break;
      case GameBarView.BUTTON_PLAY_LAN_CLIENT:
        PlayLANClient("false");
        break;
      case GameBarView.BUTTON_PLAY_LAN_CLIENT_SYNC_WITH_MASTER:
        PlayLANClient("true");
        break;
      case GameBarView.BUTTON_READ_LOG:
        ShowFileExplorer("EnableLogLoadMenu", Game.CONFIG_DIR_LOG);
        break;
      case GameBarView.BUTTON_WRITE_LOG:
        ShowFileExplorer("EnableLogWriteMenu", Game.CONFIG_DIR_LOG);
        break;
      case GameBarView.BUTTON_SAVE_MATCH_AS:
        ShowFileExplorer("EnableSaveMatchAsMenu", Game.CONFIG_DIR_MATCHES);
        break;
      case GameBarView.BUTTON_REGISTER_NEW_USER:
        this.iM.ww2t.game.vM.Display("EnableWebServiceRegisterMenu", string.Empty);
        break;
      case GameBarView.BUTTON_REMIND_PASSWORD:
        this.iM.ww2t.game.vM.Display("EnableWebServiceRemindPasswordMenu", string.Empty);
        break;
      case GameBarView.BUTTON_RESEND_VERIFICATION:
        this.iM.ww2t.game.vM.Display("EnableWebServiceResendVerificationMenu", string.Empty);
        break;
      case GameBarView.BUTTON_CHANGE_PASSWORD:
        this.iM.ww2t.game.vM.Display("EnableWebServiceChangePasswordMenu", string.Empty);
        break;
      case GameBarView.BUTTON_CREATE_MATCH:
        this.iM.ww2t.game.vM.Display("EnableWebServiceCreateMatchMenu", string.Empty);
        break;
      case GameBarView.BUTTON_LIST_MY_MATCHES:
        ListMatches(WebService.LIST_TYPE_MY);
        break;
      case GameBarView.BUTTON_LIST_NEW_MATCHES:
        ListMatches(WebService.LIST_TYPE_NEW);
        break;
      case GameBarView.BUTTON_LIST_MY_APPLICATIONS:
        this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "WSListApplications", new object[] { WebService.LIST_TYPE_OPEN_AND_ACCEPTED, 0 }, false, Net.DONT_SEND_OVER_NETWORK, true);
        break;
    }

    // Runs after every click, whichever case matched, so a tooltip shown on hover does not stay up
    // once the button has acted.
    this.iM.ww2t.game.vM.Display("HideTooltip");
  }
}
