/*
 * Console view that appends each log message as a new line to a UI text; the log-type overload
 * ignores the type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleViewNew : AbstractView {
	public Text consoleText;
	private ConsoleInputNew consoleInput;
	public void SetConsoleInput(ConsoleInputNew cI){
		this.consoleInput = cI;
	}
	public override void Log(string output){
		this.consoleText.text += output + "\n";
	}
	public override void Log(string output, int logType){
		Log(output);
	}
}
