/*
 * Single-man infantry counter whose casualty handling is a one-die wound roll instead of a
 * reduction in size. Movement follows MMC's scheme but has only the road bonus as an overflow
 * pool. Being wounded lowers morale by one and sets the IPC value to zero, which feeds the portage
 * malus in GetPPMFMalus.
 */
using UnityEngine;
using System.Xml.Serialization;

[XmlInclude(typeof(Leader))]
public class SMC : Infantry {
    
    public bool isWounded;
    
    public SMC() {}
    
    
    public override void IsInitialized() {
        base.IsInitialized();
    }
    
    
    public override void Move(float mfCost, Location targetLocation) {
		
		
		
		
		mfRoadBonus = mfRoadBonusWouldBe;
        ppMalus = ppMalusWouldBe;
		
		// Same overflow scheme as MMC.Move, with mfRoadBonus as the only pool that can cover diff.
		float diff = mfCost - (mf - ppMalus); 
		
		if(diff > 0) {
			
            // to correctly compute the mfSpent and ppMalusSpent
            mf -= (mfCost - diff);
            
            

            // Dragging mfRoadBonus
            if(mfRoadBonus >= diff) {
                mfRoadBonus -= diff;
                mfRoadBonusSpent += diff;
            }
            else {
                diff -= mfRoadBonus;
                mfRoadBonusSpent += mfRoadBonus;
                mfRoadBonus = 0;
            }

            mfRoadBonusWouldBe = mfRoadBonus;
        } else {
			mf -= mfCost;
		}
		
		base.Move(mfCost, targetLocation);
	}

	
	
	
	

    
    

    
    public Infantry Wound() {


        DiceRoll dr = ww2t.dice.Roll(1);
        int originalDR = dr.sum;
        int modifiedDR = originalDR;
        // A wound already carried adds one to the roll. An unwounded 4 survives, but a wounded 4
        // becomes 5 and is fatal.
        if(isWounded) modifiedDR++;

        Report(ReportEvent.WOUNDED_ID, originalDR, modifiedDR);

        Unconceal();
        if(modifiedDR > 4) {
            Report(ReportEvent.WOUND_FATAL_ID);
            KillInAction();
            // Null tells callers such as Unit.MoraleCheck that no unit survives the reduction.
            return null;
        } else {
            if(isWounded) {
                Report(ReportEvent.WOUND_REMAINS_ID);
                return this;
            } else {
                isWounded = true;
                Report(ReportEvent.WOUND_BECOMES_ID);
                return this;
            }

        }

    }



    public override Infantry CasualtyReduction(bool fromCasualtyMC) {

        return Wound();
    }


    public override int GetMorale() {
        if(isWounded) return morale - 1;
        else return morale;
    }


    public override int GetSizeNumber() {
        return 1;
    }








    public override int GetSorting() {
        if(IsConcealed()) return base.GetSorting() - 4000;
        else return base.GetSorting();
    }

    public override float GetIPC() {
        if(isWounded) return 0;
        else return 1;
    }


    public override float GetPPMFMalus() {




        float pp = this.pp;
        float ipc = GetIPC();
        // Exhaustion lowers the free allowance by one, so a wounded, exhausted unit has an IPC of
        // -1.
        if(isExhausted) ipc--;

        // Above 2 PP the malus equals all remaining MF; otherwise it is the PP beyond the IPC,
        // floored at 0. Example: 2 PP, unwounded and not exhausted gives 2 - 1 = 1.
        if(pp > 2) return mf;
        else return Mathf.Max(pp - ipc, 0);
    }




    public override float GetMFWithWouldBeBonuses() {
        return mf + mfRoadBonusWouldBe - ppMalusWouldBe;
    }




}
