/// <summary>
/// Lists the kinds of fire attack, including the thrown and placed DC variants.
/// </summary>
public enum FireAttackType {
	PrepFire,
	FirstFire,
	FinalFire,
	AdvancingFire,
	ThrownDC,
	ThrownDCResponse,
	PlacedDC
}
