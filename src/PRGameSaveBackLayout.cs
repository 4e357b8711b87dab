/*
 * Manages a stack of prefab views inside one popup. addView hides the current top view, loads the
 * named prefab from Resources and places it under _mainContent. btnBackTouch destroys the top view
 * and shows the one beneath it. When only one view is left, back closes the whole popup instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class PRGameSaveBackLayout : dLayout
{
    public Image _mainContent;
    List<GameObject> _arrViewStack;


    // Use this for initialization
    void Start()
    {
        Debug.Log("Start PRGameSaveBackLayout");
        // Must exist before addView runs, because addView reads it.
        _arrViewStack = new List<GameObject>();

        addView("PRGameSaveMainView", true);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void addView(string viewName, bool isAddStack)
    {
        if (_arrViewStack.Count > 0)
        {
            GameObject beforeView = _arrViewStack[_arrViewStack.Count - 1];
            beforeView.SetActive(false);
        }

        String path = "Prefab/" + viewName;
        GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
        obj.transform.SetParent(_mainContent.transform, false);

        // A view added with isAddStack false is shown but is never hidden or destroyed through
        // this stack.
        if (isAddStack)
        {
            _arrViewStack.Add(obj);
        }
    }

    private void removeAllView()
    {
        if (_arrViewStack.Count > 0)
        {
            // Walks from the end so each RemoveAt leaves the indices not yet visited unchanged.
            for (int i = _arrViewStack.Count - 1; i >= 0; i--)
            {
                Destroy(_arrViewStack[i]);
                _arrViewStack.RemoveAt(i);
            }
        }
    }

    public void btnBackTouch()
    {
        if (_arrViewStack.Count > 1)
        {
            GameObject removeObj = _arrViewStack[_arrViewStack.Count - 1];
            Destroy(removeObj);
            _arrViewStack.Remove(removeObj);

            GameObject viewObj = _arrViewStack[_arrViewStack.Count - 1];
            viewObj.SetActive(true);
        }
        else
        {
            //remove
            PRUI.Instance.removePopup(this.gameObject);
        }
    }
}
