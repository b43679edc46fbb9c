using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

public class InfantryFireTable : AbstractFact {

    public static string NAME = "InfantryFireTable";

    public List<InfantryFireTableColumn> columns;

    public InfantryFireTable () {}

    public override void IsInitialized () {
        ww2t.infantryFireTable = this;
        vM.Log ("InfantryFireTable created");
    }

    public void UnloadChart () {
        vM.Log ("InfantryFireTable unloaded");
    }

    public float GetFirepower (float fp, int shiftColumn) {
        throw new NotImplementedException ("issue 8");
    }

    public InfantryFireTableResult GetResult (float fp, float originalDR, float drm, int shiftColumn) {
        throw new NotImplementedException ("issue 8");
    }

    public static InfantryFireTable LoadChart (ViewManager vM) {
        vM.Log ("Loading InfantryFireTable...");
        string xml;
        using (StreamReader reader = new StreamReader (Game.CONFIG[Game.CONFIG_DIR_CHARTS] + NAME)) {
            xml = reader.ReadToEnd ();
        }
        InfantryFireTable infantryFireTable = (InfantryFireTable)Game.DeserializeObject (xml, new XmlSerializer (typeof (InfantryFireTable)));
        vM.Log ("InfantryFireTable loaded");
        return infantryFireTable;
    }
}

public class InfantryFireTableColumn {

    public float fp;
    public List<InfantryFireTableEntry> entries;
}

public class InfantryFireTableEntry {

    public int finalDR;
    public string result;
    public int number;
    public bool inflictsDMOnAlreadyBrokenUnits;
}
