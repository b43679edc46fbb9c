using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class WriteLogFileRule : AbstractRule
{
    public WriteLogFileRule()
    {
        priority = 160;
    } //end constructor

    public override void IsInitialized()
    { //called by constructor of Rules class
        base.IsInitialized();
    } //end IsInitialized

    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", "Write Log...");
            // On failure the tooltip keeps the reason Test just set.
            tooltip = "Write Log";
        }
        else
        {
            vM.Display("DisableButton", "Write Log...");
        }
        return result;
    } //end Test_UI

    public override bool Test(string actor)
    {
        // Reset on every call so an earlier failure does not stick.
        canDo = true;
        if (ww2t.ww2tmode != WW2TMode.Scenario)
        {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }
        // When both checks fail, this tooltip replaces the scenario-mode one, so the
        // already-written reason is shown.
        if (ww2t.isLogWrittenToDisk)
        {
            tooltip = Tooltip.TOOLTIP_LOG_IS_WRITTEN;
            canDo = false;
        }

        return canDo;
    } //end test

    public bool Command_WriteLogFile(string actor, string logFileName)
    {
        // Tested again at execution; on failure the tooltip set by Test is logged as the error.
        bool result = Test(actor);
        if (result)
        {
            vM.Log("Writing log file...");
            ww2t.StartLogFile(logFileName);
        }
        else
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        return result;
    } //end Command_WriteLogFile

    public bool Command_AskCanWriteLogFile(string actor, string item)
    {
        // no check here/ always displays but test when executed
        // result not really used/ but true is better than false if not displayed
        vM.Display("ShowToolBarTooltip", tooltip, item);
        return true;
    } //end Command_AskCanWriteLogFile
} //end class
