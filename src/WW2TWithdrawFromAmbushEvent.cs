/*
 * Blocking event in which actor decides whether to withdraw from an ambush at a location. The
 * first Block adds withdraw and don't-withdraw rules to the current phase. Every Block then makes
 * actor the scenario actor and enables the ambush menu only when that actor is the GUI actor. Free
 * removes both rules, unblocks the event, restores previousActor and refreshes the phase. Only the
 * location id is stored, and Display looks the location up on the map each time.
 */
using System.Linq;

using UnityEngine;

public class WW2TWithdrawFromAmbushEvent : WW2TEvent
{	
    /* Params */
	public int locationID;
	/// <summary>
	/// The side making the decision. Block makes it scenario.actor, and Display shows its
	/// nationality.
	/// </summary>
	public string actor;

	/* Private */
	// Rules
	WithdrawFromAmbushRule withdrawFromAmbushRule;
	DontWithdrawFromAmbushRule dontWithdrawFromAmbushRule;
	bool haveRulesBeenAdded;

	/* Constructors */
	public WW2TWithdrawFromAmbushEvent() {}

	public WW2TWithdrawFromAmbushEvent(bool isBlocking_, string previousActor_, string actor_, Location location_) : base(isBlocking_, previousActor_)
	{
        haveRulesBeenAdded = false;
        actor = actor_;
        // location_ must not be null; only its id is stored.
        locationID = location_.id;
	}

	/* Interface Zone */
	public override void IsInitialized()
	{
		base.IsInitialized();
		hasBeenDisplayed = false;
	} /* End IsInitialized */

	public override void Block()
	{
		if (isBlocking) {
			if (!haveRulesBeenAdded) {
				AddRules();
			}

			ww2t.scenario.actor = actor;
			vM.Display("EnableEventWithdrawFromAmbush", ww2t.scenario.actor == ww2t.guiActor);
			vM.Display("ShowActivePlayerColor");
		}
	} /* End Block */

	void AddRules(){
        withdrawFromAmbushRule = new WithdrawFromAmbushRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(withdrawFromAmbushRule);

        dontWithdrawFromAmbushRule = new DontWithdrawFromAmbushRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontWithdrawFromAmbushRule);

        haveRulesBeenAdded = true;
	}

	public override void Free()
	{
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(withdrawFromAmbushRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontWithdrawFromAmbushRule);

        ww2t.scenarioPlayer.UnblockEvent(this);

        // Gives the turn back to the side that was acting when the event was created.
        ww2t.scenario.actor = previousActor;

        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	} /* End Free */


	public override void Display ()
	{
        ViewEvent ev;

        // A non-blocking event shows nothing, but it is still marked as displayed below.
        if (isBlocking) {
			ev = new ViewEvent(ww2t.map.GetLocationByID(locationID));
			ev.AddLine();

			ev.AddValue("Ambush", Color.white);
			ev.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
			ev.AddLine();

		    ev.AddValue("Decide whether to withdraw from Ambush in Loc #" + locationID, Color.yellow);

		    ww2t.game.vM.Display("ShowEventColored", ev, Game.EVENT_RED);
        }

		hasBeenDisplayed = true;
	} /* End Display */
}
