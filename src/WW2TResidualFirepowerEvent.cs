/// <summary>
/// Resolves any residual firepower at a stored location when displayed. The location is kept as an
/// id and turned back into a Location in IsInitialized. Free restores the previous actor and
/// refreshes the current phase.
/// </summary>
public class WW2TResidualFirepowerEvent : WW2TEvent {

    public int originLocationID;

    private Location location;

    public WW2TResidualFirepowerEvent () {}

    public WW2TResidualFirepowerEvent(bool isBlocking_, string previousActor_, Location originLocation_) :
        base(isBlocking_, previousActor_) {

        originLocationID = originLocation_.id;
    }

    public override void IsInitialized() {
        base.IsInitialized();
        location = ww2t.map.GetLocationByID(originLocationID);
        hasBeenDisplayed = false;
    }

    public override void Free() {
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }
    
    public override void Display() {
        // With no residual firepower at the location nothing is resolved, but the event is still
        // marked displayed.
        if (location.HasResidualFirepower())
            location.GetResidualFirepower().Resolve();
        hasBeenDisplayed = true;
    }



}
