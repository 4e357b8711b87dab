/*
 * Four cloud save slot numbers, 0 to 3, kept as int constants.
 */
using UnityEngine;

static public class GoogleCloudSlot {
	public const int SLOT_0 = 0;
	public const int SLOT_1 = 1;
	public const int SLOT_2 = 2;
	public const int SLOT_3 = 3;
}
