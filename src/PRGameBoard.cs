/*
 * Cycles the Image through the _Frame sprites as a flip-book, wrapping back to the first, and
 * clears the array entries on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGameBoard : MonoBehaviour
{
	public Sprite[] _Frame;
    private Image _Image;
	private int count;
    private int idx;

    void Start ()
    {
        count = 0;
        idx = 0;
        _Image=GetComponent<Image>();
	}

	void Update ()
	{

        // count is tested before it increments, so the sprite changes once every 12 updates.
        if (count++ > 10)
        {
            count = 0;

            if (++idx > _Frame.Length - 1)
            {
                idx = 0;
            }
            if (_Frame != null) _Image.sprite = _Frame[idx];
        }
	}

    void OnDestroy()
    {
        for (int i = 0; i < _Frame.Length; i++)
        {
            _Frame[i] = null;
        }
    }
}
