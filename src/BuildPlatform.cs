/*
 * Build targets. The values are implicit, from WebPlayer = 0 to WP8 = 4.
 */
using UnityEngine;




public enum BuildPlatform {
	WebPlayer,
	Standalones,
	IOS,
	Android,
	WP8
}
