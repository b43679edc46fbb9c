/// <summary>
/// Records which side controls location loc and whether a dummy unit gave that control.
/// RemoveDummyControl hands control to the other side and passes the change to the map location.
/// </summary>
public class LocControl {

    public int loc;
    public string side;
    public bool byDummyUnit;

    public LocControl() {
    }

    public LocControl(int loc_, string side_) {
        loc = loc_;
        side = side_;
    }

    public void SetControl(string side_, bool byDummyUnit_) {
        side = side_;
        byDummyUnit = byDummyUnit_;
    }

    public void RemoveDummyControl(WW2T ww2t) {
        side = ww2t.scenario.GetOtherSide(side);
        byDummyUnit = false;
        ww2t.map.GetLocationByID(loc).SetControl(side);
    }
}
