/*
 * Popup layout that runs an optional assigned callback from Unity's OnDestroy, so its owner learns
 * when the popup is torn down.
 */
using UnityEngine;

public class PRPopupComponent : dLayout
{
    bool _enableAni = false;
    public bool EnableAni { get { return _enableAni; } set { _enableAni = value; } }

    public delegate void didDistroy();
    public didDistroy _componentDelegate = null;


    private void OnDestroy()
    {
        if (_componentDelegate != null)
            _componentDelegate.Invoke();
    }
}
