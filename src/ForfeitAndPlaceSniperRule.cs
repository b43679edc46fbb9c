/*
 * Offers a button that forfeits the Sniper attack and places the Sniper instead, building on the
 * inherited placement rule. Test_UI and Command_ForfeitAndPlaceSniper both run the inherited Test,
 * so the button state and the command agree.
 */
using UnityEngine;

// Forfeit and place Sniper rule.
//
public class ForfeitAndPlaceSniperRule : PlaceSniperRule
{
	// Constructor.
	//
	public ForfeitAndPlaceSniperRule( Phase phase_, WW2TEvent ww2tEvent_) : base( phase_, ww2tEvent_)
	{
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}

	// User Interface support functions.
	//
	public override bool Test_UI( string actor)
	{
		bool result = Test( actor);

		if( result) 
		{ 
			vM.Display( "EnableButton", new object[] { "Forfeit & Place\nSniper"});
			tooltip = "Forfeit Sniper Attack and place Sniper on one of the highlighted hexes";
		}
		else
			vM.Display( "DisableButton", new object[] { "Forfeit & Place\nSniper"});

		return result;
	}

	// Run commands for this rule.
	//
	public bool Command_ForfeitAndPlaceSniper( string actor)
	{
		bool result = Test( actor);

		if( result)
		{
			// Test is run again just above, so the command never acts on a stale button state. The
			// event reads sniper.location after Place, so it reports the new hex.
			sniper.Place( hex.GetLocation());

			ViewEvent e = new ViewEvent( sniper.location);
			e.AddLine();
			e.AddValue( "Sniper forfeited and placed");
			e.AddValue( ww2t.scenario.GetNationalityBySide( sniper.owner), Color.blue);
			e.AddLine();
			e.AddValue( "To Hex " + sniper.location.hex.x +"," + sniper.location.hex.y);
			vM.Display( "ShowEvent", new object[] { e});
			vM.Log( "Sniper Attack forfeited and Sniper placed");

			// Only a successful command frees the event; a failed test just logs and leaves it
			// pending.
			ww2tEvent.Free();
		}
		else
		{
			Log();
		}

		return result;
	}

	// Additional rule commands.
	//
    public override void Remove()
    {
        // Target hexes are cleared for both sides before the base cleanup runs.
        ClearTargetHexes( ww2t.scenario.attacker);
        ClearTargetHexes( ww2t.scenario.defender);
        base.Remove();
    }

	// Was "ask" commands for the GUI
	//
	public bool Command_AskCanForfeitAndPlaceSniper( string actor, string item)
	{
		ShowTooltip( actor, item);
		return true;
	} // end Command_AskCanForfeitAndPlaceSniper()
};
