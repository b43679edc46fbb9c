/*
 * Holds the infantry fire chart deserialized from the charts directory and answers lookups against
 * it. LoadChart reads the XML, and IsInitialized publishes the instance as ww2t.infantryFireTable.
 * A lookup first picks a firepower column, optionally shifted, and GetResult then clamps the final
 * roll into that column's entries.
 */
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

    /// <summary>
    /// Takes the last column whose fp does not exceed fp. With columns of fp 1, 2, 4, 6 and fp 5,
    /// index 2 is chosen, and a shift of 1 moves it to index 3. A shift past the end stops at the
    /// last column, and -1 (fp below every column) is returned unshifted.
    /// </summary>
    private int GetColumnIndex (float fp, int shiftColumn) {
        int index = columns.FindLastIndex (c => c.fp <= fp);
        return index < 0 ? index : Math.Min (index + shiftColumn, columns.Count - 1);
    }

    public float GetFirepower (float fp, int shiftColumn) {
        int index = GetColumnIndex (fp, shiftColumn);
        return index < 0 ? 0 : columns[index].fp;
    }

    public InfantryFireTableResult GetResult (float fp, float originalDR, float drm, int shiftColumn) {
        InfantryFireTableResult result = new InfantryFireTableResult ();
        result.result = InfantryFireTableResult.NONE;
        result.drm = drm;
        int index = GetColumnIndex (fp, shiftColumn);
        if (index < 0) {
            return result;
        }
        List<InfantryFireTableEntry> entries = columns[index].entries;
        // Clamps originalDR + drm between the column's first and last entry: with entries from 0
        // to 15, a roll of 3 with drm -5 becomes 0.
        float finalDR = Math.Max (entries[0].finalDR, Math.Min (entries[entries.Count - 1].finalDR, originalDR + drm));
        InfantryFireTableEntry entry = entries.Find (e => e.finalDR == finalDR);
        result.result = entry.result;
        result.number = entry.number;
        result.fpIFT = columns[index].fp;
        result.inflictsDMOnAlreadyBrokenUnits = entry.inflictsDMOnAlreadyBrokenUnits;
        return result;
    }

    public static InfantryFireTable LoadChart (ViewManager vM) {
        vM.Log ("Loading InfantryFireTable...");
        string xml;
        // The charts directory setting is joined directly to NAME, so it must end with a path
        // separator.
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
