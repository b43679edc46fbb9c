/*
 * Keeps a running total of named dice-roll modifiers, so a caller can replace, stack or subtract
 * one category without recomputing the others. DRM stores each modifier in a dictionary keyed by
 * its name and updates result on every change. As long as nothing writes result or a stored value
 * directly, result equals the sum of the stored values. DRModifier holds one name-value pair, and
 * its static factories build instances from shared name and value fields, so modifiers with the
 * same name text land in the same entry.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * A DR modifier class that allows a unit/fire group to keep track of the total DRM and the individual types of DRMs that may modify each other
 */
public class DRM
{
    /// <summary>
    /// Sum of all stored modifier values; starts at 0, so an empty DRM adds nothing to a roll.
    /// </summary>
    public float result;
    /// <summary>
    /// At most one entry per name, holding the DRModifier object first passed in or the one that
    /// replaced it.
    /// </summary>
    private Dictionary<string, DRModifier> modifiers;

    public DRM()
    {
        modifiers = new Dictionary<string, DRModifier>();
        result = 0;
    }

    //sets the existing DRM specified by unique name with a new value stored in an DRModifier instance, which is also stored in the modifiers array
    public void SetModifier(DRModifier modifier)
    {
        // Replacing backs the old value out of result before the new one is added below. Example:
        // LEADERSHIP(-1) then LEADERSHIP(-2) takes result from -1 to 0 to -2, rather than stacking
        // to -3.
        if (modifiers.ContainsKey(modifier.name))
        {
            result -= modifiers[modifier.name].value;
            modifiers[modifier.name] = modifier;
        }
        else
        {
            modifiers.Add(modifier.name, modifier);
        }
        result += modifier.value;
    }

    //adds the DRM to an existing DRM set, as some DRMs can stack in a single context, although otherwise same as last method
    public void AddModifier(DRModifier modifier)
    {
        // Stacking adds into the stored object itself, so the instance passed in earlier also
        // changes. Example: setting TEM(-2) and then adding TEM(-1) leaves one TEM entry of -3,
        // and result drops by 3 in total.
        if (modifiers.ContainsKey(modifier.name))
        {
            modifiers[modifier.name].value += modifier.value;
        }
        else
        {
            modifiers.Add(modifier.name, modifier);
        }
        result += modifier.value;
    }

    //removes the DR from an existing DRM set, as some DRMs can be removed or subtracted in a single context
    public void SubtractModifier(DRModifier modifier)
    {
        if (modifiers.ContainsKey(modifier.name))
        {
            modifiers[modifier.name].value -= modifier.value;
        }
        else
        {
            // An absent name is stored as a new negated modifier, leaving the caller's instance
            // untouched. Example: subtracting PINNED(2) from an empty DRM stores -2 and sets
            // result to -2.
            modifiers.Add(modifier.name, new DRModifier(-modifier.value, modifier.name));
        }
        result -= modifier.value;
    }

    //gets the value of a modifier, or 0 if it is not present
    public float GetModifier(string name_)
    {
        // Returns 0 for an unknown name, the same as a category that adds nothing.
        float result = 0;
		if (modifiers.ContainsKey(name_))
        {
            result = modifiers[name_].value;
        }
        return result;
    }

    public void DebugPrint()
    {
        // Logs one Unity console line per entry, in dictionary enumeration order.
        foreach(KeyValuePair<string, DRModifier> kvp in modifiers)
        {
            Debug.Log(kvp.Key + " " + kvp.Value.value);
        }
    }

    public string GetDebug()
    {
        // Builds a "name=value;" piece per entry, e.g. TEM=-2; for a single TEM entry, and an
        // empty string when there are no modifiers.
        string result = string.Empty;
        foreach (KeyValuePair<string, DRModifier> kvp in modifiers)
        {
            result += kvp.Key + "=" + kvp.Value.value + ";";
        }
        return result;
    }

}

/*
 * DR modifier - unique instances (or identifiable class instances) of most DRMs are defined here so that of some of the bookkeeping needed for keying, and where possible, reducing typos or mistakes
 */
public class DRModifier
{
    /// <summary>
    /// Mutable: once the object is stored in a DRM, AddModifier and SubtractModifier change this
    /// value in place.
    /// </summary>
    public float value;
    /// <summary>
    /// Used as the DRM key, so modifiers with equal text combine with or replace each other.
    /// </summary>
    public string name;

    public DRModifier(float value_, string name_)
    {
        value = value_;
        name = name_;
    }

    /// <summary>
    /// Values for the factories that take no argument. They are public and not readonly, so
    /// changing one alters every modifier built afterwards but not those already built.
    /// </summary>
    public static float FFMO_VALUE = -1; //categories of DRMs
    public static float FFNAM_VALUE = -1;
    public static float CX_VALUE = 1;
    public static float THROWN_DC_AFPH_VALUE = 1;
    public static float BY_AMBUSH_VALUE = -1;
    public static float VS_AMBUSH_VALUE = 1;
    public static float VS_CX_VALUE = -1;
    public static float CC_VS_BROKEN_VALUE = -2;
    //values for promotion
    public static float FIELD_PROMOTION_NATIONALITY_US_GE_UK_VALUE = -1;
    public static float FIELD_PROMOTION_MORALE_GREATER_EQUAL_8_VALUE = -1;
    public static float FIELD_PROMOTION_MORALE_LESS_EQUAL_6_VALUE = 1;
    public static float FIELD_PROMOTION_WAS_BROKEN_VALUE = 1;
    public static float FIELD_PROMOTION_NATIONALITY_KMT_RU_IT_VALUE = 1;


    public static string FFMO_NAME = "Movement in Open Ground";
    public static string FFNAM_NAME = "Non-Assault Movement";
    public static string CX_NAME = "Exhausted";
    public static string FT_VULNERABILITY_NAME = "FT Vulnerability";
    public static string LEADERSHIP_NAME = "Leadership";
    public static string HINDRANCE_NAME = "Hindrance";
    public static string TEM_NAME = "TEM";
    public static string THROWN_DC_NAME = "Thrown DC";
    public static string THROWN_DC_AFPH_NAME = "Thrown DC AFPh";
	public static string BROKEN_NAME = "vs Broken";
    public static string PINNED_NAME = "vs Pinned";
    public static string BY_AMBUSH_NAME = "by Ambush";
    public static string VS_AMBUSH_NAME = "vs Ambush";
    public static string WITHDRAWING_FROM_MELEE_NAME = "Withdrawing from Melee";
    public static string VS_CX_NAME = "vs CX";
    public static string SNIPER_CHECK_PARTICIPATING_HS_EQUIV_NAME = "HS equiv";
    public static string UNIT_SIZE_NUMBER_NAME = "Unit Size #";
    //names for promotion
    public static string FIELD_PROMOTION_NATIONALITY_US_GE_UK_NAME = "US, GER, UK";
    public static string FIELD_PROMOTION_MORALE_GREATER_EQUAL_8_NAME = "Morale >= 8";
    public static string FIELD_PROMOTION_MORALE_LESS_EQUAL_6_NAME = "Morale <= 6";
    public static string FIELD_PROMOTION_WAS_BROKEN_NAME = "Was broken";
    public static string FIELD_PROMOTION_NATIONALITY_KMT_RU_IT_NAME = "KMT, RU, IT";
    public static string FIELD_PROMOTION_CC_ATTACK_RATIO_NAME = "Attack Ratio < 1:1";



    /// <summary>
    /// Same text as BROKEN_NAME, so CC_VS_BROKEN and BROKEN share one entry in a DRM, and setting
    /// one replaces the other.
    /// </summary>
    public static string CC_VS_BROKEN_NAME = "vs Broken";

    /// <summary>
    /// Each factory call returns a new instance, so a stored modifier changed by AddModifier never
    /// carries over into the next call.
    /// </summary>
    public static DRModifier FIELD_PROMOTION_NATIONALITY_US_GE_UK()
    {
        return new DRModifier(FIELD_PROMOTION_NATIONALITY_US_GE_UK_VALUE, FIELD_PROMOTION_NATIONALITY_US_GE_UK_NAME);
    }
    public static DRModifier FIELD_PROMOTION_MORALE_GREATER_EQUAL_8()
    {
        return new DRModifier(FIELD_PROMOTION_MORALE_GREATER_EQUAL_8_VALUE, FIELD_PROMOTION_MORALE_GREATER_EQUAL_8_NAME);
    }
    public static DRModifier FIELD_PROMOTION_MORALE_LESS_EQUAL_6()
    {
        return new DRModifier(FIELD_PROMOTION_MORALE_LESS_EQUAL_6_VALUE, FIELD_PROMOTION_MORALE_LESS_EQUAL_6_NAME);
    }
    public static DRModifier FIELD_PROMOTION_WAS_BROKEN()
    {
        return new DRModifier(FIELD_PROMOTION_WAS_BROKEN_VALUE, FIELD_PROMOTION_WAS_BROKEN_NAME);
    }
    public static DRModifier FIELD_PROMOTION_NATIONALITY_KMT_RU_IT()
    {
        return new DRModifier(FIELD_PROMOTION_NATIONALITY_KMT_RU_IT_VALUE, FIELD_PROMOTION_NATIONALITY_KMT_RU_IT_NAME);
    }
    /// <summary>
    /// For parameterized factories the caller supplies the value and only the name is fixed.
    /// </summary>
    public static DRModifier FIELD_PROMOTION_CC_ATTACK_RATIO(float value_)
    {
        return new DRModifier(value_, FIELD_PROMOTION_CC_ATTACK_RATIO_NAME);
    }

    public static DRModifier FFMO()
    {
        return new DRModifier(FFMO_VALUE, FFMO_NAME);
    }

    public static DRModifier FFNAM()
    {
        return new DRModifier(FFNAM_VALUE, FFNAM_NAME);
    }

    public static DRModifier CX()
    {
        return new DRModifier(CX_VALUE, CX_NAME);
    }
    /// <summary>
    /// The value is taken as given with no range check, so its sign decides whether it raises or
    /// lowers the total.
    /// </summary>
    public static DRModifier FT_VULNERABILITY(float value_)
    {
        return new DRModifier(value_ , FT_VULNERABILITY_NAME);
    }
    public static DRModifier LEADERSHIP(float value_)
    {
        return new DRModifier(value_, LEADERSHIP_NAME);
    }
    public static DRModifier HINDRANCE(float value_)
    {
        return new DRModifier(value_, HINDRANCE_NAME);
    }
    public static DRModifier TEM(float value_)
    {
        return new DRModifier(value_, TEM_NAME);
    }
    public static DRModifier THROWN_DC(float value_)
    {
        return new DRModifier(value_, THROWN_DC_NAME);
    }
    public static DRModifier THROWN_DC_AFPH()
    {
        return new DRModifier(THROWN_DC_AFPH_VALUE, THROWN_DC_AFPH_NAME);
    }
    public static DRModifier BROKEN(float value_)
    {
        return new DRModifier(value_, BROKEN_NAME);
    }
    public static DRModifier PINNED(float value_)
    {
        return new DRModifier(value_, PINNED_NAME);
    }
    public static DRModifier BY_AMBUSH()
    {
        return new DRModifier(BY_AMBUSH_VALUE, BY_AMBUSH_NAME);
    }
    public static DRModifier VS_AMBUSH()
    {
        return new DRModifier(VS_AMBUSH_VALUE, VS_AMBUSH_NAME);
    }
    public static DRModifier WITHDRAWING_FROM_MELEE(float value_)
    {
        return new DRModifier(value_, WITHDRAWING_FROM_MELEE_NAME);
    }
    public static DRModifier VS_CX()
    {
        return new DRModifier(VS_CX_VALUE, VS_CX_NAME);
    }
    public static DRModifier SNIPER_CHECK_PARTICIPATING_HS_EQUIV(float value_)
    {
        return new DRModifier(value_, SNIPER_CHECK_PARTICIPATING_HS_EQUIV_NAME);
    }
    public static DRModifier UNIT_SIZE_NUMBER(float value_)
    {
        return new DRModifier(value_, UNIT_SIZE_NUMBER_NAME);
    }
    public static DRModifier CC_VS_BROKEN()
    {
        return new DRModifier(CC_VS_BROKEN_VALUE, CC_VS_BROKEN_NAME);
    }
   
}
