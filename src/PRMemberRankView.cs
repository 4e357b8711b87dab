/*
 * Shows characters ranked by intimacy score in a dTableView. Start first lists every character
 * with a score of 0, then posts "intimacyranking". On status 1 it copies the returned scores onto
 * the matching characters, sorts them highest first and calls invalidate, so the table rebuilds
 * its cells through the delegate methods below.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

public class PRMemberRankView : dLayout, dTableViewDelegate
{

    [Header("TableView")][Space(5)]
    public dTableView _tblView;
    public GameObject _cell;

    /// <summary>
    /// Scores are written into these Pair objects in place, and the list order is the row order.
    /// </summary>
    List<Pair<PR.Character, int>> arrCharacter = new List<Pair<PR.Character, int>>();

    // Use this for initialization
    void Start ()
    {
        _tblView.Delegate = this;

        var characters = PR.Character.ToArray();

        foreach(PR.Character character in characters)
        {
            Pair<PR.Character, int> keyValuePair = new Pair<PR.Character, int>();
            keyValuePair.First = character;
            keyValuePair.Second = 0;

            arrCharacter.Add(keyValuePair);
        }

        MSHttpPost.Post(MS.URL("intimacyranking"), null, delegate (int status, Newtonsoft.Json.Linq.JObject json)
        {
            if (status == 1)
            {
                Newtonsoft.Json.Linq.JToken jtoken;
                if (json["data"]["intimacyranking"].Value<Newtonsoft.Json.Linq.JObject>().TryGetValue("list", out jtoken) == true
                    && jtoken.Type == Newtonsoft.Json.Linq.JTokenType.Object)
                {
                    var jobject = jtoken.ToObject<Newtonsoft.Json.Linq.JObject>();

                    foreach (var keyValuePair in jobject)
                    {
                        // Keys of "list" are character values as strings and the values are
                        // scores; a key that is not an integer makes Convert.ToInt32 throw.
                        var score = keyValuePair.Value.Value<int>();

                        foreach (Pair<PR.Character, int> pair in arrCharacter)
                        {
                            if (pair.First.Value == Convert.ToInt32(keyValuePair.Key))
                            {
                                pair.Second = score;
                            }
                        }
                    }
                }

                // Sorts in descending order, so scores 40, 10 and 0 give rows 1, 2 and 3. The sort
                // also runs when "list" is missing, which leaves every score at 0.
                arrCharacter.Sort(delegate (Pair<PR.Character, int> x, Pair<PR.Character, int> y)
                {
                    if (x.Second == y.Second) return 0;
                    else if (x.Second > y.Second) return -1;
                    else return 1;
                });

                _tblView.invalidate();
            }
        });
    }
    
    #region dTableViewDelegate

    public int GetCellCount()
    {
        return arrCharacter.Count;
    }

    public Rect GetCellRect()
    {
        // Every row uses the template cell's rect.
        return _cell.GetComponent<RectTransform>().rect;
    }

    public GameObject GetCell(int index)
    {
        // Each call makes a new copy of the template cell.
        GameObject obj = Instantiate(_cell) as GameObject;
        var cell = obj.GetComponent<PRMemberRankCell>();

        cell.SetCell(arrCharacter[index], index);

        return obj;
    }

    public void FocusCellIndex(int index)
    {
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
    }

    #endregion
}
