/*
 * A menu handler where only index 1 acts, opening the save-creation view.
 */
using UnityEngine;

public class PRGameSaveMainView : dLayout
{
    public void btnMenuTouch(int index)
    {
        if (index == 1)
        {
            PRUI.Instance.AddView("PRGameSaveCreateView", true);
        }
    }
}
