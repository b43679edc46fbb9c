/*
 * Holds per-nationality unit statistics read from an XML chart and answers exact-key lookups.
 * LoadChart reads the whole file into a string and hands it to an XmlSerializer for this type,
 * which fills the three public lists. Each Get method then searches one list with List.Find and
 * returns the first match, or null when none matches, so LoadChart must have run before any
 * lookup.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class NationalCapabilitiesChart : AbstractFact {

    public List<MMCCapability> mmcCapabilities;
    public List<SMCCapability> smcCapabilities;
    public List<SWCapability> swCapabilities;

    public static string NAME = "NationalCapabilitiesChart";

    public NationalCapabilitiesChart () {}

    public override void IsInitialized () {
        vM.Log ("NationalCapabilitiesChart created");
    }

    public static NationalCapabilitiesChart LoadChart (ViewManager vM) {
        vM.Log ("Loading NationalCapabilitiesChart...");
        string xml;
        // The path is the charts directory setting concatenated directly with NAME, so that
        // setting must already end with a directory separator.
        using (StreamReader reader = new StreamReader (Game.CONFIG[Game.CONFIG_DIR_CHARTS] + NAME)) {
            xml = reader.ReadToEnd ();
        }
        NationalCapabilitiesChart chart = (NationalCapabilitiesChart)Game.DeserializeObject (xml, new XmlSerializer (typeof (NationalCapabilitiesChart)));
        vM.Log ("NationalCapabilitiesChart loaded");
        return chart;
    }

    public MMCCapability GetMMCCapability (string nationality, string clazz, string type, string variant) {
        // All four keys use ordinal, case-sensitive string equality; a null argument matches only
        // entries whose field is also null.
        return mmcCapabilities.Find (c => c.nationality == nationality && c.clazz == clazz && c.type == type && c.variant == variant);
    }

    public SMCCapability GetSMCCapability (string nationality, string type, string morale, string leadershipDRM) {
        // Because && short-circuits, the two strings are parsed only for entries whose nationality
        // and type already match; a non-numeric value then throws FormatException, while an empty
        // list returns null without parsing at all.
        return smcCapabilities.Find (c => c.nationality == nationality && c.type == type && c.morale == int.Parse (morale) && c.leadershipDRM == int.Parse (leadershipDRM));
    }

    public SWCapability GetSWCapability (string nationality, string type, string variant) {
        return swCapabilities.Find (c => c.nationality == nationality && c.type == type && c.variant == variant);
    }
}

public class MMCCapability {

    public string nationality;
    public string clazz;
    public string type;
    public string variant;
    public float fp;
    public float range;
    public int morale;
    public int brokenMorale;
    public bool assaultFire;
    public bool sprayingFire;
    public float elr;
    public int smokePlacementExponent;
    public int bpv;
    public int sorting;
}

public class SMCCapability {

    public string nationality;
    public string type;
    public int morale;
    public int brokenMorale;
    public int leadershipDRM;
}

public class SWCapability {

    public string nationality;
    public string type;
    public string variant;
    public float fp;
    public float range;
    public float pp;
    public int rateOfFire;
    public int repairNumber;
    public int breakdownNumber;
    public int removalNumber;
    public int sorting;
}
