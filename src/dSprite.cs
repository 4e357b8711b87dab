/*
 * Puts a texture onto this object's Image as a centred sprite and can scale the object uniformly
 * to fit a target size. Network images are cached on disk under a name derived from the URL's Md5,
 * so later loads read the local file instead of downloading. Bundle images are read synchronously
 * from the asset bundle. The optional handler runs after a network load finishes, whether it
 * succeeded or not.
 */
using UnityEngine.UI;

using System.IO;
using System.Collections;

using UnityEngine;

public class dSprite : MonoBehaviour {
    public delegate void ResponseHandler();

    #region property
    public   Image _image;

    protected ResponseHandler _handler;
    #endregion

    #region public method
    /// <summary>
    /// 使用WWW加載圖片，會依URL使用緩存
    /// </summary>
    /// <param name="url">圖片URL，需要外網</param>
    /// <param name="size">縮放的目標大小，為-1時不縮放</param>
    public void LoadNetImage(string url, Vector2 size)
    {
        LoadNetImage(url, size, null);
    }

    public void LoadNetImage(string url,Vector2 size,ResponseHandler handler)
    {
        // The handler is kept in a single field, so a second load started before the first
        // finishes replaces the first caller's handler.
        _handler=handler;
        StartCoroutine(cacheImage(url,size));
    }

    private IEnumerator cacheImage(string url,Vector2 size)
    {
        string path = dUtils.GetWritablePath(dUtils.Md5(url));
        WWW www;
        if (!File.Exists(path))
		{
            www = new WWW(url);
			yield return www;

			if (www != null && www.isDone && www.error == null)
            {
                // Bytes are written only after a successful download, so a failed request leaves
                // no cache file and is retried next time.
                File.WriteAllBytes(path, www.bytes);
            }
        }
        else
        {
            www = new WWW("file://" + path);
            yield return www;
        }
        if (www != null && www.isDone && www.error == null)
        {
            if (_image == null)
                _image = this.GetComponent<Image>();

            if (_image != null)
            {

                // Create the sprite with src set to the load BG image.
                Texture2D tex = www.texture;
                Rect rect = new Rect(0, 0, tex.width, tex.height);

                //assign the loaded image
                _image.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));

                //調整比例
                if (size.x > -1 && size.y > -1)
                {
                    RectTransform cardTrans = this.GetComponent<RectTransform>();
                    Rect cardSize = cardTrans.rect;
                    float xScale = size.x / cardSize.width;
                    float yScale = size.y / cardSize.height;

                    // The smaller ratio fits the whole rect inside size: a 400x400 rect with size
                    // 200x100 gives ratios 0.5 and 0.25, so the scale is 0.25.
                    float scale = (xScale < yScale) ? xScale : yScale;
                    cardTrans.localScale = new Vector2(scale, scale);
                }
            }
        }

        if (_handler != null)
            _handler();
    }
    

    /// <summary>
    /// 載入assetbundle image
    /// </summary>
    public void LoadBundleImage(string name, Vector2 size)
    {
        // Unlike LoadNetImage, this runs at once; a missing texture or Image leaves the sprite
        // unchanged.
        Texture2D tex = dAssetBundle.FindAsset<Texture2D>("Tracks/", name);

        if (_image == null)
            _image = this.GetComponent<Image>();
        if (_image != null && tex != null)
        {
            Rect rect = new Rect(0, 0, tex.width, tex.height);

            _image.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));

            //調整比例
            if (size.x > -1 && size.y > -1)
            {
                RectTransform cardTrans = this.GetComponent<RectTransform>();
                Rect cardSize = cardTrans.rect;
                float xScale = size.x / cardSize.width;
                float yScale = size.y / cardSize.height;
                float scale = (xScale < yScale) ? xScale : yScale;
                cardTrans.localScale = new Vector2(scale, scale);
            }
        }
    }
    #endregion

    
}
