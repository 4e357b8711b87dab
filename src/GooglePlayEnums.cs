/*
 * Enums for achievements, leaderboards, connection state, log levels, game requests, real-time
 * rooms and turn-based matches. Most values are explicit, so their numbers matter when converting
 * to and from int. Enums without explicit values count from 0 in declaration order.
 */
using UnityEngine;




public enum GPAchievementState
{
	STATE_UNLOCKED = 0,
	STATE_REVEALED = 1,
	STATE_HIDDEN = 2
}

public enum GPAchievementType
{
	TYPE_STANDARD = 0,
	TYPE_INCREMENTAL = 1
}

public enum GPBoardTimeSpan
{
	TODAY = 0,
	WEEK = 1,
	ALL_TIME = 2
}

/// <summary>
/// GLOBAL is 0 and FRIENDS is 1 here, the reverse of GCCollectionType, so converting through int
/// between the two swaps the scope.
/// </summary>
public enum GPCollectionType
{
	GLOBAL = 0,
	FRIENDS = 1
}


public enum GPConnectionState
{
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}


public enum GPLogLevel
{
	/// <summary>
	/// Implicit values run 0 to 3, ordered from least to most severe.
	/// </summary>
	VERBOSE,
	INFO,
	WARNING,
	ERROR,
}



//--------------------------------------
//  Google Games requests
//--------------------------------------

public enum GPGameRequestType
{
	TYPE_GIFT = 1,
	TYPE_WISH = 2
}






//--------------------------------------
//  RTM
//--------------------------------------

public enum GP_RTM_ParticipantStatus
{
	STATUS_NOT_INVITED_YET = 0,
	STATUS_INVITED = 1,
	STATUS_JOINED = 2,
	STATUS_DECLINED = 3,
	STATUS_LEFT = 4,
	STATUS_FINISHED = 5,
	STATUS_UNRESPONSIVE = 6
}

public enum GP_RTM_RoomStatus
{
	/// <summary>
	/// -1 sits apart from the room statuses, which count up from 0.
	/// </summary>
	ROOM_VARIANT_DEFAULT = -1,
	ROOM_STATUS_INVITING = 0,
	ROOM_STATUS_AUTO_MATCHING = 1,
	ROOM_STATUS_CONNECTING = 2,
	ROOM_STATUS_ACTIVE = 3
}

public enum GP_RTM_MessageType
{
	/// <summary>
	/// GP_RTM_PackageType uses the same numbers, 0 for reliable and 1 for unreliable.
	/// </summary>
	Reliable = 0,
	Unreliable = 1
}

public enum GP_RTM_PackageType
{
	RELIABLE = 0,
	UNRELIABLE = 1
}





//--------------------
// Matches
//--------------------

public enum GP_TBM_MatchesSortOrder
{
	SORT_ORDER_MOST_RECENT_FIRST,
	SORT_ORDER_SOCIAL_AGGREGATION
}

public enum GP_TBM_MatchStatus
{
	MATCH_STATUS_AUTO_MATCHING = 0,
	MATCH_STATUS_ACTIVE = 1,
	MATCH_STATUS_COMPLETE = 2,
	MATCH_STATUS_EXPIRED = 3,
	MATCH_STATUS_CANCELED = 4
}

public enum GP_TBM_MatchTurnStatus
{
	MATCH_TURN_STATUS_INVITED = 0,
	MATCH_TURN_STATUS_MY_TURN = 1,
	MATCH_TURN_STATUS_THEIR_TURN = 2,
	MATCH_TURN_STATUS_COMPLETE = 3
}



public enum GP_InvitationType {
	INVITATION_TYPE_REAL_TIME,
	INVITATION_TYPE_TURN_BASED
}
