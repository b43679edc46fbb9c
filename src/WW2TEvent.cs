/*
 * Base for game events. It stores whether the event blocks play and which side acted before it,
 * and it offers Display, Block and Free as empty hooks for subclasses. The XmlInclude list lets
 * XmlSerializer write and read these subclasses through the base type.
 */
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(WW2TSniperEvent))]
[XmlInclude(typeof(WW2TRoutEvent))]
[XmlInclude(typeof(WW2TResidualFirepowerEvent))]
[XmlInclude(typeof(WW2TFireLaneResidualFirepowerEvent))]
[XmlInclude(typeof(WW2TSetupSniperEvent))]
[XmlInclude(typeof(WW2TDeclareCCAttacksEvent))]
[XmlInclude(typeof(WW2TInspectScenarioOBEvent))]
[XmlInclude(typeof(WW2TSniperCheckEvent))]
[XmlInclude(typeof(WW2TAssignCCSMCEvent))]
[XmlInclude(typeof(WW2TMFExpenditureInMovementPhaseEvent))]
[XmlInclude(typeof(WW2TFieldPromotionEvent))]
[XmlInclude(typeof(WW2TFireAttackEvent))]
[XmlInclude(typeof(WW2TLLMCEvent))]
[XmlInclude(typeof(WW2TLLTCEvent))]
[XmlInclude(typeof(WW2TRevealUnitEvent))]
[XmlInclude(typeof(WW2TSearchCasualtyEvent))]
[XmlInclude(typeof(WW2TSearchEvent))]
[XmlInclude(typeof(WW2TSetSWCoveredArcEvent))]
[XmlInclude(typeof(WW2TSetupUnitsEvent))]
[XmlInclude(typeof(WW2TWithdrawFromAmbushEvent))]
[XmlInclude(typeof(WW2TAbandonSWEvent))]
[XmlInclude(typeof(WW2TConfirmCapitulationEvent))]
public class WW2TEvent : AbstractFact {

	public bool isBlocking;
	public string previousActor;
	/// <summary>
	/// Not serialized, so a reloaded event starts out undisplayed.
	/// </summary>
	[XmlIgnore]
	public bool hasBeenDisplayed;

	/// <summary>
	/// Named values for the isBlocking constructor argument.
	/// </summary>
	public static bool BLOCKING = true;
	public static bool NON_BLOCKING = false;

	public WW2TEvent() : base() { }
	public WW2TEvent(bool isBlocking_, string previousActor_) : base() {
		isBlocking = isBlocking_;
		previousActor = previousActor_;
	}	

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public virtual void Display() { }
	public virtual void Block() { }
	public virtual void Free() { }
}
