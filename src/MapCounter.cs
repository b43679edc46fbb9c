/*
 * Base for counters that belong to the map rather than a player. It only adds XmlInclude
 * registrations so that serialized map counters keep their concrete types.
 */
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof (SetupArea))]
[XmlInclude(typeof (ResidualFirepower))]
[XmlInclude(typeof (FireLaneResidualFirepower))]
[XmlInclude(typeof (Smoke))]
public class MapCounter : Counter {

    public MapCounter () : base () {}

    public override void IsInitialized () {
        base.IsInitialized ();
    }
}
