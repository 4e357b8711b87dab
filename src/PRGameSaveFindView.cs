/*
 * A layout whose send-button touch handler has an empty body.
 */
using UnityEngine;

public class PRGameSaveFindView : dLayout
{
    public void btnSendTouch()
    {
    }
}
