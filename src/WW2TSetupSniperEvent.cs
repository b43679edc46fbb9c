/*
 * Blocking setup event in which bySide places its sniper. The first Block adds a place-sniper rule
 * and a commit rule to the current phase. Every Block then makes bySide the scenario actor and
 * enables the setup-sniper menu only when that side is the GUI actor. Free removes both rules and
 * unblocks the event, leaving the actor as Block set it. IsInitialized derives againstSide from
 * bySide and clears the displayed flag.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WW2TSetupSniperEvent : WW2TEvent
{	
	/* Params */

	public string againstSide;
	public string bySide;

	/* Serialized */
    [XmlIgnore]
    public PlaceSniperRule placeSniperRule;

	/* Private */
	// Rules
	CommitSniperPlacementRule commitSniperPlacementRule;

	/// <summary>
	/// Stops a second Block call from adding the two rules to the phase again.
	/// </summary>
	bool haveRulesBeenAdded;

	/* Constructors */
	public WW2TSetupSniperEvent() {}

	public WW2TSetupSniperEvent(bool isBlocking_, string bySide_) : base(isBlocking_, string.Empty)
	{
		bySide = bySide_;
		haveRulesBeenAdded = false;
	} 

	/* Interface Zone */
	public override void IsInitialized()
	{
		base.IsInitialized();

		againstSide = ww2t.scenario.GetOtherSide(bySide);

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
            vM.Display("EnableEventSetupSniperMenu", bySide == ww2t.guiActor);
            vM.Display("ShowActivePlayerColor");
		}
	} /* End Block */

	void AddRules(){
		placeSniperRule = new PlaceSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(placeSniperRule);

        commitSniperPlacementRule = new CommitSniperPlacementRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(commitSniperPlacementRule);

        haveRulesBeenAdded = true;
	}

	public override void Free()
	{
        // The phase is fetched again here, so it must be the same phase AddRules added the rules
        // to.
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(placeSniperRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(commitSniperPlacementRule);

        ww2t.scenarioPlayer.UnblockEvent(this);


	} /* End Free */

	public override void Display ()
	{
        // The view is placed at the location of hex (0,0), because this event has no location of
        // its own.
        ViewEvent ev = new ViewEvent(ww2t.map.GetHex(0,0).GetLocation());

        ev.AddLine();
        ev.AddValue("Place Sniper", Color.white);
        ev.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
        ev.AddLine();

        ev.AddValue("Commit to continue", Color.yellow);
        ww2t.game.vM.Display("ShowEventColored", ev, Game.EVENT_RED);

        hasBeenDisplayed = true;

	} /* End Display */
}
