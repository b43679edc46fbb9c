/*
 * Shows inspected hexes as text: one line per hex with its coordinates, then one line per location
 * with its type, level and terrain type name.
 */
using UnityEngine.UI;

public class InspectorHexView : AbstractView {
	public Text hexText;
	private InspectorHexInput inspectorInput;
	public void SetInspectorInput(InspectorHexInput iI){
		this.inspectorInput = iI;
	}
	public void Inspect(Inspection inspection){
		string text = string.Empty;
		foreach(Hex hex in inspection.hexes){
			text += "Hex " + hex.x + "," + hex.y + "\n";
			foreach(Location location in hex.locations){
				text += location.type + " level " + location.level + ": " + location.terrain.GetType().ToString() + "\n";
			}
		}
		this.hexText.text = text;
	}
}
