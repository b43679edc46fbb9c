/// <summary>
/// Integer identifiers for report messages, one per kind of outcome. The values run from 0 to 31
/// consecutively, each used once, in the ordinal sort order of the names. As const fields they are
/// copied into referencing code at compile time, so renumbering one requires rebuilding that code,
/// and a new identifier needs a value no other constant uses.
/// </summary>
public static class ReportEvent {

    public const int BROKEN_FAILED_MC_ID = 0;
    public const int BROKEN_ID = 1;
    public const int BROKEN_LEADER_BROKEN_ID = 2;
    public const int CASUALTY_MC_ID = 3;
    public const int CR_LEADER_CASUALTY_MC_ID = 4;
    public const int CR_SQUAD_ID = 5;
    public const int DM_ID = 6;
    public const int FIRE_LANE_CANCELLED_ID = 7;
    public const int FT_RAN_OUT_OF_FUEL_ID = 8;
    public const int GAINS_CONCEALMENT_ID = 9;
    public const int INHERENT_FP_LOST_ID = 10;
    public const int KIA_ID = 11;
    public const int MC_ID = 12;
    public const int MC_PASSED_ID = 13;
    public const int NOT_PINNED_ID = 14;
    public const int PINNED_ID = 15;
    public const int PTC_ID = 16;
    public const int PTC_PASSED_ID = 17;
    public const int RALLIED_ID = 18;
    public const int RALLY_FAILED_ID = 19;
    public const int RALLY_SUCCEEDED_ID = 20;
    public const int SW_DROPPED_ID = 21;
    public const int SW_MALFUNCTIONED_ID = 22;
    public const int SW_RECOVERED_ID = 23;
    public const int SW_REPAIRED_ID = 24;
    public const int SW_REPAIR_FAILED_ID = 25;
    public const int SW_TRANSFERED_ID = 26;
    public const int UNCONCEALED_ID = 27;
    public const int WOUNDED_ID = 28;
    public const int WOUND_BECOMES_ID = 29;
    public const int WOUND_FATAL_ID = 30;
    public const int WOUND_REMAINS_ID = 31;
}
