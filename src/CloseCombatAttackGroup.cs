/*
 * One row of a close combat attack: its units, the concealed ones among them, and whether the row
 * attacks. Only isAttacking is XML-serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class CloseCombatAttackGroup
{
    [XmlIgnore]
    public List<Unit> units = new List<Unit>();
    [XmlIgnore]
    public List<Unit> concealedUnits = new List<Unit>();
    public bool isAttacking;
    [XmlIgnore]
    public DiceRoll diceRoll;
}
