using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * A fire modifier class that allows a fireGroup to keep track of the total FPM and the individual types of FPMs that may modify each other
 */
public class FPM
{
    /// <summary>
    /// The product of all modifier values currently held, keyed by name. It starts at 1 when empty.
    /// </summary>
    public float result;
    private Dictionary<string, FPModifier> modifiers;

    public FPM()
    {
        modifiers = new Dictionary<string, FPModifier>();
        result = 1;
    }

    //sets the existing FPM specified by unique name with a new value stored in an FPModifier instance, which is also stored in the modifiers array
    //setting the value can be neg, as some FP simply reset to 1
    public void SetModifier(FPModifier modifier)
    {
        // Replacing a named modifier divides its old value out of the product and multiplies the
        // new one in. Example: 0.5 × 3 = 1.5. Setting the 3 to 2 gives 1.5 / 3 × 2 = 1.
        if (modifiers.ContainsKey(modifier.name))
        {
            if (modifiers[modifier.name].value != 0)
            {
                result /= modifiers[modifier.name].value;
            }
            else
            {
                // An old value of 0 (No LOS) cannot be divided out, so the product is rebuilt from
                // all the other modifiers.
                result = 1;
                foreach (KeyValuePair<string, FPModifier> kvp in modifiers)
                {
                    if (kvp.Key != modifier.name)
                    {
                        result *= kvp.Value.value;
                    }
                }
            }
            modifiers[modifier.name] = modifier;
        }
        else
        {
            modifiers.Add(modifier.name, modifier);
        }
        result *= modifier.value;
    }

    //Adds the modifier only if it exists, as SetModifier otherwise can be used to doe the same, but is assumed in our usage only when the modofier does not exist; either way,
    //the Set of Add op is straightforward and no need to specify "Add"
    public void AddModifier(FPModifier modifier)
    {
        // A repeated name stacks: the stored modifier's value is multiplied. Example: two 0.5 Area
        // Fire modifiers leave one entry of 0.25, and result is multiplied by 0.5 each time.
        if (modifiers.ContainsKey(modifier.name))
        {
            // This changes the stored instance. A new name stores the caller's own instance, so a
            // later stacking changes that object too.
            modifiers[modifier.name].value *= modifier.value;
        }
        else
        {
            modifiers.Add(modifier.name, modifier);
        }
        result *= modifier.value;
    }

    public bool HasModifier(string name)
    {
        return modifiers.ContainsKey(name);
    }

    public string GetDebug()
    {
        string result = string.Empty;
        foreach (KeyValuePair<string, FPModifier> kvp in modifiers)
        {
            result += kvp.Key + "=" + kvp.Value.value + ";";
        }
        return result;
    }
}

/*
 * fire modifier - unique instances (or identifiable class instances) of most FPMs are defined here so that of some of the bookkeeping needed for keying, and where possible, reducing typos or mistakes
 */
public class FPModifier
{
    public float value;
    public string name;
    /// <summary>
    /// A value of 0 forces result to 0 until it is replaced through SetModifier.
    /// </summary>
    public static float NULL_VALUE = 0;

    public FPModifier(float value_, string name_)
    {
        value = value_;
        name = name_;
    }

    public static float CONCEALED_VALUE = 0.5f; //categories of FPMs
    public static float DASH_VALUE = 0.5f;
    public static float SPRAYING_FIRE_VALUE = 0.5f;
    public static float LONG_RANGE_FIRE_VALUE = 0.5f;
    public static float FP_FIRE_VALUE = 0.5f;
    public static float TPB_FIRE_VALUE = 3;
    public static float PB_FIRE_VALUE = 2;
    public static float PINNED_FIRE_VALUE = 0.5f;
    public static float SMC_FIRE_VALUE = 0.5f;
    public static float FT_HEIGHT_VALUE = 0.5f;
    public static float ADVANCING_FIRE_VALUE = 0.5f;
    public static float SUBSEQUENT_FIRST_FIRE_VALUE = 0.5f;

    public static string NULL_NAME = "No LOS"; //categories of FPMs
    /// <summary>
    /// Dash and Concealed share one name, so they occupy one entry. SetModifier replaces that entry
    /// and AddModifier stacks it.
    /// </summary>
    public static string DASH_NAME = "Area Fire";
    public static string CONCEALED_NAME = "Area Fire";
    public static string SPRAYING_FIRE_NAME = "Spraying Fire";
    public static string LONG_RANGE_FIRE_NAME = "Long Range Fire";
    public static string FP_FIRE_NAME = "FP Fire";
    public static string TPB_FIRE_NAME = "TPB Fire";
    public static string PB_FIRE_NAME = "PB Fire";
    public static string PINNED_FIRE_NAME = "Pinned Firer";
    public static string SMC_FIRE_NAME = "SMC Fire";
    public static string FT_HEIGHT_NAME = "FT Height Disadvantage";
    public static string ADVANCING_FIRE_NAME = "Advancing Fire";
    public static string SUBSEQUENT_FIRST_FIRE_NAME = "Subsequent First Fire";

    public static FPModifier SPRAYING_FIRE()
    {
        return new FPModifier(SPRAYING_FIRE_VALUE, SPRAYING_FIRE_NAME);
    }

    public static FPModifier LONG_RANGE_FIRE()
    {
        return new FPModifier(LONG_RANGE_FIRE_VALUE, LONG_RANGE_FIRE_NAME);
    }

    public static FPModifier FP_FIRE()
    {
        return new FPModifier(FP_FIRE_VALUE, FP_FIRE_NAME);
    }

    public static FPModifier TPB_FIRE()
    {
        return new FPModifier(TPB_FIRE_VALUE, TPB_FIRE_NAME);
    }

    public static FPModifier PB_FIRE()
    {
        return new FPModifier(PB_FIRE_VALUE, PB_FIRE_NAME);
    }

    public static FPModifier PINNED_FIRE()
    {
        return new FPModifier(PINNED_FIRE_VALUE, PINNED_FIRE_NAME);
    }

    public static FPModifier SMC_FIRE()
    {
        return new FPModifier(SMC_FIRE_VALUE, SMC_FIRE_NAME);
    }

    public static FPModifier FT_HEIGHT()
    {
        return new FPModifier(FT_HEIGHT_VALUE, FT_HEIGHT_NAME);
    }

    public static FPModifier SUBSEQUENT_FIRST_FIRE()
    {
        return new FPModifier(SUBSEQUENT_FIRST_FIRE_VALUE, SUBSEQUENT_FIRST_FIRE_NAME);
    }

    public static FPModifier ADVANCING_FIRE()
    {
        return new FPModifier(ADVANCING_FIRE_VALUE, ADVANCING_FIRE_NAME);
    }

    public static FPModifier CONCEALED()
    {
        return new FPModifier(CONCEALED_VALUE, CONCEALED_NAME);
    }

    public static FPModifier DASH()
    {
        return new FPModifier(DASH_VALUE, DASH_NAME);
    }

    public static FPModifier NO_LOS()
    {
        return new FPModifier(NULL_VALUE, NULL_NAME);
    }
}
