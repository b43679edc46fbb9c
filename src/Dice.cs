using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Defines a fact for dice rolls
 */
public class Dice : AbstractFact
{
    public List<int> logFileRolls;
    public int logFileIndex;

	public Dice() : base() {}

	/// <summary>
	/// Separates individual rolls where they are written in the log file.
	/// </summary>
	public static char DICE_ROLL_DELIMITER = '#'; //as presented in the log file

	public override void IsInitialized()
    {
        vM.Log("Dice created");
    }



    //uses the roll function to roll two dice
    public DiceRoll Roll()
    {
        // The default roll uses two dice, which is the only case that can give doubles.
        return Roll(2);
    }

    //rolls as many dice as requested
    public DiceRoll Roll(int number)
    {
        // A number of 0 gives an empty roll with sum 0.
        int sum = 0;
        List<int> diceRolls_ = new List<int>();

        for (int i = 0; i < number; i++)
        {
            int diceRoll = GetDiceRoll();
            diceRolls_.Add(diceRoll);
            sum += diceRoll;
        }
        return new DiceRoll(diceRolls_, sum);                   //list of dice rolls and sum of dice rolls
    }

    //returns a sorted list of as many integers as requested in the number parameter, with each integer in the IComparer list its selection value, and the integer in the list indicating the order in which the unit was added to the list (used for the selection)
    public SortedList<int, int> RandomSelection(int number)
    {
        // The comparer never reports equality, so equal rolls can coexist as keys. Keys run from
        // highest to lowest, and each value is the index into the caller's list.
        SortedList<int, int> selection = new SortedList<int, int>(new DuplicateKeyComparerHighToLow<int>());
        for (int i = 0; i < number; i++)                                       //one dice for each unit to get a single score
        {
            selection.Add(Roll(1).sum, i);                                //sorting will put them in decending order
        }
        return selection;
    }

    //uses the above function to cull a list of units into a randomized list
    public List<Unit> RandomSelectUnits(List<Unit> input)
    {
        List<Unit> result = new List<Unit>();
        SortedList<int, int> sortedSelection = RandomSelection(input.Count);  //get the sorted list (decending order based on values from IComparer function)
        // All units tied on the highest roll are returned. Example: rolls 5, 6, 6 return the two
        // units that rolled 6. An empty input returns an empty list.
        int lastKey = 0;
        foreach (KeyValuePair<int, int> kvp in sortedSelection)               //caviate: there can be duplicate dice values, 
        {                                                                        // so only the units with the highest value are returned
            // lastKey starting at 0 never stops the first entry, because result is still empty.
            if (result.Count >= 1 && kvp.Key < lastKey)
                break;
            lastKey = kvp.Key;
            result.Add(input[kvp.Value]);           //the index value for the input list of units which is stored
        }                                           //with the value we take from the list, which is the dice score
        return result;
    }

    //also uses the above function to cull a list of units into a randomized list, but for Ms, so the list can include dummies
    public List<Unit> RandomSelectUnits(List<MMC> input)
    {
        // Same selection, but over MMCs, returned as Units.
        List<Unit> result = new List<Unit>();
        SortedList<int, int> sortedSelection = RandomSelection(input.Count);  //get the sorted list (decending order based on values from IComparer function)
        int lastKey = 0;
        foreach (KeyValuePair<int, int> kvp in sortedSelection)               //caviate: there can be duplicate dice values, 
        {                                                                        // so only the units with the highest value are returned
            if (result.Count >= 1 && kvp.Key < lastKey)
                break;
            lastKey = kvp.Key;
            result.Add(input[kvp.Value]);           //the index value for the input list of units which is stored
        }                                           //with the value we take from the list, which is the dice score
        return result;
    }

    //gets a single roll
    private int GetDiceRoll()
    {
        // Range(int, int) excludes the upper bound, so each die is 1 to 6.
        return UnityEngine.Random.Range(1, 7);
    }

   
}


//could simply use a list<int> of dice rolls, but these are more semantic than List<DiceRoll>
public class DiceRoll : AbstractFact //dice roll includes a result, a sum, and whether they are doubles
{
    public List<int> result;
    public int sum;
    public bool isDoubles;

    public DiceRoll(List<int> result_, int sum_)
    {
        result = result_;
        sum = sum_;
        // Only an exact two-die roll can be doubles. Rolls of one or three dice never are.
        if (result.Count == 2 && result[0] == result[1])
        {
            isDoubles = true;
        }
        else
        {
            isDoubles = false;
        }
    }

    public override void IsInitialized()
    {
          
    }

}
