/// <summary>
/// Holds plain data for a match-making web service: applications to join a match, matches, match
/// results with new Elo values, open or joinable matches, a generic result envelope and users. Each
/// class has only public fields and an empty constructor, with no behavior. Dates and several IDs
/// are strings, and flags such as isRated and hostwon are ints rather than bools.
/// </summary>
public class JSONApplication {
	public const int APPLICATION_STATUS_CREATED = 0;
	public int id;
	public int matchID;
	public int status;
	public string dateCreated;
	public int applicationUserID;
	public int matchHostID;
	public string applicationUserName;
	public int applicationElo;
	public string hostUserName;
	public string scenarioName;
	
	public JSONApplication() {
	}
}

public class JSONMatch {
	/// <summary>
	/// Possible values for status; this class declares no constant for a status of 0.
	/// </summary>
	public const int MATCH_STATUS_GUEST_ACCEPTED = 1;
	public const int MATCH_STATUS_STARTED = 2;
	public const int MATCH_STATUS_FINISHED = 3;
	public int id;
	public string scenario;
	public int status;
	public int result;
	public string dateCreated;
	public int isRated;
	public string hostRole;
	public string guestUserName;
	public string hostUserName;
	public int guestElo;
	public int hostElo;
	public string lastAutoSave;
	public string lastSave;
	public int applicationsCount;

	public int matchHostID;
	public int matchGuestID;
	
	public int applicationUserID;
	
	public JSONMatch() {
	}
}

public class JSONMatchResult {
	
	public string result;
	public int matchID;
	public string hostRole;
	public string nameHost;
	public string nameGuest;
	public int hostID;
	public int guestID;
	public int newEloValueHost;
	public int newEloValueGuest;
	public int hostwon;
	public int matchStatus;
	
	public JSONMatchResult() {
	}
}

public class JSONOpenJoinMatch {
	
	public string roomID;
	public string id;
	public string scenario;
	public string lastSave;
	public string lastAutoSave;
	public string hostRole;
	
	public JSONOpenJoinMatch() {
	}
}

public class JSONResult {
	
	public string result;
	public string sessionID;
	/// <summary>
	/// Typed as object, so whoever reads it must cast or convert it to the expected shape.
	/// </summary>
	public object payload;
	public int rows;

	public JSONResult() {
	}
}

public class JSONUser {
	
	public int id;
	public string name;
	public int elo;

	public JSONUser() {
	}
}
