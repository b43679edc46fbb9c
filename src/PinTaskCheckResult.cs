/// <summary>
/// Holds one unit's pin task check, where the final DR is the dice sum plus number, e.g. roll 7
/// with number 2 gives 9.
/// </summary>
public class PinTaskCheckResult {
	
	public Unit unit;
	public int number;
	public DiceRoll diceRoll;
	public int originalDR;
	public int finalDR;
	public string result;

	public PinTaskCheckResult(WW2T ww2t, Unit unit_, DiceRoll diceRoll_, int number_) {
		unit = unit_;
		diceRoll = diceRoll_;
		originalDR = diceRoll.sum;
		number = number_;
		finalDR = originalDR + number;
	}
	public static string PINNED = "Pinned";
	public static string PASSED = "Passed";
}
