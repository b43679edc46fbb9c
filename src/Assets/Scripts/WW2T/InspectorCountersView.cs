using System;

public class InspectorCountersView : AbstractView {
	private InspectorCountersInput inspectorInput;
	public void SetInspectorInput(InspectorCountersInput iI){
		this.inspectorInput = iI;
	}
	public void Inspect(Inspection inspection){
		throw new NotImplementedException("issue 5");
	}
	public void InspectCountersAttacker(Inspection inspection){
		throw new NotImplementedException("issue 5");
	}
	public void InspectCountersDefender(Inspection inspection){
		throw new NotImplementedException("issue 5");
	}
	public void InspectNewNationality(Inspection inspection, string owner){
		throw new NotImplementedException("issue 5");
	}
}
