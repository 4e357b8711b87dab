/*
 * Outcomes of a license check, plus annotation and size choices for a plus button. Each enum takes
 * implicit values from 0 in declaration order.
 */
using UnityEngine;


public enum AN_LicenseRequestResult {

	RESULT_LICENSED,
	RESULT_RETRY,
	RESULT_NOT_LICENSED,
	ERROR_CHECK_IN_PROGRESS,
	ERROR_INVALID_PACKAGE_NAME,
	ERROR_INVALID_PUBLIC_KEY,
	ERROR_MISSING_PERMISSION,
	ERROR_NON_MATCHING_UID,
	ERROR_NOT_MARKET_MANAGED,
	ERROR_UNKNOWN
}





public enum AN_PlusBtnAnnotation {
	ANNOTATION_NONE,
	ANNOTATION_BUBBLE,
	ANNOTATION_INLINE
}


public enum AN_PlusBtnSize {

	SIZE_SMALL, 
	SIZE_MEDIUM,
	SIZE_TALL,
	SIZE_STANDARD
}
