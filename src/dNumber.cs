/*
 * Shows a number as a horizontal row of Image children, one per character, with optional comma
 * grouping. Sprites come from Resources at Number/{type}_{char}, falling back to a sprite of that
 * name inside the Number/tex_{type} texture, or from a caller-supplied array indexed by digit.
 * After building, the RectTransform is sized to the summed glyph widths and the tallest glyph. In
 * animation mode, initNumber only stores the value and string; startAnimation then fills positions
 * right to left, flickering random digits before settling each one, and finally runs a callback.
 */
using UnityEngine;
using UnityEngine.UI;

//public
//var type : type {prefix}_{type}.png
//var isComma : 是否顯示逗號
//var isAnimation : 是否使用動畫

/// <summary>
/// number可使用圖檔Atlas切圖0~9,.,AND細切圖(aaa_0.png 100x100)
/// </summary>
public class dNumber : MonoBehaviour 
{
    public string _type = string.Empty;
    public double _number = 0;
    public bool _isComma = false;
    public bool _isAnimation = false;
    public bool _isDrawGizmos = false;

    /// <summary>
    /// Characters to show, digits plus commas. Each character's index doubles as its child object's
    /// name.
    /// </summary>
    private string _numberString = string.Empty;

    private float _totalWidth = 0;
    /// <summary>
    /// _curPosition is the string index being animated, counting down from the last character;
    /// _curPositionStep counts the frames spent on that index.
    /// </summary>
    private int _curPosition = 0;
    private int _curPositionStep = 0;

    protected CallBackFunc _callBack = null;

    double testNumber = 0;
    bool testEnd = false;
    string testType = string.Empty;
    /// <summary>
    /// The previous random digit, so two consecutive flicker frames never show the same digit.
    /// </summary>
    int _preRandom = 0;


    public delegate void CallBackFunc();
    //----------------------------------------------------------------

    public string NumberString{
        get{
            return _numberString;
        }
    }

    public string Type{
        get{
            return _type;
        }
    }

    //動畫版本
    void initNumberTest(ulong numberInt, string type, bool isComma, bool isAnimation)
    {
        //destroy之前初始化用的child
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // DestroyImmediate removes children at once. Destroy defers removal to the end of the
            // frame, so until then the old children remain beside the new ones.
            if (_isDrawGizmos)
                DestroyImmediate(transform.GetChild(i).gameObject);
            else
                Destroy(transform.GetChild(i).gameObject);
        }

        _type = type;
        _totalWidth = 0;
        _isComma = isComma;
        _isAnimation = isAnimation;
        _number = numberInt;

        if (_isComma)
            _numberString = getComma(numberInt);
        else
            _numberString = numberInt.ToString();

        // Animation mode returns here with no children; runAnimation creates each character's
        // child when it reaches that position.
        if (_isAnimation)
            return;
        //---

        float maxHeight = 0f;
        for (int i = 0; i < _numberString.Length; i++)
        {
            char num = _numberString[i];
            // The child is named by its string index, which is how runAnimation finds it again.
            GameObject obj = new GameObject(i.ToString());
            Image image = obj.AddComponent<Image>();
            string numString = string.Format("Number/{0}_{1}", type, num);
            Sprite sprite = Resources.Load<Sprite>(numString);

            // Fallback to the atlas: for type "gold" and character '7', this looks up sprite
            // gold_7 inside texture Number/tex_gold.
            if (sprite == null)
            {
                string numAtlasString = "Number/tex_" + type;
                string numSpriteString = type + "_" + num;
                sprite = dUtils.GetSpriteFindInTexture(numAtlasString, numSpriteString);
            }

            image.sprite = sprite;
            image.SetNativeSize();
            image.transform.SetParent(transform, false);
            LayoutElement layout = obj.AddComponent<LayoutElement>();
            layout.preferredHeight = image.preferredHeight;
            _totalWidth += image.preferredWidth;
            
            if (image.preferredHeight > maxHeight)
            maxHeight = image.preferredHeight;
        }
        RectTransform rect = GetComponent<RectTransform>();
        // Width is the sum of glyph widths and height is the tallest glyph; glyphs 30, 20 and 30
        // wide and 40 tall give 80x40.
        rect.sizeDelta = new Vector2(_totalWidth, maxHeight);

    }

    //多載
    //靜態版本
    public void initNumber(ulong numberInt, Sprite[] sprites)
    {
        initNumber(numberInt, sprites, _isComma);
    }

    public void initNumber(ulong numberInt, Sprite[] sprites, bool isComma)
    {
        testEnd = true;
        _totalWidth = 0;

        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            //destroy之前初始化用的child

            if (_isDrawGizmos)
                DestroyImmediate(transform.GetChild(i).gameObject);
            else
                Destroy(transform.GetChild(i).gameObject);
        }

        if (isComma)
            _numberString = getComma(numberInt);
        else
            _numberString = numberInt.ToString();

        float maxHeight = 0f;
        for (int i = 0; i < _numberString.Length; i++)
        {
            char num = _numberString[i];
            GameObject obj = new GameObject(i.ToString());
            Image image = obj.AddComponent<Image>();
            // A comma has no digit index, so it gets no sprite from the array.
            int tNum;
            if (!int.TryParse(num.ToString(), out tNum))
                tNum = sprites.Length;
            Sprite sprite = null;
            // Digits index the array directly, so sprites[0] must be the 0 glyph. A digit beyond
            // the end of the array also gets a null sprite.
            if (tNum < sprites.Length)
                sprite = sprites[tNum];
            image.sprite = sprite;
            image.SetNativeSize();
            image.transform.SetParent(transform, false);
            LayoutElement layout = obj.AddComponent<LayoutElement>();
            layout.preferredHeight = image.preferredHeight;
            _totalWidth += image.preferredWidth;

            if (image.preferredHeight > maxHeight)
                maxHeight = image.preferredHeight;
        }


        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(_totalWidth, maxHeight);
      
    }


    /// <summary>
    /// 加入數字精靈圖 
    /// </summary>
    public void initNumber(int numberInt)
    {
        // The int overloads cast to ulong and reuse the component's current _type, _isComma and
        // _isAnimation.
        initNumber((ulong)numberInt, _type, _isComma,_isAnimation);
    }

    /// <summary>
    /// 加入數字精靈圖 
    /// </summary>
    public void initNumber(ulong numberInt)
    {
        initNumber(numberInt, _type, _isComma,_isAnimation);
    }

    /// <summary>
    ///  加入數字精靈圖
    /// </summary>
    public void  initNumber(int numberInt, bool isAnimation)
    {   
        initNumber((ulong)numberInt, _type, _isComma, isAnimation);
    }

    /// <summary>
    /// 加入數字精靈圖
    /// </summary>
    /// <param name="numberInt"></param>
    /// <param name="type">type與圖檔名稱相同</param>
    /// <param name="isComma">是否需要數字用逗號分開</param>
    /// <param name="isAnimation">是否有數字跳動動畫</param>
    public void initNumber(ulong  numberInt, string type, bool isComma, bool isAnimation)
    {
        testEnd = true;
        initNumberTest(numberInt, type, isComma, isAnimation);
    }


    /// <summary>
    /// 開始數字變動動畫
    /// </summary>
    public void startAnimation(CallBackFunc func)
    {
        _callBack = func;
        
        // An earlier initNumber call must have set _numberString and _number.
        _curPosition = _numberString.Length - 1;
        _curPositionStep = 0;

        runAnimation();
    }

    void runAnimation()
    {
        // Past the leftmost character: the callback runs once and the chain of timer steps ends.
        if (_curPosition < 0)
        {
            if (_callBack != null)
                _callBack();

            return;
        }

        if (_isComma)
            _numberString = getComma((ulong)_number);
        else
            _numberString = _number.ToString();

        char num = _numberString[_curPosition];
        string numString = string.Empty;
        if (num != ',')
        {
            // Steps 0 to 4 show a random digit and step 5 shows the real one, so each digit takes
            // six frames; a comma takes one.
            if (_curPositionStep > 4)
                numString = num.ToString();
            else
            {
                int rRandom = 0;
                
                while (_preRandom == rRandom)
                { 
                    // Int Random.Range excludes its upper bound, giving 0 to 8. Because both
                    // values start at 0, the loop always draws at least once.
                    rRandom = Random.Range(0, 9);
                }
                numString = rRandom.ToString();
                _preRandom = rRandom;
            }
        }
        else
        {
            numString = ",";
        }

        // A child already exists when the number was built without animation; its sprite is then
        // swapped in place.
        Transform child = transform.FindChild(_curPosition.ToString());
        
        if (child != null)
        {
            Image image = child.GetComponent<Image>();
            Sprite sprite = Resources.Load<Sprite>(string.Format("Number/{0}_{1}", _type, numString));
            if (sprite == null)
            {
                string numAtlasString = "Number/tex_" + _type;
                string numSpriteString = _type + "_" + numString;
                sprite = dUtils.GetSpriteFindInTexture(numAtlasString, numSpriteString);
            }

            image.sprite = sprite;
            image.SetNativeSize();
        }
        else
        {
            // Positions fill from the right, so the child for the next index already exists;
            // taking its sibling index places the new child to its left.
            Transform tChild = transform.FindChild((_curPosition + 1).ToString());

            GameObject obj = new GameObject(_curPosition.ToString());
            Image image = obj.AddComponent<Image>();
            Sprite sprite = Resources.Load<Sprite>(string.Format("Number/{0}_{1}", _type, numString));

            if (sprite == null)
            {
                string numAtlasString = "Number/tex_" + _type;
                string numSpriteString = _type + "_" + numString;
                sprite = dUtils.GetSpriteFindInTexture(numAtlasString, numSpriteString);
            }

            image.sprite = sprite;
            image.SetNativeSize();
            image.transform.SetParent(transform, false);

            if (tChild != null)
            {
                image.transform.SetSiblingIndex(tChild.GetSiblingIndex());
            }

            LayoutElement layout = obj.AddComponent<LayoutElement>();
            layout.preferredHeight = image.preferredHeight;
            
           
            _totalWidth += image.preferredWidth;

            RectTransform rect = GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(_totalWidth, image.preferredHeight);
            
        }

        if (num != ',')
        {
            if (_curPositionStep > 4)
            {
                _curPosition--;
                _curPositionStep = 0;
            }
            else
            {
                _curPositionStep++;

            }
        }
        else
        {
            _curPosition--;
            _curPositionStep = 0;
        }

        // Each step hands runAnimation to a new dTimer built with 0.02 and false, whose Start
        // coroutine calls it again; the chain continues until _curPosition drops below 0.
        dTimer tTimer = new dTimer(0.02f, false, (int repeatCount, dTimer runTimer) => {
            runAnimation(); 
        });
        StartCoroutine(tTimer.Start());
    }

    private string getComma(ulong numberInt)
    {
        if (numberInt <= 0)
        {
            return "0";
        }
        string s = numberInt.ToString();
        string str = string.Empty;
        ulong i = numberInt;
        int count = s.Length;
        ulong t = 0;

        // Each pass takes the leading digit by dividing by 10^(count-k) and then drops it with the
        // remainder. A comma follows whenever the digits left are a multiple of three, so 1234567
        // gives 1,234,567.
        for (int k = 1; k < count + 1; k++)
        {
            t = power(count - k);
            string f = (i / t).ToString();
            
            str+= f;
            if (k < count && (count - k) % 3 == 0)
            {   
                str += ",";
            }
            i %= t;
        }
        return str;
    }

    private ulong power(int y)
    {
        // Recursive 10^y with power(0) = 1; for example, power(3) = 1000.
        return (y == 0) ? 1 : 10 * power(y - 1);
    }

}
