/*
 * Gender codes, with 0 as Unknown so the default value is Unknown.
 */
using UnityEngine;

public enum GoogleGender {
	Unknown = 0,
	Male = 1,
	Female = 2
}
