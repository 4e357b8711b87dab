/*
 * Outcomes of an in-app purchase resolution, from success to cancelled.
 */
using UnityEngine;

public enum GADInAppResolution {
	RESOLUTION_SUCCESS,
	RESOLUTION_FAILURE,
	RESOLUTION_INVALID_PRODUCT,
	RESOLUTION_CANCELLED
}
