using UnityEngine;
using System.Collections.Generic;

public class ViewEvent
{
    public Transform eventTransform;
    public List<List<DisplayEventValue>> entries;
    public List<Location> locations;


    public ViewEvent()
    {
        entries = new List<List<DisplayEventValue>>();
        locations = new List<Location>();
    }

    public ViewEvent(Location l)
    {
        entries = new List<List<DisplayEventValue>>();
        locations = new List<Location>();
        AddLocation(l);
    }

    // Return line number
    public int AddLine()
    {
        entries.Add(new List<DisplayEventValue>());
        // Lines are indexed from 0, so the first AddLine returns 0.
        return entries.Count - 1;
    }

    // line number, display value and display color
    public void AddValue(int lineIx, string value, Color color)
    {
        // lineIx must come from an earlier AddLine, or the indexer throws.
        entries[lineIx].Add(new DisplayEventValue(value, color));
    }

    // display value and display color, added to the last line
    public void AddValue(string value, Color color)
    {
        // Requires a prior AddLine; with no lines the index is -1 and the list throws.
        entries[entries.Count - 1].Add(new DisplayEventValue(value, color));
    }


    // display value in black, added to the last line
    public void AddValue(string value)
    {
        entries[entries.Count - 1].Add(new DisplayEventValue(value, Color.black));
    }


    public void AddLocation(Location l)
    {
        locations.Add(l);
    }

}
