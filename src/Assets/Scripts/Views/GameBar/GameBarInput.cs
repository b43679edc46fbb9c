using System;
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

  void AskCan(string action, string item) {
    this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCan" + action, new object[] { item }, false, Net.DONT_SEND_OVER_NETWORK, false);
  }

  public void OnPointerExit(string item) {
    this.iM.ww2t.game.vM.Display("HideTooltip");
  }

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
      default:
        throw new NotImplementedException("issue 4");
    }

    this.iM.ww2t.game.vM.Display("HideTooltip");
  }
}
