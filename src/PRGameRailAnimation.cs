/*
 * Loops a vertical texture scroll on every rail renderer, and at start moves them one sorting
 * order back if isPrism is set, or two otherwise.
 */
using UnityEngine;

public class PRGameRailAnimation : MonoBehaviour
{
    public Renderer[] RailMeshRenderer;
    public bool isPrism;
    public bool isPlay = true;
    public float moveSpeed = 0.5f;
    private Vector2 _scrollYPos = new Vector2(0.0f, 0.0f);

    public void StartAnim()
    {
        isPlay = true;
    }

    // Use this for initialization
    void Start()
    {
        int tSortingValue = (isPrism) ? -1 : -2;

        foreach (Renderer r in RailMeshRenderer)
        {
            r.renderer.sortingOrder += tSortingValue;
        }
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step and
        // moveSpeed 0.5 the offset grows by 0.01 per tick and wraps after about 2 s.
        _scrollYPos.y += Time.deltaTime * moveSpeed;

        if (_scrollYPos.y > 1.0f)
        {
            _scrollYPos.y = 0.0f;
        }

        foreach (Renderer r in RailMeshRenderer)
        {
            r.material.mainTextureOffset = _scrollYPos;
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < RailMeshRenderer.Length; i++)
        {
            RailMeshRenderer[i] = null;
        }
    }
}
