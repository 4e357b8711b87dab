/*
 * Signs up a new account by posting the entered email and password to "signup". On status 1 it
 * opens the main view with animation; on any other status nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGameSaveCreateShakeView : dLayout
{
    public InputField editEmail, editPass;

    public void btnCreateTouch()
    {
        if (editEmail.text.Length == 0 || editPass.text.Length == 0) return;

        //HttpによるログインAPI
        var data = new Newtonsoft.Json.Linq.JObject();
        data["email"] = editEmail.text;
        data["pwd"] = editPass.text;

        MSHttpPost.Post(MS.URL("signup"), data, delegate (int status, Newtonsoft.Json.Linq.JObject _json) 
        {
            if (status == 1)
            {
                PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MAIN, true);
            }
        });
    }
}
