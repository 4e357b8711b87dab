using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


/// <summary>
/// Parent canvas for popups. _viewBg is the dim backdrop that aniRemovePopup2 restores and hides
/// once the last popup closes.
/// </summary>
public class PRPopupCanvas : dLayout
{
    public GameObject _viewBg;

    // Use this for initialization
    void Start()
    {
        Debug.Log("PRPopupCanvas Start");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
