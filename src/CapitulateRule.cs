/// <summary>
/// Offers the capitulate button whenever the base phase checks pass, and on command queues a
/// blocking capitulation-confirmation event for the acting side.
/// </summary>
public class CapitulateRule : AbstractPhaseRule {

    public CapitulateRule(Phase phase_) : base(phase_) {
        priority = 160;
    }

    override public void IsInitialized() {
        base.IsInitialized();
    }

    override public bool Test_UI(string actor) {
        bool result = Test(actor);
        if (result) {
            vM.Display("EnableButton", new object[] { "Capitulate" });
            tooltip = "Capitulate and lose match (opponent has to confirm)";
        } else {
            vM.Display("DisableButton", new object[] { "Capitulate" });
        }
        return result;
    }

    /// <summary>
    /// No condition beyond the base checks applies.
    /// </summary>
    override public bool Test(string actor) {
        canDo = base.Test(actor);
        return canDo;
    }

    public bool Command_Capitulate(string actor) {
        bool result = Test(actor);
        if (result) {
            // The event carries the actor in both of its side arguments, and its blocking flag
            // holds play until it is handled.
            ww2t.scenario.QueueEvent(new WW2TConfirmCapitulationEvent(WW2TEvent.BLOCKING, actor, actor));
            phase.Test_UI(ww2t.guiActor);
        } else {
            Log();
        }
        return result;
    }

    public bool Command_AskCanCapitulate(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }
}
