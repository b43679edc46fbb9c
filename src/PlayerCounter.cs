/*
 * Counter owned by one side, holding its nationality, owner, setup condition and a persisted list
 * of reported events as comma-joined strings. lastReportedEventID counts the events already seen;
 * events beyond it stay unreported until RefreshLastReportedEventID runs. Selection is tracked
 * separately for defender and attacker and forwarded to the view. The position inside a hex is
 * mirrored horizontally for the attacker.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Each class has it's own XMLInclude to enable derived classes, which are eventually stored together in Scenario.
/// Should Counter-derived classes ever return local Storages instead of ww2t-based Lists, a List in Scenario is
/// enough, since List of Counter should be able to store derived classes.
/// </summary>
[XmlInclude( typeof (SupportWeapon) )]
[XmlInclude( typeof (Unit) )]
[XmlInclude( typeof (Sniper) )]
public class PlayerCounter : Counter {

    public string nationality;
    public string owner;

    public SetupCondition setupCondition;
    public List<string> reportedEvents;

    [XmlIgnore]
    public int lastReportedEventID;

    [XmlIgnore]
    public bool isSelectedByAttacker;

    [XmlIgnore]
    public bool isSelectedByDefender;

    public PlayerCounter () : base () {}

    public override void IsInitialized () {
        // A save without the list gets an empty one. Setting lastReportedEventID to the count
        // marks every loaded event as already reported.
        if (reportedEvents == null) {
            reportedEvents = new List<string> ();
        }
        lastReportedEventID = reportedEvents.Count;
        base.IsInitialized();
        

        // Snipers skip the setup-area link; every other counter needs a non-null setupCondition
        // whose setupAreaID resolves to a SetupArea.
        if (!Is (typeof (Sniper))) {
            setupCondition.setupArea = (SetupArea)ww2t.GetCounterByID (setupCondition.setupAreaID);
        }
    }

    public void Select (string actor) {

        // Any actor other than the defender is treated as the attacker.
        if (actor == ww2t.scenario.defender) {
            isSelectedByDefender = true;
        } else {
            isSelectedByAttacker = true;
        }

        vM.Display ("SelectCounter", this, actor);
    }

    public void Deselect (string actor) {

        if (actor == ww2t.scenario.defender) {
            isSelectedByDefender = false;
        } else {
            isSelectedByAttacker = false;
        }

        vM.Display ("DeselectCounter", this, actor);
    }

    public override Vector2 GetPositionInHex () {
        Vector2 positionInHex = Counter.POSITION_IN_HEX[typeof (PlayerCounter).ToString()];
        float xSign = 1;
        // With the base offset (0.195, 0.15), attacker counters sit at x - 0.195 and all others at
        // x + 0.195.
        if (owner == Scenario.SCENARIO_ATTACKER) {
            xSign = -1;
        }

        return new Vector2 (hex.xCenter + positionInHex.x * xSign, hex.yCenter + positionInHex.y);
    }

    public bool IsOffboard () {
        return location.terrain.Is (typeof (Offboard));
    }

    public bool IsOnboard () {
        return !location.terrain.Is (typeof (Offboard));
    }

    public bool IsSetupTurn () {
        // This is true from the setup turn onward, and only for counters owned by the attacker.
        return ww2t.scenario.turn >= setupCondition.turn && owner == ww2t.scenario.attacker;
    }

    public void Report (params object[] parameters) {
        string method = string.Empty;
        foreach (object param in parameters) {
            // Parameters are joined with commas and the trailing comma is trimmed, so Report(5,
            // 12) stores "5,12"; a null parameter becomes an empty field.
            method += param + ",";
        }
        method = method.TrimEnd (',');
        reportedEvents.Add (method);
    }

    public void RefreshLastReportedEventID () {
        lastReportedEventID = reportedEvents.Count;
        Refresh ();
    }
    public bool HasUnreportedEvents () {
        return lastReportedEventID < reportedEvents.Count;
    }
}
