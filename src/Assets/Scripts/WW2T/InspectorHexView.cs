using System;

public class InspectorHexView : AbstractView {
	private InspectorHexInput inspectorInput;
	public void SetInspectorInput(InspectorHexInput iI){
		this.inspectorInput = iI;
	}
	public void Inspect(Inspection inspection){
		throw new NotImplementedException("issue 5");
	}
}
