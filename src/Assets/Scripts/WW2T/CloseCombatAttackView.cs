using System;

public class CloseCombatAttackView : AbstractView {
	private CloseCombatAttackInput inspectorInput;
	public void SetInput(CloseCombatAttackInput aI){
		this.inspectorInput = aI;
	}
	public void InspectCloseCombat(string guiActor, string side){
		throw new NotImplementedException("issue 11");
	}
	public void RefreshCCView(Location location){
		throw new NotImplementedException("issue 11");
	}
}
