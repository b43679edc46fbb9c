using System.Collections.Generic;

public class CloseCombatAttackGroup
{
    public List<Unit> units = new List<Unit>();
    public List<Unit> concealedUnits = new List<Unit>();
    public bool isAttacking;
    public DiceRoll diceRoll;
}
