/*
 * Holds two sniper events and the probe that triggers a sniper attack. WW2TSniperCheckEvent makes
 * bySide the actor at a location and offers check and don't-check rules. WW2TSniperEvent reports
 * an attack dr. Only when it is blocking does it add the forfeit-and-place and target rules for
 * the side that owns the sniper. Probe compares a DR against the opposing side's SAN during the
 * four fire and movement phases and queues a WW2TSniperEvent at the front of the scenario queue.
 * Both events restore the previous actor and refresh the phase when freed.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WW2TSniperCheckEvent : WW2TEvent
{	
	/* Params */
	public int locationID;
	public string againstSide;
	public string bySide;

	/* Serialized */
	[XmlIgnore]
	public Location location;

	/* Private */
    // Rules
    DontCheckSniperRule dontCheckSniperRule;
    CheckSniperRule checkSniperRule;
	bool haveRulesBeenAdded;

	/* Constructors */
	public WW2TSniperCheckEvent() {}

	public WW2TSniperCheckEvent(bool isBlocking_, string bySide_, Location location_, string previousActor_) : base(isBlocking_, previousActor_)
	{
        // location_ must not be null. Only its id is kept, and IsInitialized looks the Location up
        // again on the map.
        locationID = location_.id;
		bySide     = bySide_;
        haveRulesBeenAdded = false;
	}

	/* Interface Zone */
	public override void IsInitialized()
	{
		base.IsInitialized();
		againstSide = ww2t.scenario.GetOtherSide(bySide);

		location    = ww2t.map.GetLocationByID(locationID);

		hasBeenDisplayed = false;
	} /* End IsInitialized */

	public override void Block()
	{
		if (isBlocking) 
		{
			if (!haveRulesBeenAdded) {
				AddRules();
			}

            ww2t.scenario.actor = bySide;
            vM.Display("EnableEventSniperCheckMenu", bySide == ww2t.guiActor);
            vM.Display("ShowActivePlayerColor");
		}
	} /* End Block */

	void AddRules(){
		dontCheckSniperRule = new DontCheckSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontCheckSniperRule);

        checkSniperRule = new CheckSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(checkSniperRule);

        haveRulesBeenAdded = true;
	}

	public override void Free()
	{
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontCheckSniperRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(checkSniperRule);

        ww2t.scenarioPlayer.UnblockEvent(this);

        // Gives control back to the actor that was acting when the event was created, undoing the
        // switch made in Block.
        ww2t.scenario.actor = previousActor;

        // Refresh runs after the rules are removed and the actor is restored, so the phase is
        // refreshed in its state after the event.
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	} /* End Free */


	public override void Display ()
	{
        string nationalityName = ww2t.scenario.GetNationalityBySide(bySide);

        ViewEvent ev = new ViewEvent(location);

        ev.AddLine();
        ev.AddValue("Sniper Check Request", Color.white);
        ev.AddValue("for " + nationalityName, Color.cyan);
        ev.AddLine();
        // The location is shown by its numeric id.
        ev.AddValue("Location #" + locationID, Color.yellow);
        ev.AddLine();

        ww2t.game.vM.Display("ShowEventColored", ev, Game.EVENT_RED);

        hasBeenDisplayed = true;


	} /* End Display */
}

public class WW2TSniperEvent : WW2TEvent
{	
    /* Params */
	public int dr;
    public int locationID;
    public string againstSide;
    public string bySide;

	/* Private */
	// Rules
	ForfeitAndPlaceSniperRule forfeitAndPlaceSniperRule;
	TargetSniperRule targetSniperRule;
	bool haveRulesBeenAdded;

	/* Constructors */
	public WW2TSniperEvent() {}

	public WW2TSniperEvent(bool isBlocking_, int dr_, Location location_, string againstSide_, string previousActor_) : base(isBlocking_, previousActor_)
	{
		dr = dr_;
        locationID = location_.id;
		againstSide = againstSide_;

        haveRulesBeenAdded = false;
	}

	/* Interface Zone */
	public override void IsInitialized()
	{
		base.IsInitialized();
		// This is the reverse of the check event: againstSide is given, and bySide, the owner of
		// the sniper, is computed from it.
		bySide = ww2t.scenario.GetOtherSide(againstSide);
		hasBeenDisplayed = false;
	} /* End IsInitialized */

	public override void Block()
	{
		// A non-blocking event, which is an ineffective attack, adds no rules and leaves the actor
		// unchanged.
		if (isBlocking)
		{
			if (!haveRulesBeenAdded) {
				AddRules();
			}

			ww2t.scenario.actor = bySide;
            vM.Display("EnableEventSniperMenu", bySide == ww2t.guiActor);
            vM.Display("ShowActivePlayerColor");
		}
	} /* End Block */

	void AddRules(){
		forfeitAndPlaceSniperRule = new ForfeitAndPlaceSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(forfeitAndPlaceSniperRule);

        targetSniperRule = new TargetSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(targetSniperRule);

        haveRulesBeenAdded = true;
	}

	public override void Free()
	{
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(forfeitAndPlaceSniperRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(targetSniperRule);

        ww2t.scenarioPlayer.UnblockEvent(this);

        // Undoes the switch to bySide made in Block. For a non-blocking event this sets the actor
        // that was already in place when Probe ran.
        ww2t.scenario.actor = previousActor;

        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	} /* End Free */

	public override void Display ()
	{
        ViewEvent ev;

        if (isBlocking) {
            ev = new ViewEvent(ww2t.map.GetLocationByID(locationID));
            ev.AddLine();

            ev.AddValue("Effective Sniper Attack", Color.white);
            ev.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
            ev.AddLine();
        
            // Probe only makes blocking events from a dr of 1 or 2, so every dr other than 1 here
            // gets the dr 2 result line.
            if (dr == 1) {
                ev.AddValue("Kills SMC, Sniper; breaks MMC; inflicts DM", Color.yellow);
            } else {
                ev.AddValue("Wounds SMC; pins MMC, Sniper; inflicts DM", Color.yellow);
            }
            
            ev.AddLine();
            ev.AddValue("Sniper Attack dr " + dr, Color.white);

            ww2t.game.vM.Display("ShowEventColored", ev, Game.EVENT_RED);
        } 

        else {
            // An ineffective attack is shown through plain ShowEvent, with no colour code and no
            // effects line.
            ev = new ViewEvent(ww2t.map.GetLocationByID(locationID));
            ev.AddLine();

            ev.AddValue("Ineffective Sniper Attack", Color.red);
            ev.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.blue);
            ev.AddLine();
            ev.AddLine();
            ev.AddValue("Sniper Attack dr " + dr);

            ww2t.game.vM.Display("ShowEvent", ev);
        }

        hasBeenDisplayed = true;
	} /* End Display */


    /// <summary>
    /// Checks whether a DR against againstSide triggers the other side's sniper. It fires when
    /// againstSide is the defender and the DR equals sanAttacker, or againstSide is the attacker
    /// and the DR equals sanDefender, and in both cases that SAN must be at least 2. For example,
    /// with sanAttacker 4, a DR of 4 against the defender triggers, while a sanAttacker of 1 never
    /// does. A pinned sniper only logs. Otherwise one die is rolled: 1 or 2 queues a blocking
    /// event, and 3 or more queues a non-blocking one.
    /// </summary>
    public static void Probe(WW2T ww2t, string againstSide, int originalDR, Location location)
    {
        // Sniper is active...
        if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE    ||
            ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT     ||
            ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE   ||
            ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE) {

            bool checkForSniper = false;

            // The side that owns the sniper, opposite the side being fired on.
            string side = ww2t.scenario.GetOtherSide(againstSide);

            Sniper sniper = ww2t.scenario.GetSniper(side);

            if (againstSide == Scenario.SCENARIO_DEFENDER &&
                originalDR == ww2t.scenario.sanAttacker &&
                ww2t.scenario.sanAttacker >= 2) {
                    checkForSniper = true;
            }

            else if (againstSide == Scenario.SCENARIO_ATTACKER &&
                originalDR == ww2t.scenario.sanDefender &&
                ww2t.scenario.sanDefender >= 2) {
                    checkForSniper = true;
            }            

            if (checkForSniper) {
                if (sniper.isPinned) {
                    ww2t.game.vM.Log("DR equal SAN number but Sniper is pinned");
                } 

                else {
                    int dr = ww2t.dice.Roll(1).sum;

                    if (dr <=2) {
                        // Queued first, so this event comes before events that are already
                        // waiting. The current actor is passed as previousActor so Free can give
                        // control back.
                        ww2t.scenario.QueueEventFirst(new WW2TSniperEvent(WW2TEvent.BLOCKING, dr, location, againstSide, ww2t.scenario.actor));
                    }

                    else {
                        ww2t.scenario.QueueEventFirst(new WW2TSniperEvent(WW2TEvent.NON_BLOCKING, dr, location, againstSide, ww2t.scenario.actor));
                    }
                }
            }
        }

    } /* End Probe */



}
