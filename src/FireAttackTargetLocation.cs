/*
 * Holds one target location of a fire attack: a location-wide DRM set by SetTEM, and one
 * FireAttackTargetUnit per added unit carrying that unit's own FPM and DRM.
 */
using UnityEngine;
using System.Collections.Generic;


public class FireAttackTargetLocation {

    public Location location;
    public List<FireAttackTargetUnit> units;
	public DRM drm;
    private FireAttackTarget fireAttackTarget;
	
	public FireAttackTargetLocation(Location l, FireAttackTarget fireAttackTarget_) {
        fireAttackTarget = fireAttackTarget_;
		location = l;
		drm = new DRM();
		units = new List<FireAttackTargetUnit>();
	}

    public void AddUnit(Unit u){
        FPM fpm = new FPM();
        // Per-unit DRM, kept separate from the location's drm field.
        DRM drm = new DRM();

        if(u.IsConcealed()) {
            fpm.SetModifier(FPModifier.CONCEALED());
        }
        // FFNAM applies to a non-assaulting unit under First Fire, or to any unit under a thrown
        // DC during the Movement phase.
        if((!u.isAssaulting && (fireAttackTarget.fireAttack.fireAttackType == FireAttackType.FirstFire)) || ((fireAttackTarget.fireAttack.fireAttackType == FireAttackType.ThrownDC) && (fireAttackTarget.fireAttack.ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT))) {
            drm.SetModifier(DRModifier.FFNAM());
        }

        units.Add(new FireAttackTargetUnit(fpm, drm, u));
    }
	
	
	public void SetTEM(float tem) {
		drm.SetModifier(DRModifier.TEM(tem));
	}
}
