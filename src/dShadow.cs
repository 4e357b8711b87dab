/*
 * Holds a shadow distance and colour with matching private copies.
 */
using UnityEngine;
using UnityEngine.UI;

public class dShadow : MonoBehaviour
{

    public float _distance = -1f;
    public Color _color = Color.black;

    //--PRIVATE
    private float preDistance = -1f;
    private Color preColor = Color.black;

}
