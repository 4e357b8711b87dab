/*
 * Base MonoBehaviour for UI layers. It instantiates prefabs from Resources under "Prefab/", either
 * unparented or parented under a given transform, and lets a layer destroy its own GameObject.
 * When the object is destroyed, it stops any iTween animations on it. Subclasses may override
 * onResume, which does nothing here.
 */
using UnityEngine;

/// <summary>
/// Layout
/// </summary>
public abstract class dLayout : MonoBehaviour {

    #region public method
    /// <summary>
    /// 取得此Prefab的GameObject
    /// </summary>
    /// <param name="objectName">folder檔名</param>
    public GameObject getGameObject(string objectName)
    {
        string name = "Prefab/" + objectName;
        return Instantiate(Resources.Load(name)) as GameObject;
    }

    /// <summary>
    /// 增加一層Layout
    /// </summary>
    /// <param name="layoutName">Layout對應的Prefab的Folder</param>
    public GameObject AddLayout(string layoutName)
    {
        string name = "Prefab/" + layoutName;
        GameObject obj = Instantiate(Resources.Load(name)) as GameObject ;
        // Passing false for worldPositionStays keeps the prefab's local position, rotation and
        // scale relative to this parent.
        obj.transform.SetParent(transform, false);
        return obj;
    }
    /// <summary>
    /// 增加一層Layout
    /// </summary>
    /// <param name="parent">父物件</param>
    /// <param name="child">子物件</param>
    public GameObject AddLayout(GameObject parent, GameObject child)
    {
        GameObject obj = Instantiate(child) as GameObject ;
        obj.transform.SetParent(parent.transform, false);
        return obj;
    }
   
    public void RemoveFromParent()
    {
        Destroy(gameObject);
    }

    public virtual void onResume() {}
    #endregion

    void OnDestroy()
    {
        iTween.Stop(gameObject);
    }
}
