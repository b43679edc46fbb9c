/*
 * Declares the mode enums and input interfaces. InputManager hands itself to input components and
 * replays Command objects through ww2t.Do. GameInput samples both mouse buttons every frame.
 */
using UnityEngine;

public enum GameMode {
	None,
	MainMenu
}

public enum WW2TMode {
	Undetermined,
	Dialog,
	ScenarioPlayer,
	ScenarioEditor,
	MapEditor,
	Scenario
}

public interface ActionsInterface {
}

public interface InputInterface {
	void SetInputManager(InputManager iM);
	void OnPointerEnter(string item);
	void OnPointerExit(string item);
}

public interface NetSync {
	void SendRequestStartGamePlay(bool thisPlayerWillSync, bool thisPlayerIsHost);
	void SendCommand(string command);
	void SendScenarioHash();
	void SendStartReadingFromLog();
	void SendStopReadingFromLog();
}

public class InputManager {

	public Game game;
	public GameInput gameInput;
	public WW2T ww2t;
	public ConsoleInputNew consoleInput;

	public InputManager(Game game_, GameInput gameInput_, WW2T ww2t_) {
		game = game_;
		gameInput = gameInput_;
		ww2t = ww2t_;
	}

	public void AddInput(InputInterface input) {
		input.SetInputManager(this);
	}

	public void ExecuteCommand(Command c) {
		// Every stored field of the command is passed on unchanged, including the index.
		ww2t.Do(c.index, c.actor, c.action, c.methodParametersOnly, c.isLogged, c.doSendOverNetwork, c.isShownInLog);
	}
}

public class GameInput : MonoBehaviour {

	public bool[] isTouchDown = new bool[2];
	public bool[] wasTouchDown = new bool[2];
	public Vector3[] touchPosition = new Vector3[2];
	public Vector2[] touchPositionDelta = new Vector2[2];

	private void Update() {
		for (int i = 0; i < 2; i++) {
			// Indices 0 and 1 are the primary and secondary mouse buttons; wasTouchDown gets
			// whether the button is held, isTouchDown whether it was pressed this frame.
			wasTouchDown[i] = Input.GetMouseButton(i);
			isTouchDown[i] = Input.GetMouseButtonDown(i);
			// Computed before touchPosition is updated, so it is the movement since the previous
			// frame; on the first frame it equals the whole mouse position.
			touchPositionDelta[i] = Input.mousePosition - touchPosition[i];
			touchPosition[i] = Input.mousePosition;
		}
	}
}
