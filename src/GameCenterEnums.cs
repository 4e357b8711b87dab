/*
 * Leaderboard scope, leaderboard time span and data delivery mode, with explicit values from 0.
 */
using UnityEngine;

public enum GCCollectionType {
	FRIENDS = 0,
	GLOBAL = 1
}

public enum GCBoardTimeSpan {
	TODAY  = 0,
	WEEK = 1,
	ALL_TIME = 2
}

public enum GameCenterDataSendType {
	RELIABLE = 0,
	UNRELIABLE = 1
}
