/*
 * Tags a GameObject with the PRUI.UI_TYPE it represents, settable at runtime.
 */
using UnityEngine;

public class PRViewComponent : MonoBehaviour
{
    public PRUI.UI_TYPE Type { get; set; }
}
