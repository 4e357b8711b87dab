/*
 * Routes three menu buttons: index 1 opens the login-create view, index 2 opens the login-find
 * view, and index 3 logs in with the entered email and password. Any other index is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGameSaveCreateView : dLayout
{
    public InputField editEmail, editPass;

    public void btnMenuTouch(int index)
    {
        if (index == 1)
        {
            //ログイン情報作成
            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_LOGIN_CREATE);
        }
        else if (index == 2)
        {
            //移行再ログイン

            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_LOGIN_FIND);
        }
        else if (index == 3)
        {
            //ログイン
            string email = editEmail.text;
            string pass = editPass.text;

            if (email.Length == 0 || pass.Length == 0) return;

            // The callback ignores status, so the splash scene reloads whatever result Login
            // reports.
            PRAccount.Instance.Login(email, pass, delegate (int status, Newtonsoft.Json.Linq.JObject json)
            {
                //情報をストアした上で再起動を行う
                //スプラッシュからやり直すしかない

                Application.LoadLevel("PRSplashScene");
            });
        }
    }
}
