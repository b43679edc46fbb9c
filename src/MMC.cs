/*
 * Adds squad-type infantry movement accounting on top of Unit's. Each move first spends ordinary
 * MF and then draws any overflow from temporary bonus pools in a fixed order; ResetMovement clears
 * those pools at the start of a movement. The "WouldBe" fields hold the bonus amounts a pending
 * move may use. Move copies them into the live fields, spends from the live fields, then writes
 * the remainders back so the next move and GetMFWithWouldBeBonuses see what is left. SetLocation
 * also lets a unit in good order take control of its location, and PlaceSmokeGrenade records the
 * MF paid for a smoke placement.
 */
using UnityEngine;
using System.Xml.Serialization;



[XmlInclude(typeof(Squad))]
[XmlInclude(typeof(HalfSquad))]
public class MMC : Infantry {
    
    public string clazz;
    public string variant;
    public float fp;
    public float range;
    public bool assaultFire;
    public bool sprayingFire;
    public float elr;
    public int smokePlacementExponent;
    public float smokePlacedMF;
    public float mfLeaderBonus;
    public float mfLeaderBonusSpent;
    public float ppLeaderBonus;
    public float ppLeaderBonusSpent;
    public int bpv;



    //other
    [XmlIgnore]
    public float mfLeaderBonusWouldBe;
    [XmlIgnore]
    public float ppLeaderBonusWouldBe;



    public static string CLAZZ_ELITE = "E";






    public MMC() {}
    

    
    



    /// <summary>
    /// Clears both leader pools and the smoke record, then the base reset clears the generic
    /// movement flags, spent totals and path lists.
    /// </summary>
    public override void ResetMovement() {
        mfLeaderBonus = 0;
        mfLeaderBonusSpent = 0;
        
        ppLeaderBonus = 0;
        ppLeaderBonusSpent = 0;
        
        smokePlacedMF = 0;
        
        base.ResetMovement();
    }
	

    
	
	
	
	

    
    
    public override void Move(float mfCost, Location targetLocation) {
		
		
		
		
		mfRoadBonus = mfRoadBonusWouldBe;
		mfLeaderBonus = mfLeaderBonusWouldBe;
        ppLeaderBonus = ppLeaderBonusWouldBe;
        ppMalus = ppMalusWouldBe;
		
		// diff is the part of the cost that ordinary MF, less the PP malus, cannot pay. Example:
		// mf 4, ppMalus 1 and cost 5 give diff 5 - 3 = 2.
		float diff = mfCost - (mf - ppMalus); 
		
		if(diff > 0) {
			
            // to correctly compute the mfSpent and ppMalusSpent
            mf -= (mfCost - diff);
            
            

            // Dragging ppLeader bonus
            if(ppLeaderBonus >= diff) {
                // Overflow is taken from ppLeaderBonus first, then mfLeaderBonus, then
                // mfRoadBonus; each pool pays what it can and passes the rest on. Continuing the
                // example with ppLeaderBonus 0 and mfLeaderBonus 3, the 2 left over comes from
                // mfLeaderBonus, leaving 1.
                ppLeaderBonus -= diff;
                ppLeaderBonusSpent += diff;
            }
            else {

                diff -= ppLeaderBonus;
                ppLeaderBonusSpent += ppLeaderBonus;
                ppLeaderBonus = 0;

                



                // Dragging mfLeaderBonus
                if(diff > 0) {


                    if(mfLeaderBonus >= diff) {
                        mfLeaderBonus -= diff;
                        mfLeaderBonusSpent += diff;
                    }
                    else {
                        diff -= mfLeaderBonus;
                        mfLeaderBonusSpent += mfLeaderBonus;
                        mfLeaderBonus = 0;


                        // Dragging mfRoadBonus
                        if(diff > 0) {
                            if(mfRoadBonus >= diff) {
                                mfRoadBonus -= diff;
                                mfRoadBonusSpent += diff;
                            }
                            else {
                                diff -= mfRoadBonus;
                                mfRoadBonusSpent += mfRoadBonus;
                                mfRoadBonus = 0;
                            }
                        }
                    }
                }
            }
            
		    // Writes the remaining pools back so later moves and GetMFWithWouldBeBonuses start
		    // from what is left.
		    mfRoadBonusWouldBe = mfRoadBonus;
            mfLeaderBonusWouldBe = mfLeaderBonus;
            ppLeaderBonusWouldBe = ppLeaderBonus;
		} else {
			mf -= mfCost;
		}
        // base.Move adds the full mfCost to mfSpent, records the path and sets the new location.
        base.Move(mfCost, targetLocation);
	}
	

    public override void KillInAction() {
        base.KillInAction();
    }
	
	
	
	
	
	
	
	
	
	


    public override float GetMFWithWouldBeBonuses() {
        return mf + mfRoadBonusWouldBe + mfLeaderBonusWouldBe - ppMalusWouldBe + ppLeaderBonusWouldBe;
    }
	
	
	
	
	
	
	
	
	








    public override void SetLocation(Location location_) {
		if(IsInGoodOrder()) {
			// Control is taken only by a unit in good order, and only when the target location
			// holds no unit of the opposing side. This runs before the base call changes the
			// unit's location.
			if(!location_.ContainsEnemyUnit(ww2t.scenario.GetOtherSide(owner))) {
				location_.SetControl(owner, false);
			}
		}
        base.SetLocation(location_);
    }








    public void PlaceSmokeGrenade(float mf, Location targetLocation) {
        Move(mf, targetLocation);
        // ResetMovement zeroes this record at the start of the next movement.
        smokePlacedMF = mf;
    }
	

    public override void IsInitialized() {
        base.IsInitialized();
    }




}
