/*
 * Blocking setup event in which bySide sets up its units. The first Block registers eight rules in
 * the current phase: unit setup, SW assignment, concealment, commit, dummy creation and removal,
 * and SW disassembly and reassembly. Every Block then makes bySide the scenario actor and enables
 * the setup-units menu only when that side is the GUI actor. Free removes the same eight rules and
 * unblocks the event. The base gets an empty previous actor, and Free does not restore
 * scenario.actor as the sniper check and ambush events do.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WW2TSetupUnitsEvent : WW2TEvent
{	
	/* Params */

	public string againstSide;
	public string bySide;

	/* Private */
	// Rules
	SetupUnitRule setupUnitRule;
	SetupAssignSWRule setupAssignSWRule;
	ConcealUnitRule concealUnitRule;
	CommitSetupRule commitSetupRule;
	CreateDummyUnitRule createDummyUnitRule;
	RemoveDummyUnitRule removeDummyUnitRule;
    DisassembleSWRule disassembleSWRule;
    ReassembleSWRule reassembleSWRule;

  	/// <summary>
  	/// Starts false. XmlSerializer ignores private fields, so it is also false on a deserialized
  	/// event, and that event adds its rules on its first Block.
  	/// </summary>
  	bool haveRulesBeenAdded;

	/* Constructors */
	public WW2TSetupUnitsEvent() {}

	public WW2TSetupUnitsEvent(bool isBlocking_, string bySide_) : base(isBlocking_, string.Empty)
	{
		bySide = bySide_;
		haveRulesBeenAdded = false;
	} 

	/* Interface Zone */
	public override void IsInitialized()
	{
		base.IsInitialized();

		// Computed on every initialization and not stored by the constructor, so only bySide has
		// to be set beforehand.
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
            vM.Display("EnableEventSetupUnitsMenu", bySide == ww2t.guiActor);
            vM.Display("ShowActivePlayerColor");
		}
	} /* End Block */

	/// <summary>
	/// Each rule is built with the current phase and this event, then added to that same phase. The
	/// fields keep the references that Free needs to remove them.
	/// </summary>
	void AddRules(){
		setupUnitRule = new SetupUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(setupUnitRule);

        setupAssignSWRule = new SetupAssignSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(setupAssignSWRule);

        concealUnitRule = new ConcealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(concealUnitRule);

        commitSetupRule = new CommitSetupRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(commitSetupRule);

        createDummyUnitRule = new CreateDummyUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(createDummyUnitRule);

        removeDummyUnitRule = new RemoveDummyUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(removeDummyUnitRule);

        disassembleSWRule = new DisassembleSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(disassembleSWRule);

        reassembleSWRule = new ReassembleSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(reassembleSWRule);

        haveRulesBeenAdded = true;                	
	}

	public override void Free()
	{
        // Each rule added in AddRules needs a matching removal here. A rule added there but not
        // removed would stay in the phase after the event ends.
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(setupUnitRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(setupAssignSWRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(concealUnitRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(commitSetupRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(createDummyUnitRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(removeDummyUnitRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(disassembleSWRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(reassembleSWRule);

        ww2t.scenarioPlayer.UnblockEvent(this);

	} /* End Free */

	public override void Display ()
	{
        ViewEvent ev = new ViewEvent(ww2t.map.GetHex(0,0).GetLocation());

        ev.AddLine();
        ev.AddValue("Setup Units", Color.white);
        ev.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
        ev.AddLine();

        ev.AddValue("Commit setup to continue", Color.yellow);
        ww2t.game.vM.Display("ShowEventColored", ev, Game.EVENT_RED);

        // IsInitialized sets this back to false, so a re-initialized event counts as not yet
        // shown.
        hasBeenDisplayed = true;

	} /* End Display */
}
