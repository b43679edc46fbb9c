/// <summary>
/// Carries one chart lookup outcome: a result code from the constants below, its number, the
/// modifier applied and the column firepower used.
/// </summary>
public class InfantryFireTableResult {

    public static string NONE = "none";
    public static string PTC = "ptc";
    public static string NMC = "nmc";
    public static string MC = "mc";
    public static string KIA = "kia";
    public static string CR = "cr";

    public string result;
    public int number;
    public float drm;
    public float fpIFT;
    public bool inflictsDMOnAlreadyBrokenUnits;
}
