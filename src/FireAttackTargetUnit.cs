/*
 * Pairs a targeted Unit with the FPM and DRM built for it.
 */
using UnityEngine;

public class FireAttackTargetUnit {

    public Unit unit;
	public FPM fpm;
    public DRM drm;
	
	public FireAttackTargetUnit(FPM fpm_, DRM drm_, Unit unit_) {
		fpm = fpm_;
        drm = drm_;
        unit = unit_;
	}
}
