/*
 * Abstract pass/fail victory test over the game state; XmlInclude lets XML serialization handle
 * its control-locations subclass.
 */
using System.Xml.Serialization;

[XmlInclude(typeof(VictoryConditionControlLocations))]
public abstract class AVictoryConditionBool {

	public abstract bool Test(WW2T ww2t);
}
