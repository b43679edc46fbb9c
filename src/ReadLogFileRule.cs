/*
 * Checks whether a log file may be replayed and starts the replay. It is allowed only in scenario
 * mode and only while the log has not been written to disk. Both checks in Test run, so when both
 * apply the later failure's tooltip wins. Both commands hand the file to the timed reader, and the
 * plain one uses a fixed step of 0.1.
 */
using UnityEngine;

public class ReadLogFileRule: AbstractRule {
	public ReadLogFileRule() {
		priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized ();
	}

	public override bool Test_UI (string actor) {
		bool canReadLogFile = Test(actor);
		
		if (canReadLogFile) {
			vM.Display ("EnableButton", "Read Log...");
            tooltip = "Read Log";
          } else {
			vM.Display ("DisableButton", "Read Log...");
		}
		return canReadLogFile;
	}
	
	public override bool Test(string actor) {
        canDo = true;
        if(ww2t.ww2tmode != WW2TMode.Scenario) {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }
        if(ww2t.isLogWrittenToDisk) {
            tooltip = Tooltip.TOOLTIP_LOG_IS_WRITTEN;
            canDo = false;
        }
		return canDo;
	}

	public bool Command_ReadLogFile (string actor, string logFileName) {
		bool canReadLogFile = Test(actor);
		
		if (canReadLogFile) {
			vM.Log ("Reading log file...");
			ww2t.ReadLogFileTimed (actor, logFileName, "0.1");
		} else {
			vM.Log (tooltip, Game.LOG_TYPE_ERROR);
		}
		return canReadLogFile;
	}
	
	public bool Command_ReadLogFileTimed (string actor, string logFileName, string deltaTime_) {
		bool canReadLogFile = Test(actor);
		
		if (canReadLogFile) {
			vM.Log ("Reading log file...");
			ww2t.ReadLogFileTimed (actor, logFileName, deltaTime_);
		} else {
			vM.Log (tooltip, Game.LOG_TYPE_ERROR);
		}
		return canReadLogFile;
	}
	
	public bool Command_AskCanReadLogFile(string actor, string item) {
		// Shows whatever tooltip the last Test or Test_UI call left.
		vM.Display ("ShowToolBarTooltip", tooltip, item);
		return true;
	}
}
