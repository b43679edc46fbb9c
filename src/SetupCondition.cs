/*
 * Holds a turn, a phase and a setup area id. DEFAULT gives turn 0, phase 0 and
 * NO_SETUP_AREA_DEFINED (-1). The resolved area object is not written to XML.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SetupCondition {
	public static int NO_SETUP_AREA_DEFINED = -1;
	public int turn;
	public int phase;
	public int setupAreaID;
	[XmlIgnore]
	public SetupArea setupArea;
	
	public SetupCondition(){}

	public SetupCondition(int turn_, int phase_, int setupAreaID_) {
		turn = turn_;
		phase = phase_;
		setupAreaID = setupAreaID_;
	}

	public static SetupCondition DEFAULT() {
		return new SetupCondition(0, 0, NO_SETUP_AREA_DEFINED);
	}

}
