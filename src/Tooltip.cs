/// <summary>
/// Holds the fixed English messages for game commands that are refused or still need a selection,
/// with one public static string field for each case. The fields are grouped by phase and action:
/// setup, rally, fire, movement, rout, close combat, map editing, search, smoke and mop up. No
/// member computes, checks or combines anything. Code elsewhere reads a text as Tooltip.FIELD. The
/// fields are static but neither const nor readonly, so each reference reads the current value at
/// run time, and any assignment to a field changes the text for every later reader.
/// </summary>
public class Tooltip {
    /// <summary>
    /// Generic refusal that names no phase, so it fits any phase mismatch. The phase-specific texts
    /// further down, such as TOOLTIP_SETUP_PHASE, TOOLTIP_RALLY_PHASE and TOOLTIP_MOVEMENT_PHASE,
    /// name the phase they expect.
    /// </summary>
    public static string TOOLTIP_PHASE = "Not the right phase";
    /// <summary>
    /// Refuses outright and names no condition. TOOLTIP_MOVEMENT_OFFBOARD and
    /// TOOLTIP_ASSAULT_OFFBOARD instead name the ATTACKER turn in which offboard units may act, so
    /// choose this one only where no such turn applies.
    /// </summary>
    public static string TOOLTIP_OFFBOARD = "Not possible with Offboard Unit";
    // Select Units to attack that belong to other player
    public static string TOOLTIP_OWN_UNITS = "Cannot attack my own units";
    /// <summary>
    /// Speaks of the active player. TOOLTIP_PASS_IS_NOT_ACTOR speaks of the actor, which is a
    /// different role in the wording. Pick the field whose text matches the condition that failed.
    /// </summary>
    public static string TOOLTIP_ACTIVE_PLAYER = "You are currently not the active player";
    /// <summary>
    /// Covers a second player who has not joined yet. TOOLTIP_CONNECTION_TO_OTHER_PLAYER_LOST
    /// covers a player who was connected and dropped. Both texts ask the player to wait rather than
    /// act.
    /// </summary>
    public static string TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS = "The game is on hold until other player joins";
    // The other player's network connection is lost and Host should reconnect him
    public static string TOOLTIP_CONNECTION_TO_OTHER_PLAYER_LOST = "The network connection to the other player was lost, wait for reconnect";
    /// <summary>
    /// General form of the event-blocking refusal, with no action named.
    /// TOOLTIP_PASS_EVENT_BLOCKING and TOOLTIP_END_PHASE_EVENT_BLOCKING carry the same sentence for
    /// pass and for end phase.
    /// </summary>
    public static string TOOLTIP_EVENT_BLOCKING = "You cannot issue this command because an Event requires action";
    // Trying to Load or restore scenario on person who is not in same Scenario mode
    public static string TOOLTIP_SCENARIO_HASH_NOT_IN_SYNC = "The scenario hash is no longer the same, match cannot continue";
    // Cannot pass an active player another player if in online mode, or if not Host in Hotseat
    public static string TOOLTIP_PASS_OTHER_PLAYER = "You can only Pass for the other Player in a Hotseat scenario or when log is read";
    /// <summary>
    /// Refers to a single player whose phase is over. It is distinct from
    /// TOOLTIP_PASS_END_PHASE_INSTEAD, which suggests ending the phase as the alternative.
    /// </summary>
    public static string TOOLTIP_PHASE_ENDED = "Phase ended already for that player";
    /// <summary>
    /// Joins two conditions in one text: the SW's possessing unit is infantry, and that unit is
    /// broken.
    /// </summary>
    public static string TOOLTIP_FIRE_ATTACK_SW_INFANTRY_BROKEN = "You cannot fire a SW that is possessed by broken Infantry";
    public static string TOOLTIP_NOT_HOTSEAT = "Not a hotseat Scenario";
    public static string TOOLTIP_NOT_IN_SCENARIO_MODE = "Not in Scenario mode";
    /// <summary>
    /// Of the connection texts, this is the only one that refuses because a connection already
    /// exists. The texts above it refuse because one is missing.
    /// </summary>
    public static string TOOLTIP_IS_CONNECTED = "You are currently connected";
    /// <summary>
    /// The text is about the host, even though the field name mentions the client. Choose the field
    /// by its text.
    /// </summary>
    public static string TOOLTIP_RECONNECT_CLIENT = "Host cannot reconnect.";
    /// <summary>
    /// Pair with the next field. This one applies while logging is active and blocks the action.
    /// TOOLTIP_LOG_IS_NOT_WRITTEN applies when there is no active log to stop.
    /// </summary>
    public static string TOOLTIP_LOG_IS_WRITTEN = "A log is currently written to disk, stop it first";
    public static string TOOLTIP_LOG_IS_NOT_WRITTEN = "No log file is currently written";
    /// <summary>
    /// Two separate save rules. Save requires the host. Save As is barred for online matches.
    /// Neither text mentions hotseat.
    /// </summary>
    public static string TOOLTIP_SAVE_MATCH_HOST = "Only Host can Save Match";
    public static string TOOLTIP_SAVE_AS_MATCH_ONLINE = "Cannot Save As an online match";

    // Before Fire Attack and Unit selection for Subsequent First Fire and Final Protective Fire
    public static string TOOLTIP_SELECT_ATTACKING_UNITS = "Select one or more Attacker Units";

    /// <summary>
    /// Applies to passing in a hotseat scenario. TOOLTIP_PASS_OTHER_PLAYER's text allows passing
    /// for the other player in hotseat, so the two texts describe different actions and are not
    /// interchangeable.
    /// </summary>
    public static string TOOLTIP_PASS_IS_HOTSEAT = "Not possible in hotseat Scenario";
    public static string TOOLTIP_PASS_IS_NOT_ACTOR = "You are not the actor";
    /// <summary>
    /// Points the player to End Phase as the alternative when passing is not available.
    /// </summary>
    public static string TOOLTIP_PASS_END_PHASE_INSTEAD = "You cannot pass to the other Player, End Phase instead";
    public static string TOOLTIP_PASS_EVENT_BLOCKING = "You cannot pass because an Event requires action";
    /// <summary>
    /// Same sentence as TOOLTIP_PASS_EVENT_BLOCKING with "end the phase" in place of "pass". Each
    /// is its own field, so a wording change must be made in both.
    /// </summary>
    public static string TOOLTIP_END_PHASE_EVENT_BLOCKING = "You cannot end the phase because an Event requires action";
    // Select which Unit of the stack to reveal
    public static string TOOLTIP_REVEAL_UNIT_SELECTION = "Select only 1 of the applicable Units marked to reveal";
    /// <summary>
    /// The reveal refusal for dummies. TOOLTIP_SETUP_CONCEAL_NO_DUMMY and TOOLTIP_FIRE_UNIT_DUMMY
    /// give the matching refusals for concealment and for fire attacks.
    /// </summary>
    public static string TOOLTIP_REVEAL_UNIT_DUMMY = "You can't reveal a Dummy Unit";
    // Setup down hexes for Setup phase
    public static string TOOLTIP_SETUP_PHASE = "Setup only possible in Setup Phase";
    /// <summary>
    /// The setup texts read as successive steps. First choose units (this text), then a location
    /// (TOOLTIP_SELECT_LOCATION_TO_SETUP), then the setup area inside it
    /// (TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA). The last step applies when a location holds more
    /// than one area.
    /// </summary>
    public static string TOOLTIP_SELECT_COUNTERS_TO_SETUP = "Select Units to Setup";
    public static string TOOLTIP_SELECT_LOCATION_TO_SETUP = "Select a Location to setup Units in";
    public static string TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA = "Select the Setup Area in that Location";
    /// <summary>
    /// Applies when the chosen location lies outside the setup area that the unit belongs to. This
    /// is different from choosing an area within a location.
    /// </summary>
    public static string TOOLTIP_SELECT_LOCATION_IN_VALID_SETUP_AREA = "Select a Location inside of Setup Area this Unit is assigned to";
    /// <summary>
    /// Describes the full selection for assigning an SW: any number of SWs plus exactly one
    /// infantry unit. The next two texts cover selecting more than one infantry unit and a
    /// setup-area mismatch.
    /// </summary>
    public static string TOOLTIP_SETUP_SELECT_ASSIGN_SW = "Select one or more SW and an Infantry Unit to assign to";
    public static string TOOLTIP_SETUP_ASSIGN_SW_ONE_INFANTRY = "Select only the Infantry Unit the SW(s) should be assigned to";
    public static string TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA = "SW(s) can only setup in same Setup Area";
    /// <summary>
    /// Names onboard units as unable to change setup. It is the counterpart to the offboard setup
    /// and deploy texts.
    /// </summary>
    public static string TOOLTIP_SETUP_ONBOARD = "Onboard unit cannot change setup";
    /// <summary>
    /// Concealment points appear in two texts. This one is for splitting units during setup;
    /// TOOLTIP_SETUP_CONCEAL_POINTS is for concealing. Both refuse for lack of points.
    /// </summary>
    public static string TOOLTIP_SETUP_SPLIT_CONCEALED = "Not enough Concealment Points to split Units";
    /// <summary>
    /// The limit of 34 persons exists only as literal text here. Nothing in this class computes or
    /// checks it, so a changed limit needs this string edited as well.
    /// </summary>
    public static string TOOLTIP_SETUP_OVERSTACKED = "Setup overstacked not allowed, max 34 persons";
    /// <summary>
    /// "(Un-)" lets one text serve both concealing and unconcealing, as do
    /// TOOLTIP_SETUP_CONCEAL_SETUP_AREA and TOOLTIP_SETUP_CONCEAL_NO_DUMMY.
    /// </summary>
    public static string TOOLTIP_SETUP_CONCEAL_SELECT_UNITS = "Select Units to (Un-)Conceal";
    public static string TOOLTIP_SETUP_CONCEAL_TERRAIN = "Unit is not in Concealment Terrain";
    public static string TOOLTIP_SETUP_CONCEAL_SETUP_AREA = "Select Units from one Setup Area only";
    public static string TOOLTIP_SETUP_CONCEAL_NO_DUMMY = "Dummy Units cannot be (un)concealed";
    public static string TOOLTIP_SETUP_CONCEAL_POINTS = "Not enough Concealment Points left";
    /// <summary>
    /// The dummy texts split placement into a location step and an area step
    /// (TOOLTIP_SETUP_DUMMY_AREA). Removal is a separate selection (TOOLTIP_SETUP_DUMMY_SELECT).
    /// </summary>
    public static string TOOLTIP_SETUP_DUMMY_LOCATION = "Select a location to place the Dummy Unit into";
    public static string TOOLTIP_SETUP_DUMMY_AREA = "Select a Setup Area";
    public static string TOOLTIP_SETUP_DUMMY_SELECT = "Select Dummy Unit to remove";

    // Rally phase
    public static string TOOLTIP_RALLY_PHASE = "Rally only possible in Rally Phase";
    /// <summary>
    /// Describes the full rally selection: broken units plus one Good Order leader. The texts that
    /// follow each single out one failure: more than one leader, units that are not broken, a
    /// repeat attempt, leader and units in different locations, or a leader who is not in Good
    /// Order.
    /// </summary>
    public static string TOOLTIP_RALLY_SELECT = "Select one more more broken Units to rally and a Good Order leader to assist";
    public static string TOOLTIP_RALLY_ONLY_ONE_LEADER = "Select only one Good Order leader to assist";
    public static string TOOLTIP_RALLY_ONLY_BROKEN = "Select only broken infantry units";
    /// <summary>
    /// Refers to a per-unit limit of one rally attempt. The text does not say which unit has
    /// already tried.
    /// </summary>
    public static string TOOLTIP_RALLY_ONLY_ONCE = "One or more units already attempted to Rally";
    public static string TOOLTIP_RALLY_SAME_LOCATION = "Leader and units must be in same Location";
    public static string TOOLTIP_RALLY_LEADER_GOOD_ORDER = "Leader must be in Good Order to Rally other Units";

    // Deploy Squad / Offboard Squad (MMC can deploy into 2 MMC)
    public static string TOOLTIP_DEPLOY_SQUAD_PLAYER = "Only Attacker can Deploy a Squad";
    /// <summary>
    /// Deploying splits one squad into exactly 2 half squads, with one Good Order leader assisting.
    /// The counts are literal text.
    /// </summary>
    public static string TOOLTIP_DEPLOY_SQUAD_SELECT = "Select a Squad to deploy into 2 Half Squads and a Good Order leader to assist";
    public static string TOOLTIP_DEPLOY_SQUAD_LEADER_GOOD_ORDER = "Leader must be in Good Order to Deploy";
    public static string TOOLTIP_DEPLOY_SQUAD_SQUAD_GOOD_ORDER = "Squad must be in Good Order";
    /// <summary>
    /// The assisting leader also counts as having used the action, so a leader who helped once
    /// matches this text too. TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE words the same rule for
    /// recombining.
    /// </summary>
    public static string TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE = "One of the selected Units already attempted Deploy or assisted in it";
    public static string TOOLTIP_DEPLOY_SQUAD_ONLY_ONE_SQUAD = "Select only one Squad to Deploy";
    public static string TOOLTIP_DEPLOY_SQUAD_LOCATION = "Squad and Leader must be in same Location";
    /// <summary>
    /// Adds a nationality condition for offboard squads. TOOLTIP_DEPLOY_OFFBOARD_SQUAD_TURN adds a
    /// turn condition for them.
    /// </summary>
    public static string TOOLTIP_DEPLOY_OFFBOARD_SQUAD_RUSSIAN = "Russian Offboard Squads may not deploy before entering game";
    public static string TOOLTIP_DEPLOY_OFFBOARD_SQUAD_TURN = "Only possible in Setup Turn";

    // Recombine Half Squad (2 HS into a squad)
    public static string TOOLTIP_RECOMBINE_HALF_SQUAD_SELECT = "Select 2 Half Squads of same class and FP and a Good Order leader to assist";
    /// <summary>
    /// Mirrors the deploy texts above: the leader in Good Order, one attempt, the units in Good
    /// Order, and everything in the same location. TOOLTIP_RECOMBINE_HALF_SQUAD_CLAZZ adds a class
    /// and FP match that has no deploy counterpart.
    /// </summary>
    public static string TOOLTIP_RECOMBINE_HALF_SQUAD_LEADER_GOOD_ORDER = "Leader must be in Good Order to Recombine";
    public static string TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE = "One of the selected Units already attempted to Recombine or assisted in it";
    public static string TOOLTIP_RECOMBINE_HALF_SQUAD_SQUAD_GOOD_ORDER = "Half Squads must be in Good Order to Recombine";
    public static string TOOLTIP_RECOMBINE_HALF_SQUAD_LOCATION = "Half Squads and Leader must be in same Location";
    /// <summary>
    /// Same condition as the one embedded in TOOLTIP_RECOMBINE_HALF_SQUAD_SELECT. This text states
    /// it alone, for when only that check fails.
    /// </summary>
    public static string TOOLTIP_RECOMBINE_HALF_SQUAD_CLAZZ = "Half Squads must be of same class and FP";

    // Self Rally
    public static string TOOLTIP_SELF_RALLY_PHASE = "Self Rally only possible in Rally Phase";
    /// <summary>
    /// TOOLTIP_SELF_RALLY_NOT_BROKEN applies when the selected unit is not broken.
    /// TOOLTIP_SELF_RALLY_SELECT_ONE applies when the selection itself is wrong.
    /// </summary>
    public static string TOOLTIP_SELF_RALLY_NOT_BROKEN = "Select a broken unit to Self Rally";
    public static string TOOLTIP_SELF_RALLY_SELECT_ONE = "Select a unit to Self Rally";
    /// <summary>
    /// Self rally is refused when a Good Order leader shares the location. In that case the
    /// leader-assisted rally texts above apply.
    /// </summary>
    public static string TOOLTIP_SELF_RALLY_LEADER_PRESENT = "Cannot Self Rally with Good Order Leader present in same location";
    /// <summary>
    /// ATTACKER is written in capitals, as in several later texts. The casing is part of the string
    /// the player sees.
    /// </summary>
    public static string TOOLTIP_SELF_RALLY_FIELD_PROMOTION_ATTACKER = "Field Promotion is available only to ATTACKER";
    public static string TOOLTIP_SELF_RALLY_NO_INFANTRY = "Selected unit is not an Infantry unit";
    /// <summary>
    /// Applies to MMC that lack their own self-rally ability. Their single Field Promotion use is
    /// what the text says has already been spent.
    /// </summary>
    public static string TOOLTIP_SELF_RALLY_ALREADY_FIELD_PROMOTION = "Self Rally for MMC without Self Rally capability (Field Promotion) already used";

    // Opportunity Fire
    public static string TOOLTIP_OPPORTUNITY_FIRE_PHASE = "Prep Fire only possible in Prep Fire Phase";
    /// <summary>
    /// Names the ATTACKER as the only player who may mark units for Opportunity Fire.
    /// TOOLTIP_ATTACKER_UNIT_IS_BOUNDING covers units that are already marked.
    /// </summary>
    public static string TOOLTIP_OPPORTUNITY_FIRE_PLAYER = "Only Attacker can Opportunity Fire";
    public static string TOOLTIP_OPPORTUNITY_FIRE_SELECT = "Select Attacker to mark as Opportunity Fire";
    /// <summary>
    /// The field name says BOUNDING, while the text speaks of being marked as an Opportunity Firer.
    /// TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE uses the same pairing.
    /// </summary>
    public static string TOOLTIP_ATTACKER_UNIT_IS_BOUNDING = "One or more Attacker Units is marked as Opportunity Firer already";

    // Prep Fire
    public static string TOOLTIP_PREP_FIRE_PHASE = "Prep Fire only possible in Prep Fire Phase";
    public static string TOOLTIP_PREP_FIRE_PLAYER = "Only Attacker can Prep Fire";
    /// <summary>
    /// Same text as TOOLTIP_ADV_FIRE_ATTACKER_UNIT_HAS_PREP_FIRED. They are separate fields, so
    /// editing one leaves the other unchanged.
    /// </summary>
    public static string TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED = "One ore more Attacker Units/Support Weapons has Prep Fired already";

    // Fire Attack
    public static string TOOLTIP_FIRE_UNIT_TI = "Immobilized Infantry cannot fire or fire SW";
    public static string TOOLTIP_FIRE_UNIT_DUMMY = "Dummy Units cannot participate in Fire Attack";
    /// <summary>
    /// Limits MG operators who have a Fire Lane. TOOLTIP_SW_FIRE_LANE states the matching
    /// restriction for the SW itself.
    /// </summary>
    public static string TOOLTIP_FIRE_OPERATOR_FIRE_LANE_FIRST_FIRE = "Operator of Machine Gun with Fire Lane cannot Subsequent First Fire";

    // CA - Confirm CA
    public static string TOOLTIP_CA_SELECT = "Select the specific Support Weapon for that Event";
    /// <summary>
    /// Tells the player to turn the CA unit so that the target falls within it.
    /// TOOLTIP_FIRE_GROUP_CA is the fire-group form of the same CA check.
    /// </summary>
    public static string TOOLTIP_CA_NOT_VALID = "Turn the CA unit it becomes valid";

    // Abandon SW event (PP exceeds adjusted MC)
    public static string TOOLTIP_ABANDON_SW_SELECT = "Select one or more SWs of the Infantry that must abandon SWs before Rout";
    /// <summary>
    /// Asks for more SWs until the total PP is enough. For example, when one SW's PP is too small,
    /// selecting another adds its PP to the total.
    /// </summary>
    public static string TOOLTIP_ABANDON_SW_PP = "Not enough PP. Select more SWs";

    // Movement
    public static string TOOLTIP_MOVEMENT_PHASE = "Movement only possible in Movement Phase";
    /// <summary>
    /// Names the ATTACKER as the only mover. TOOLTIP_MOVEMENT_OFFBOARD narrows this further for
    /// offboard units to their own ATTACKER turn.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_PLAYER = "Only Attacker can Move";
    public static string TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK = "Select stack to move and a Location to move to";
    /// <summary>
    /// The movement texts require one source location for each moving stack.
    /// TOOLTIP_ADVANCE_SELECT_UNITS_FROM_ONE_LOCATION and
    /// TOOLTIP_ROUT_SELECT_UNITS_FROM_ONE_LOCATION state the same rule for advance and rout.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION = "Select only units in same Location to move together";
    public static string TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT = "Select at least one moveable Unit in stack";
    public static string TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT = "Select Location adjacent to moving Units";
    /// <summary>
    /// Variant of TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT that also allows the current location. The
    /// two differ only in the trailing "or current Location".
    /// </summary>
    public static string TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT_OR_SAME = "Select Location adjacent to moving Units or current Location";
    /// <summary>
    /// Tells the player to remove unpossessed SWs from the selection, rather than refusing the
    /// whole move as TOOLTIP_MOVEMENT_SW_UNPOSSESSED does.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_DESELECT_UNPOSSESSED_SUPPORT_WEAPON = "Deselect any unpossessed support weapons from stack";
    public static string TOOLTIP_MOVEMENT_NOT_ENOUGH_MF = "One or more units don't provide enough MF";
    public static string TOOLTIP_MOVEMENT_SW_UNPOSSESSED = "Selected Support Weapon is unpossessed";
    public static string TOOLTIP_MOVEMENT_UNIT_ALREADY_SPENT_MF = "One ore more Units already spent MF";
    public static string TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED = "One ore more Units already ended their move";
    /// <summary>
    /// The "at least 1 MF" is a literal count in the text. By its wording, a stack with any unit at
    /// 0 MF falls under this message.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_UNIT_NEEDS_ONE_MF = "All Units need at least 1 MF";
    /// <summary>
    /// Blocks entry only into locations with Known enemy units.
    /// TOOLTIP_BYPASS_ENEMY_UNITS_IN_LOCATION drops the word Known for bypass.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION = "Not allowed to move into Location that contains Known enemy Units";
    public static string TOOLTIP_MOVEMENT_UNIT_PINNED = "Pinned Units cannot move";
    public static string TOOLTIP_MOVEMENT_UNIT_BROKEN = "Broken Units cannot move";
    public static string TOOLTIP_MOVEMENT_UNIT_MELEE = "Units in Melee cannot move";
    public static string TOOLTIP_MOVEMENT_UNIT_TI = "Immobilized Infantry cannot move";
    public static string TOOLTIP_MOVEMENT_UNIT_PREP_FIRED = "Units that have Prep Fired cannot move";
    public static string TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE = "Units that are marked for Opportunity Fire cannot move";
    public static string TOOLTIP_MOVEMENT_OFFBOARD = "Offboard Units can only move in their player's ATTACKER turn";
    public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_PLAYER = "Only Attacker can Declare Double Time";
    public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_SELECTION = "Select Units to Declare Double Time";
    /// <summary>
    /// The Double Time texts each name one reason a unit may not declare. The reasons are already
    /// Exhausted, already Assaulting, not in Good Order, a wounded SMC, or Exhausted at the start
    /// of the phase.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_EXHAUSTED = "One or more Units is already Exhausted";
    public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_ASSAULTING = "One or more Units is already using Assault Movement";
    public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_GOOD_ORDER = "One or more Units is not in Good Order";
    public static string TOOLTIP_MOVEMENT_DOUBLE_TIME_WOUNDED = "One or more SMC is wounded";
    public static string TOOLTIP_MOVEMENT_DOUBLE_WAS_EXHAUSTED = "One or more Units were Exhausted at the start of the Movement Phase";
    /// <summary>
    /// The Bypass and Dash texts require an unfinished special move to be completed before other
    /// movement. The texts that follow limit where such a move may continue.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED = "You first have to end all Bypass moves by moving the Units into a hex";
    public static string TOOLTIP_MOVEMENT_DASH_NOT_ENDED = "You first have to end all Dash moves by moving the Units into the Dash target location";
    public static string TOOLTIP_MOVEMENT_BYPASS_ENTERABLE_HEXES = "Bypassing Units can only continue their move to one of the connecting hexes";
    public static string TOOLTIP_MOVEMENT_DASH_ENTERABLE_LOC = "Dashing Units can only continue their move to the Dash target Location";
    /// <summary>
    /// Refers to a stack that mixes units that have already moved with units that have not.
    /// </summary>
    public static string TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW = "Stack cannot contain new Units and those that have moved already";

    // Bypass movement
    public static string TOOLTIP_BYPASS_PHASE = "Bypass movement only possible in Movement Phase";
    public static string TOOLTIP_BYPASS_SELECT_STACK = "Select units for Bypass move and the hexsides of the obstacle hex";
    public static string TOOLTIP_BYPASS_ENEMY_UNITS_IN_LOCATION = "Not allowed to bypass Location that contains enemy Units";
    /// <summary>
    /// Names Wood and Building as the only obstacle types that can be bypassed.
    /// </summary>
    public static string TOOLTIP_BYPASS_TERRAIN = "Only Wood and Building obstacles can by Bypassed";
    /// <summary>
    /// The count of 3 Open Ground hexsides is literal text. Selecting 4 hexsides would fall outside
    /// this wording.
    /// </summary>
    public static string TOOLTIP_BYPASS_HEXSIDES = "Select up to 3 Open Ground hexsides around the obstacle";
    /// <summary>
    /// Checks the MF that remain after the bypass, which must cover entering the next hex. This
    /// differs from TOOLTIP_MOVEMENT_NOT_ENOUGH_MF, which is about the current step.
    /// </summary>
    public static string TOOLTIP_BYPASS_MF_AFTER = "Not enough MF left to enter adjacent hex after Bypass";
    public static string TOOLTIP_BYPASS_STACK_SPLIT = "All bypassing Units must continue their move together";
    public static string TOOLTIP_BYPASS_NO_ASSAULT = "Assaulting Units cannot Bypass";

    // Minimum Movement
    public static string TOOLTIP_MINIMUM_MOVE_NO_ASSAULT = "Assaulting Units cannot use Minimum Move";

    // Assault Movement
    public static string TOOLTIP_ASSAULT_OFFBOARD = "Offboard Units can only be declared using Assault Movement in their Attacker turn";
    /// <summary>
    /// Same meaning as TOOLTIP_MOVEMENT_UNIT_ALREADY_SPENT_MF, in a separate field with slightly
    /// different spelling. Edits must be made in each field.
    /// </summary>
    public static string TOOLTIP_ASSAULT_MF_SPENT = "One or more Units already spent MF";
    public static string TOOLTIP_ASSAULT_SELECT = "Select Units to declare using Assault Movement";
    public static string TOOLTIP_ASSAULT_CX = "Units cannot be Exhausted already";
    public static string TOOLTIP_ASSAULT_ALREADY = "One or more Units already uses Assault Movement";
    /// <summary>
    /// The assault texts state two bounds. Assaulting units keep some MF unspent, and they move at
    /// most one location.
    /// </summary>
    public static string TOOLTIP_ASSAULT_MF_REMAINING = "Assaulting Units cannot spent all their MF";
    public static string TOOLTIP_ASSAULT_ONE_LOCATION = "Assaulting Units cannot move more than one Location";

    // Dash Movement
    public static string TOOLTIP_DASH_ROAD_LOCATION = "Adjacent Locations must be a Road";
    /// <summary>
    /// Asks for two locations at once: an adjacent road location and the Dash target across the
    /// street. TOOLTIP_DASH_ROAD_LOCATION covers a first location that is not a road.
    /// </summary>
    public static string TOOLTIP_DASH_ROAD_LOCATION_SELECT = "Select one Road Location ADJACENT to moving Units and a Dash target Location across the street";
    public static string TOOLTIP_DASH_NOT_ENOUGH_MF = "All Units must provide sufficient MF to reach the Dash target Location";
    /// <summary>
    /// Only Smoke Grenade placement may come before a Dash. Any other MF spent first falls under
    /// this text.
    /// </summary>
    public static string TOOLTIP_DASH_MF_SPENT = "No MF expenditure except for placing Smoke Grenades allowed before Dash move";
    public static string TOOLTIP_DASH_STACK_SPLIT = "All dashing Units must continue their move together";
    public static string TOOLTIP_DASH_ASSAULTING = "Assaulting Units cannot use Dash";
    public static string TOOLTIP_DASH_ENEMY_UNITS_IN_LOCATION = "Not allowed to Dash into a target Location that contains Known Enemies";

    // Place DC during friendly movement phase
    public static string TOOLTIP_PLACE_DC = "Only Attacker can Place DC during his Movement Phase";
    public static string TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION = "Select a DC to Place and an ADJACENT location";
    public static string TOOLTIP_PLACE_DC_OFFBOARD = "Selected SW is offboard";
    public static string TOOLTIP_PLACE_DC_UNPOSSESSED = "DC is unpossessed";
    public static string TOOLTIP_PLACE_DC_ALREADY = "DC has been Placed already";
    /// <summary>
    /// Like TOOLTIP_THROW_DC_ADJACENT, this limits the DC to an adjacent location. The placement
    /// texts do not add the level restriction that throwing has.
    /// </summary>
    public static string TOOLTIP_PLACE_DC_ADJACENT = "DC can only be placed in ADJACENT location";
    /// <summary>
    /// Same text as TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER. Each is its own field.
    /// </summary>
    public static string TOOLTIP_PLACE_DC_UNIT_GOOD_ORDER = "Unit must be in Good Order";

    // Throw DC during friendly or enemy movement phases
    public static string TOOLTIP_THROW_DC_PHASE = "DC can be Thrown only in your own friendly fire phase or as First Fire";
    /// <summary>
    /// Wants exactly one DC plus one target location. The location must be adjacent and at the same
    /// or a lower level, and TOOLTIP_THROW_DC_ADJACENT and TOOLTIP_THROW_DC_LEVEL split out those
    /// two checks.
    /// </summary>
    public static string TOOLTIP_THROW_DC_SELECT_HEX_AND_LOCATION = "Select ONLY a DC to Throw and an adjacent Location at same/lower level";
    public static string TOOLTIP_THROW_DC_GOOD_ORDER = "Possessing Unit is not in Good Order";
    public static string TOOLTIP_THROW_DC_PINNED = "Possessing Unit is Pinned";
    public static string TOOLTIP_THROW_DC_FF_LOCATION = "Select Location the Moving Stack is in";
    public static string TOOLTIP_THROW_DC_OFFBOARD = "DC is offboard";
    public static string TOOLTIP_THROW_DC_ADJACENT = "DC can only be thrown into adjacent Location";
    public static string TOOLTIP_THROW_DC_LEVEL = "DC can only be thrown at same/lower level Location";
    /// <summary>
    /// Adds a building condition: a staircase, or an Open Ground level of a building hex that is
    /// not interior.
    /// </summary>
    public static string TOOLTIP_THROW_DC_BUILDING = "Staircase required or an Open Ground level of non-interior building hex";

    // First Fire
    public static string TOOLTIP_FIRST_FIRE_PLAYER = "Only Defender can Defensive First Fire";
    /// <summary>
    /// Asks for the Moving Stack's last location. During a Bypass, it asks instead for the external
    /// location or the specific vertex or hexside.
    /// </summary>
    public static string TOOLTIP_FIRST_FIRE_SELECT_LOC_2 = "Select Location of last Moving Stack in, if in Bypass select the external Location or specific Vertex/Hexside";
    public static string TOOLTIP_FIRST_FIRE_SELECT_UNITS = "Select DEFENDER units to First Fire and have not First Fired yet";
    public static string TOOLTIP_FIRST_FIRE_SELECT_LOC = "Select Location with Moving Stack to fire at";
    public static string TOOLTIP_FIRST_FIRE_OFFBOARD = "You cannot fire at Offboard Units";
    public static string TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT = "No more Units to attack";
    /// <summary>
    /// Caps Defensive First Fire at the MF the ATTACKER spent in that location. For example, 2 MF
    /// spent there allows at most 2 such attacks, by the text's wording.
    /// </summary>
    public static string TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF = "Defensive First Fire is not allowed more often than MF spent in that location by ATTACKER";
    /// <summary>
    /// The transfer texts sit under the First Fire heading. They require exactly 2 units and one
    /// SW, with both units in the same location, in Good Order and unpinned.
    /// </summary>
    public static string TOOLTIP_TRANSFER_SW_SELECT = "Select 2 units and one SW to be transfered between them";
    public static string TOOLTIP_TRANSFER_SW_TWO_UNITS = "Select only 2 units and one SW to be transfered between them";
    public static string TOOLTIP_TRANSFER_SW_SAME_LOCATION = "Units must be in same location";
    public static string TOOLTIP_TRANSFER_SW_GOOD_ORDER = "Units must be in Good Order and unpinned";

    // Disassemble / Reassemble SW
    public static string TOOLTIP_DISASSEMBLE_SW_SELECT = "Select 1 unit and 1 of its Support Weapons to re/disassemble";
    public static string TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER = "Unit must be in Good Order";
    /// <summary>
    /// Only MMG or HMG can be disassembled, and TOOLTIP_DISASSEMBLE_SW_NATIONALITY excludes Russian
    /// MGs further. The two checks are separate texts.
    /// </summary>
    public static string TOOLTIP_DISASSEMBLE_SW_TYPE = "Only MMG or HMG can be disassembled";
    public static string TOOLTIP_DISASSEMBLE_SW_NATIONALITY = "Russian MGs cannot be disassembled";
    public static string TOOLTIP_DISASSEMBLE_POSSESSION = "Support Weapon must be possessed by Unit";
    /// <summary>
    /// Pair with TOOLTIP_ASSEMBLE_ALREADY, because one action toggles between the two states named
    /// in TOOLTIP_DISASSEMBLE_SW_SELECT.
    /// </summary>
    public static string TOOLTIP_DISASSEMBLE_ALREADY = "Support Weapon is already disassembled";
    public static string TOOLTIP_ASSEMBLE_ALREADY = "Support Weapon is already assembled";
    public static string TOOLTIP_DISASSEMBLE_USAGE_COUNT = "Infantry has already used too many Support Weapons";

    // Recover SW via Movement
    public static string TOOLTIP_RECOVER_SW_PLAYER = "Only Attacker can Recover SW";
    public static string TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW = "Select 1 infantry unit and 1 SW to recover";
    public static string TOOLTIP_RECOVER_SW_MUST_BE_UNPOSSESSED = "Select a SW that is unpossessed";
    /// <summary>
    /// Each infantry unit may try to recover a given SW only once. The limit applies per unit and
    /// per SW.
    /// </summary>
    public static string TOOLTIP_RECOVER_SW_SELECT_UNUSED_INFANTRY = "Infantry has already tried to recover this SW. Only allowed once.";
    /// <summary>
    /// The cost of 1 MF is literal text. For example, a unit with 0 MF left cannot pay it.
    /// </summary>
    public static string TOOLTIP_RECOVER_SW_MF = "Not enough MF left, costs 1 MF";
    public static string TOOLTIP_RECOVER_SW_LOCATION = "Recovered SW not in same Location as Unit";
    public static string TOOLTIP_RECOVER_SW_NOT_OWN_UNIT = "Not your Unit";
    public static string TOOLTIP_RECOVER_SW_GOOD_ORDER = "Infantry must be in Good Order and unpinned";

    // Drop SW during friendly movement phase, DF
    public static string TOOLTIP_DROP_SW_SELECT_ATTACKER_UNIT = "Select an one of your units in possession of a SW";
    public static string TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW = "Select one unit in possession of a SW";
    public static string TOOLTIP_DROP_SW_SELECT_ONLY_UNITS_IN_POSSESSION_OF_SW = "Select only one unit in possession of a SW";
    /// <summary>
    /// The drop texts escalate from selecting a unit to selecting the SW together with the unit
    /// that possesses it. The middle two differ by the word "only".
    /// </summary>
    public static string TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT = "Select a SW and its possessing unit";

    // Repair SW
    public static string TOOLTIP_REPAIR_SW_SELECT_MALFUNCTIONED_SW = "Select a Support Weapon that has malfunctioned";
    public static string TOOLTIP_REPAIR_SW_TOO_MANY_REPAIR_ATTEMPTS = "This Infantry unit has exhausted its repair capacity";
    /// <summary>
    /// The repair texts limit attempts per unit overall
    /// (TOOLTIP_REPAIR_SW_TOO_MANY_REPAIR_ATTEMPTS) and per unit and SW pair (this one).
    /// </summary>
    public static string TOOLTIP_REPAIR_SW_ALREADY_TRIED = "This Infantry unit has tried to repair this Support Weapon already";

    // Advance after Close Combat
    public static string TOOLTIP_ADVANCE_PLAYER = "Only Attacker can Advance";
    /// <summary>
    /// The advance texts largely mirror the movement texts above. TOOLTIP_ADVANCE_UNIT_TI has the
    /// same text as TOOLTIP_MOVEMENT_UNIT_TI, in a separate field.
    /// </summary>
    public static string TOOLTIP_ADVANCE_SELECT_HEX_AND_STACK = "Select stack to move and hex to move to";
    public static string TOOLTIP_ADVANCE_SELECT_UNITS_FROM_ONE_LOCATION = "Select units from same Location to move together";
    public static string TOOLTIP_ADVANCE_SELECT_MOVEABLE_UNIT = "Select at least one moveable Unit in stack";
    public static string TOOLTIP_ADVANCE_SELECT_HEX_ADJACENT = "Select hex adjacent to stack";
    public static string TOOLTIP_ADVANCE_SW_UNPOSSESSED = "Selected Support Weapon is unpossessed";
    public static string TOOLTIP_ADVANCE_UNIT_PINNED = "One ore more Units are pinned";
    /// <summary>
    /// Exhausted units are barred only from Difficult Terrain. This is narrower than the Double
    /// Time texts, which bar any Exhausted unit.
    /// </summary>
    public static string TOOLTIP_ADVANCE_UNIT_CX = "Exhausted Unit cannot advance in Difficult Terrain";
    public static string TOOLTIP_ADVANCE_UNIT_BROKEN = "Unit is broken and cannot Advance";
    public static string TOOLTIP_ADVANCE_UNIT_MELEE = "Unit is in Melee and cannot Advance";
    public static string TOOLTIP_ADVANCE_UNIT_ALREADY_ADVANCED = "At least 1 Unit already Advanced";
    public static string TOOLTIP_ADVANCE_UNIT_TI = "Immobilized Infantry cannot move";
    public static string TOOLTIP_ADVANCE_MF = "Onr or more Units do not provide enough MF";

    // Final Fire
    public static string TOOLTIP_FINAL_FIRE_PLAYER = "Only Defender can Defensive Fire";
    public static string TOOLTIP_FINAL_FIRE_ATTACKING_UNITS_AND_UNITS_TO_ATTACK = "Select one or more attacking and defending units";
    public static string TOOLTIP_FINAL_FIRE_SELECT_DEFENDER_UNITS = "Select one or more Defender units";
    /// <summary>
    /// Worded per unit. TOOLTIP_DEFENDER_UNIT_HAS_FINAL_FIRED below words the same condition for
    /// units and SWs together.
    /// </summary>
    public static string TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED = "Unit(s) have Final Fired already";
    public static string TOOLTIP_FINAL_FIRE_SW_MALFUNCTIONED = "A participating SW is malfunctioned";
    public static string TOOLTIP_FINAL_FIRE_ATTACKING_UNIT_NOT_IN_GOOD_ORDER = "One or more Unit(s) are not in Good Order";

    // Rout Phase
    public static string TOOLTIP_ROUT_SELECT_UNIT_TO_BREAK = "Select a Unit to Voluntary Break";
    public static string TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS = "Select only unbroken Infantry";
    public static string TOOLTIP_ROUT_SELECT_UNIT = "Select a Unit to Rout";
    public static string TOOLTIP_ROUT_SELECT_UNITS_TO_ROUT = "Select a Unit that CAN or MUST rout";
    public static string TOOLTIP_ROUT_SELECT_UNITS_FROM_ONE_LOCATION = "Select only units in same Location to rout together";
    public static string TOOLTIP_ROUT_SELECT_HEX = "Select a Location to rout to that is on the way to a target hex";
    public static string TOOLTIP_ROUT_NO_ROUT_PATH = "No valid Rout path possible";
    /// <summary>
    /// Accepts a location on an alternative route only when that route costs the same MF as the
    /// valid path.
    /// </summary>
    public static string TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH = "Select a Location that is part of a valid path or on an alternative route with equal MF cost";
    public static string TOOLTIP_ROUT_NOT_ENOUGH_MF = "The selected Unit does not have enough MF";
    /// <summary>
    /// Forbids moving toward a Known enemy or ending up adjacent to one.
    /// </summary>
    public static string TOOLTIP_ROUT_CLOSER_TO_ENEMY = "Unit can't move towards a Know enemy or ADJACENT to it";
    public static string TOOLTIP_ROUT_NOT_ADJACENT = "Selected Location is not ADJACENT to Unit's location";
    public static string TOOLTIP_ROUT_MF_SPENT = "Unit has spent all MF";
    public static string TOOLTIP_ROUT_IS_PINNED = "Unit has was pinned in Interdiction and cannot continue to Rout";
    /// <summary>
    /// The only rout text that asks the player to wait rather than reject a choice.
    /// </summary>
    public static string TOOLTIP_ROUT_TEST_RUNNING = "Processing Rout requirements, please wait";

    // Close Combat
    public static string TOOLTIP_CLOSE_COMBAT_PHASE = "Close Combat only possible in Close Combat Phase";
    /// <summary>
    /// A wait message, like TOOLTIP_ROUT_TEST_RUNNING.
    /// </summary>
    public static string TOOLTIP_CLOSE_COMBAT_SETUP = "Wait while Close Combat locations are determined";
    public static string TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED = "SMC already locked";
    /// <summary>
    /// The close combat texts imply an order. Both players lock their SMC, then the Attacker
    /// submits, then the attacks are resolved, and only then can the phase end
    /// (TOOLTIP_CLOSE_COMBAT_CLOSE_COMBAT_NOT_RESOLVED).
    /// </summary>
    public static string TOOLTIP_CLOSE_COMBAT_LOCK_SMC_FIRST = "Both player have to lock their SMC first before Close Combat";
    public static string TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED = "Close Combat attack has been submitted already";
    public static string TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED = "Close Combat attack has been resolved already";
    public static string TOOLTIP_CLOSE_COMBAT_WAIT_FOR_ATTACKER = "Wait for Attacker to submit Close Combat attack first";
    public static string TOOLTIP_CLOSE_COMBAT_BROKEN_MUST_WITHDRAW = "Withdraw all broken Units in Melee to ADJCENT location void of Known enemies";
    public static string TOOLTIP_CLOSE_COMBAT_INVALID_HEX = "Invalid Hex";
    public static string TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION = "Select a CC location";
    public static string TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER = "Select the CC location mentioned in the event";
    /// <summary>
    /// Group assignments stay fixed until both players have locked their SMC, which is the same
    /// precondition as TOOLTIP_CLOSE_COMBAT_LOCK_SMC_FIRST.
    /// </summary>
    public static string TOOLTIP_CLOSE_COMBAT_CANT_CHANGE_BEFORE_SMC_LOCKED = "You cannot change group assignments before not both players have locked their SMC";
    /// <summary>
    /// The row and unit ID texts describe bad input rather than a game rule: the row index or unit
    /// ID is invalid, the row does not exist, or the unit is not part of the CC location.
    /// </summary>
    public static string TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT = "No valid row index or unit ID";
    public static string TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC = "Unit is not part of CC in this location";
    public static string TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS = "Row to be assigned to does not exist";
    public static string TOOLTIP_CLOSE_COMBAT_NO_VALID_UNIT_IDS = "No valid unit ID(s)";
    public static string TOOLTIP_CLOSE_COMBAT_CLOSE_COMBAT_NOT_RESOLVED = "You must resolve all Close Combat Attacks first before ending the phase";
    public static string TOOLTIP_CLOSE_COMBAT_NOT_YOUR_UNITS = "Not your units";
    /// <summary>
    /// Ambush withdrawal happens before the attacks
    /// (TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_SELECTION). Melee withdrawal happens after them
    /// (TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SELECTION).
    /// </summary>
    public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_AMBUSH = "You don't have Ambush status in this CC location";
    public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ADJACENT = "Target location is not ADJACENT to CC location";
    public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_PINNED = "One or more Units are pinned";
    public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ENEMY = "Cannot withdraw into location containing Known enemy Unit";
    public static string TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_SELECTION = "Select one or more Units to withdraw from Ambush before attacks are executed";
    public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SELECTION = "Select one or more Units to withdraw from Melee after all attacks have been resolved";
    public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ONE_LOCATION = "Select only Units from one Melee location";
    public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_NOT_IN_MELEE = "At least one Unit is not in Melee";
    public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT = "Select ADJACENT location to withdraw to";
    public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ALREADY = "One or more Units already marked for Withdrawel";
    /// <summary>
    /// An SMC that is assigned to an MMC withdraws together with it, in either direction.
    /// </summary>
    public static string TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SMC_ASSIGNED = "To withdraw a SMC assigned to MMC (and vice versa) withdraw both";


    // Selection of attacked Units via Fire Attack UI
    public static string TOOLTIP_SELECT_ATTACKED_UNITS = "Select Units/Locations to be attacked";
    /// <summary>
    /// The SW usage limits per fire attack are literal counts in the text: 1 for an SMC, 1 for a
    /// half squad and 2 for a squad.
    /// </summary>
    public static string TOOLTIP_SMC_SW_USAGE_COUNT = "SMC may not use more than 1 Support Weapon in Fire Attack";
    public static string TOOLTIP_HALFSQUAD_SW_USAGE_COUNT = "Half Squad may not use more than 1 Support Weapon in Fire Attack";
    public static string TOOLTIP_SQUAD_SW_USAGE_COUNT = "Squad may not use more than 2 Support Weapons in Fire Attack";
    public static string TOOLTIP_SW_UNPOSSESSED = "One or more Support Weapons is unpossessed";
    public static string TOOLTIP_SW_MALFUNCTIONED = "One or more Support Weapons are malfunctioned";
    public static string TOOLTIP_SW_FIRE_LANE = "Support Weapon has laid Fire Lane and cannot participate in First Fire attacks";
    public static string TOOLTIP_SW_AFPH_LIMIT = "No MMG or HMG that has moved may fire in this phase";
    public static string TOOLTIP_ATTACKING_UNIT_NOT_IN_GOOD_ORDER = "One or more attacking Units are not in Good Order";
    public static string TOOLTIP_DEFENDER_UNIT_HAS_FIRST_FIRED = "One or more Defender Units/Support Weapons have First Fired already";
    public static string TOOLTIP_DEFENDER_UNIT_HAS_FINAL_FIRED = "One or more Defender Units/Support Weapons have Final Fired already";
    /// <summary>
    /// A Defender that has already First Fired is limited to targets in the same hex or adjacent,
    /// and only as Area Fire.
    /// </summary>
    public static string TOOLTIP_FINAL_FIRE_RANGE = "Defender Units that already have First Fired can only attack against adjacent or same hex Attacker as Area Fire";
    /// <summary>
    /// Subsequent First Fire requires an earlier First Fire. It is limited to normal range and must
    /// target the closest Known enemy, per the next two texts.
    /// </summary>
    public static string TOOLTIP_DEFENDER_UNIT_HAS_NOT_FIRST_FIRED = "Defender Unit that has not First Fired yet cannot Subsquent First Fire";
    public static string TOOLTIP_SUBSEQUENT_FIRST_FIRE_RANGE = "Subsequent First Fire is limited to a Units' normal range";
    public static string TOOLTIP_SUBSEQUENT_FIRST_FIRE_KNOWN_ENEMY = "Subsequent First Fire must be directed at closest Known enemy Unit";
    /// <summary>
    /// Final Protective Fire requires an earlier Final Fire, and
    /// TOOLTIP_FINAL_PROTECTIVE_FIRE_RANGE limits it to the same hex or adjacent.
    /// </summary>
    public static string TOOLTIP_DEFENDER_UNIT_HAS_NOT_FINAL_FIRED = "Defender Unit that has not Final Fired yet cannot Final Protective Fire";
    public static string TOOLTIP_FINAL_PROTECTIVE_FIRE_RANGE = "Final Protective Fire is limited to same hex or ADJACENT ATTACKER units";
    /// <summary>
    /// Allows a level difference of up to 2. For example, a difference of 3 falls under this text.
    /// </summary>
    public static string TOOLTIP_FLAMETHROWER_LEVELS = "Flamethrower can not attack against locations > 2 level difference";
    public static string TOOLTIP_DC_FIRE_ATTACK = "DC cannot be used in Fire Attack, use Throw DC";
    public static string TOOLTIP_FIRE_LANE_MG = "Only Machine Guns can declare a Fire Lane";
    /// <summary>
    /// The Fire Lane texts require an MG whose operator has not First Fired or been Pinned. The
    /// range must be within normal range, the target must be on the same level, and the MG must not
    /// have declared a Fire Lane already.
    /// </summary>
    public static string TOOLTIP_FIRE_LANE_FIRST_FIRE = "Machine Guns & Operators must not have First Fired yet";
    public static string TOOLTIP_FIRE_LANE_OPERATOR_PINNED = "Operator may not be Pinned";
    public static string TOOLTIP_FIRE_LANE_RANGE = "Range cannot exceed normal range of Machine Gun";
    public static string TOOLTIP_FIRE_LANE_ALREADY = "Machine Gun already declared Fire Lane";
    public static string TOOLTIP_FIRE_LANE_SELECT_LOC = "Select Location with enemy Moving Stack";
    public static string TOOLTIP_FIRE_LANE_SELECT_UNITS = "Select DEFENDER Machine Guns to declare Fire Lane";
    public static string TOOLTIP_FIRE_LANE_LEVEL = "Machine Gun and target Location must be on same level";
    public static string TOOLTIP_FIRE_GROUP_LOCATIONS_ADJACENT = "All Locations of a Fire Group must be ADJACENT";
    /// <summary>
    /// Multi-location fire groups need adjacent locations and a leader in every location.
    /// </summary>
    public static string TOOLTIP_FIRE_GROUP_LEADER_IN_EVERY_LOCATION = "In multi Location Fire Groups a Leader must be present in each Location";
    public static string TOOLTIP_FIRE_GROUP_LEADER_DIRECTING_DIFFERENT_FG = "One ore more leader directs different Fire Group than before";
    public static string TOOLTIP_FIRE_GROUP_FLAMETHROWER_OR_DC = "Flamethrower or Demolition Charge cannot be part of a Fire Group";
    public static string TOOLTIP_FIRE_GROUP_CA = "One or more SW cannot shoot at Locations outside of their CA";

    // Spraying fire
    public static string TOOLTIP_SPRAYING_FIRE = "Not all selected Units capable of Spraying Fire, select only 1 Location";
    public static string TOOLTIP_SPRAYING_FIRE_SW = "Not all selected SWs capable of Spraying Fire, select only 1 Location";
    public static string TOOLTIP_SPRAYING_FIRE_TOO_MANY_LOCATIONS = "Select only 2 Locations for Spraying Fire";
    public static string TOOLTIP_SPRAYING_LOCATIONS_ADJACENT = "Locations for Spraying Fire must be ADJACENT";
    public static string TOOLTIP_SPRAYING_DISTANCE_MMC = "Squads can use Spraying Fire up to distance of 3 Hexes";
    public static string TOOLTIP_SPRAYING_FIRE_LANE = "You cannot use Spraying Fire while using MGs for which a Fire Lane is declared";

    // Advancing Fire
    public static string TOOLTIP_ADV_FIRE_PLAYER = "Only Attacker can Advancing Fire";
    /// <summary>
    /// The Advancing Fire texts mirror the Prep Fire texts.
    /// TOOLTIP_ADV_FIRE_ATTACKER_UNIT_HAS_PREP_FIRED repeats TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED
    /// word for word.
    /// </summary>
    public static string TOOLTIP_ADV_FIRE_ATTACKING_UNITS_AND_UNITS_TO_ATTACK = "Select one or more Attacker and Defender Units";
    public static string TOOLTIP_ADV_FIRE_SELECT_ATTACKER_UNITS = "Select Attacker units";
    public static string TOOLTIP_ADV_FIRE_ATTACKER_UNIT_HAS_PREP_FIRED = "One ore more Attacker Units/Support Weapons has Prep Fired already";
    public static string TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER = "One or more Attacker Units are not in Good Order";

    // Advancing Fire Event
    public static string TOOLTIP_ADV_FIRE_DC_SELECT = "Select an Operably Placed DC";
    public static string TOOLTIP_ADV_FIRE_DC_NOT_OPERABLY_PLACED = "DC is not operably Placed";
    /// <summary>
    /// Every operably Placed DC has to be resolved before the phase can end.
    /// </summary>
    public static string TOOLTIP_ADV_RESOLVE_PLACED_DC_BEFORE_END_PHASE = "Resolve all DC operably Placed first";

    // Map Editor
    public static string TOOLTIP_MAP_EDITOR_STAIRWELL_ADJACENT = "Select 2 vertically adjacent locations of the same building";
    public static string TOOLTIP_MAP_EDITOR_STAIRWELL_NONE = "No stairwell between selected locations";

    // Sniper
    public static string TOOLTIP_SETUP_SELECT_SNIPER = "Select your Sniper and a location to place it to";
    /// <summary>
    /// Refers to hexes highlighted in blue. The colour is only text here and is not linked to any
    /// value in this class.
    /// </summary>
    public static string TOOLTIP_SETUP_SNIPER_LOCATION = "Select a valid hex (highlighted in blue) to place Sniper to";
    public static string TOOLTIP_SETUP_SNIPER_MUST_PLACE = "Sniper must be placed before commit";

    // Search
    public static string TOOLTIP_SEARCH_ACTOR = "Only ATTACKER can perform Search";
    public static string TOOLTIP_SEARCH_SELECT = "Select MMC Unit(s) to perform Search";
    public static string TOOLTIP_SEARCH_OFFBOARD = "Offboard Unit(s) cannot Search";
    public static string TOOLTIP_SEARCH_PINNED = "Pinned Unit(s) cannot Search";
    public static string TOOLTIP_SEARCH_GOOD_ORDER = "Unit(s) must be in Good Order for Search";
    public static string TOOLTIP_SEARCH_MF = "Unit(s) move has ended already or no MF left";
    /// <summary>
    /// Same text as TOOLTIP_PLACE_SMOKE_FIRE and TOOLTIP_MOPUP_FIRE. All three are separate fields.
    /// </summary>
    public static string TOOLTIP_SEARCH_FIRE = "Unit(s) have fired or marked to be fired";
    public static string TOOLTIP_SEARCH_ASSAULTING = "Assaulting Units cannot Search";
    /// <summary>
    /// Ends with a colon and a space, so text joined directly after it follows the space. For
    /// example, appending 2 gives "Select one or more surrounding Hexes up to: 2".
    /// </summary>
    public static string TOOLTIP_PERFORM_SEARCH_HEXES = "Select one or more surrounding Hexes up to: ";
    public static string TOOLTIP_PERFORM_SEARCH_HEX_ADJACENT = "Selected Hexes must be adjacent";
    /// <summary>
    /// Ends with ": " like TOOLTIP_PERFORM_SEARCH_HEXES. For example, appending 3 gives "Select
    /// only number of Hexes up to: 3".
    /// </summary>
    public static string TOOLTIP_PERFORM_SEARCH_HEX_COUNT = "Select only number of Hexes up to: ";
    
    // Place Smoke
    public static string TOOLTIP_PLACE_SMOKE_ACTOR = "Only ATTACKER can place smoke grenade during his Movement Phase";
    public static string TOOLTIP_PLACE_SMOKE_SELECT = "Select 1 MMC to place smoke grenade";
    /// <summary>
    /// Placing smoke needs exactly 1 MMC and 1 location. The location is either the unit's own
    /// location or adjacent to it.
    /// </summary>
    public static string TOOLTIP_PLACE_SMOKE_SELECT_LOC = "Select 1 Location to place smoke grenade into";
    public static string TOOLTIP_PLACE_SMOKE_CAPABILITY = "Selected Unit does not have smoke placement capability";
    public static string TOOLTIP_PLACE_SMOKE_OFFBOARD = "Offboard Unit(s) cannot Place Smoke";
    public static string TOOLTIP_PLACE_SMOKE_PINNED = "Pinned Unit(s) cannot Place Smoke";
    public static string TOOLTIP_PLACE_SMOKE_GOOD_ORDER = "Unit(s) must be in Good Order for Place Smoke";
    public static string TOOLTIP_PLACE_SMOKE_MF = "Unit(s) move has ended already";
    public static string TOOLTIP_PLACE_SMOKE_FIRE = "Unit(s) have fired or marked to be fired";
    public static string TOOLTIP_PLACE_SMOKE_LOC = "Location must be the Units location or ADJACENT to it";
    public static string TOOLTIP_PLACE_SMOKE_MF_LEFT = "Unit does not provide enough MF";
    public static string TOOLTIP_PLACE_SMOKE_LOC_LEVEL = "Target Location is too high";
    /// <summary>
    /// Counts attempts as well as successful placements, so each MMC gets one try.
    /// </summary>
    public static string TOOLTIP_PLACE_SMOKE_HAS_PLACED = "MMC has placed/attempted to place smoke already";

    // Mop Up
    public static string TOOLTIP_MOPUP_ACTOR = "Only ATTACKER can Mop Up";
    public static string TOOLTIP_MOPUP_SELECT = "Select MMC Unit(s) to Mop Up";
    public static string TOOLTIP_MOPUP_OFFBOARD = "Offboard Unit(s) cannot Mop Up";
    public static string TOOLTIP_MOPUP_PINNED = "Pinned Unit(s) cannot Mop Up";
    public static string TOOLTIP_MOPUP_GOOD_ORDER = "Unit(s) must be in Good Order for Mop Up";
    public static string TOOLTIP_MOPUP_FIRE = "Unit(s) have fired or marked to be fired";
    public static string TOOLTIP_MOPUP_MMC = "Only MMC Units can Mop Up";
    public static string TOOLTIP_MOPUP_NOT_IN_BUILDING = "Unit must be inside building";
    public static string TOOLTIP_MOPUP_SAME_BUILDING = "All Units must be in same building";
    public static string TOOLTIP_MOPUP_MULTI_LOC_BUILDING = "Building must be multi location/hex building";
    public static string TOOLTIP_MOPUP_ENEMY_UNIT = "Building must not contain an unbroken, unconcealed enemy Unit";
    /// <summary>
    /// The 2-hex distance is literal text, measured to every uncontrolled ground-level location of
    /// the building.
    /// </summary>
    public static string TOOLTIP_MOPUP_DISTANCE = "Units must be within 2 Hexes of all uncontrolled ground level Locations";
    public static string TOOLTIP_MOPUP_BUILDING_ALREADY = "This building has been mopped up already";
}
