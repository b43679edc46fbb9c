/*
 * Stops writing the scenario log to disk, but only in scenario mode and while a log file is being
 * written. Command_StopLogFile re-checks with Test before calling StopLogFile; otherwise it logs
 * the tooltip as an error.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

[Serializable, XmlType (TypeName = "StopLogFileRule")]
public class StopLogFileRule : AbstractRule
{

    public StopLogFileRule ()
    {
        priority = 160;
    }

    public override void IsInitialized ()
    {
        base.IsInitialized ();
    }

    public override bool Test_UI (string actor)
    {
        bool ret = Test (actor);
        if (ret) {
            vM.Display("EnableButton", "Stop Log");
            tooltip = "Stop Log";
        } else {
            vM.Display ("DisableButton", "Stop Log");
        }
        return ret;
    }

    public override bool Test (string actor)
    {
        canDo = true;

        // only in scenario mode
        if (ww2t.ww2tmode != WW2TMode.Scenario) {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }

        // log must currently be written to disk
        if (! ww2t.isLogWrittenToDisk) {
            tooltip = Tooltip.TOOLTIP_LOG_IS_NOT_WRITTEN;
            canDo = false;
        }

        return canDo;
    }

    public bool Command_StopLogFile (string actor)
    {
        bool stop = Test (actor);
        if (stop) {
            vM.Log ("Stopped writing to log file...");
            ww2t.StopLogFile (actor);
        } else {
            vM.Log (tooltip, Game.LOG_TYPE_ERROR);
        }
        return stop;
    }

    public bool Command_AskCanStopLogFile (string actor, string item)
    {
        // Shows the tooltip left by the last Test without running it again, and always returns
        // true.
        vM.Display("ShowToolBarTooltip", tooltip, item);
        return true;
    }
}
