/*
 * Describes the covered arc of a support weapon: a set of locations, a facing, the hexes the arc
 * spans and whether every covered location lies inside it. The constructor infers the facing from
 * the chosen locations and checks them. After loading, Initialize rebuilds the locations and hexes
 * from the saved ids, and Turn rotates the facing and checks again. Only the location ids, facing
 * and validity flag are written to XML.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class SWCoveredArc {
	[XmlIgnore]
	public List<Location> coveredLocations;
	public List<int> coveredLocationIDs;
	public CADirection direction;
	[XmlIgnore]
	public List<Hex> hexes;
	[XmlIgnore]
	public SupportWeapon sw;
	WW2T ww2t;
	public bool isValid;
	/// <summary>
	/// The greatest hex distance from the weapon to any covered location; it is 0 when all of them
	/// are in the weapon's hex.
	/// </summary>
	int length;

	public SWCoveredArc () {}

	public SWCoveredArc (List<Location> coveredLocations_, SupportWeapon sw_, WW2T ww2t_) {
		coveredLocationIDs = new List<int>();
		sw = sw_;
		ww2t = ww2t_;
		coveredLocations = coveredLocations_;
		bool isUp = false;
		bool isDown = false;
		// Only a location in the weapon's own hex can set a vertical facing, and the first such
		// location decides and ends the scan. Any other arc starts facing North.
		foreach (Location l in coveredLocations) {
			coveredLocationIDs.Add(l.id);
			if (l.hex == sw.hex) {
				if (l.GetStairwellDownLocation() == sw.location || l.level > sw.location.level) {
					isUp = true;
					break;
				}
				else if (l.GetStairwellUpLocation() == sw.location || l.level < sw.location.level) {
					isDown = true;
					break;
				}
			}
		}
		if (isUp) {
			direction = CADirection.Up;
		}
		else if (isDown) {
			direction = CADirection.Down;
		}
		else {
			direction = CADirection.North;
		}
		DetermineLength();
		DetermineHexes();
		// isValid ends false if any location fails. With no covered locations it keeps its
		// previous value, which is false for a new arc.
		foreach (Location l in coveredLocations) {
			isValid = IsValid(l);
			if (!isValid) break;
		}
	}

	public void Initialize (WW2T ww2t_, SupportWeapon sw_) {
		ww2t = ww2t_;
		sw = sw_;
		coveredLocations = new List<Location>();
		hexes = new List<Hex>();
		foreach (int lID in coveredLocationIDs){
			Location l = ww2t.map.GetLocationByID(lID);
			coveredLocations.Add(l);
		}
		DetermineLength();
		DetermineHexes();
	}

	public void Turn (string actor, string dir) {
		// The arc is hidden before the facing and hexes change and shown again afterwards, so the
		// view draws the updated wedge.
		ww2t.game.vM.Display("HideTurnCoveredArc", new object[] {actor, this});
		if (dir == "cw") {
			direction = (CADirection) Map.TurnDirectionCW((Direction) direction);
		}
		else {
			direction = (CADirection) Map.TurnDirectionCCW((Direction) direction);
		}
		DetermineHexes();
		foreach (Location l in coveredLocations) {
			isValid = IsValid(l);
			if (!isValid) break;
		}
		ww2t.game.vM.Display("ShowCoveredArc", new object[] {actor, this});
	}
	
	void DetermineLength () {
		length = 0;
		foreach (Location l in coveredLocations) {
			int nHexTargetLocation = (int) sw.location.hex.DistanceFrom(l.hex);
			length = Mathf.Max(length, nHexTargetLocation);
		}
	}

	void DetermineHexes () {
		hexes = new List<Hex>();
		// The weapon's hex is always included; a vertical arc contains only that hex.
		hexes.Add(sw.hex);
		if (direction != CADirection.Up && direction != CADirection.Down) {
			HexCubeCoord cC = sw.hex.cubeCoord;
			HexCubeCoord cCCD = HexCubeCoord.CUBE_DIRECTIONS[(int) direction];
			HexCubeCoord cCCDCW = HexCubeCoord.CUBE_DIRECTIONS[(int) Map.TurnDirectionCW((Direction) direction)];
			// Fills a wedge. Step i moves along the clockwise neighbour of the facing, then j
			// steps along the facing up to length - i. With length 2 the rows hold 3, 2 and 1
			// hexes, 6 distinct hexes in all. Hexes off the map are skipped, and an off-map row
			// start skips its whole row.
			for (int i = 0; i <= length; i++) {
				HexCubeCoord cCAdd = HexCubeCoord.ADD(cC, HexCubeCoord.SCALE(cCCDCW, i));
				Hex h = ww2t.map.GetHexByCubeCoord(cCAdd);
				if (h != null) {
					hexes.Add(h);
					for (int j = 1; j <= length - i; j++) {
						HexCubeCoord cCAdd2 = HexCubeCoord.ADD(cCAdd, HexCubeCoord.SCALE(cCCD, j));
						Hex h2 =  ww2t.map.GetHexByCubeCoord(cCAdd2);
						if (h2 != null) {
							hexes.Add(h2);
						}
					}
				}
			}
		}
	}

	public bool IsValid (Location l) {
		bool valid = false;
		if (direction == CADirection.Up) {
			if (sw.location.GetStairwellUpLocation() == l) {
				valid = true;
			}
		}
		else if (direction == CADirection.Down) {
			if (sw.location.GetStairwellDownLocation() == l) {
				valid = true;
			}
		}
		else {
			// Validity is angular: the direction to the target is compared with the direction to
			// the adjacent hex in the facing. Targets within 60 degrees on the side that GetAngle2
			// does not reflect pass.
			Hex hInDirectionOfHex = ww2t.map.GetHexInDirectionOfHex(sw.hex, (Direction) direction);
			Vector2 vectCWorldPos = hInDirectionOfHex.worldPos - sw.hex.worldPos;
			vectCWorldPos = vectCWorldPos.normalized;
			Vector2 vectTargetWorldPos = l.hex.worldPos - sw.hex.worldPos;
			vectTargetWorldPos = vectTargetWorldPos.normalized;
			int iAng = (int) Mathf.Round(GetAngle2(vectCWorldPos, vectTargetWorldPos));
			// A target almost dead ahead on the reflected side rounds to 360 and is folded to 0,
			// so it passes.
			if (iAng == 360) {
				iAng = 0;
			}
			valid = (iAng <= 60);
		}
		return valid;
	}

	public static float GetAngle2(Vector2 v1, Vector2 v2) {
		// Turns the unsigned 0 to 180 result of Vector2.Angle into 0 to 360. When the cross
		// product's z is positive the angle becomes 360 minus itself, so 30 becomes 330.
		float ang = Vector2.Angle (v1, v2);
		// rem: we're on z axis pointing toward us
		if (Vector3.Cross (v1, v2).z > 0) {
			ang = 360 - ang;       
		}
		return ang;
	}

}
