/*
 * Answers a dialog can return, from yes/no to rate, remind, decline and close.
 */
using UnityEngine;

public enum AndroidDialogResult {
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED
}
