/*
 * Fills one row of the member ranking table from a character paired with its intimacy score and
 * from its zero-based row position.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRMemberRankCell : dTableViewCell
{
    Pair<PR.Character, int> _character;

    public void SetCell(Pair<PR.Character, int> character, int index)
    {
        _character = character;

        Image bg = transform.FindChild("imgBg").GetComponent<Image>();
        // Even rows hide the background and odd rows tint it light pink, which gives alternating
        // stripes.
        if(index %2 == 0)
        {
            bg.gameObject.SetActive(false);
        }
        else
        {
            bg.color = new Color(244.0f / 255.0f, 221.0f / 255.0f, 244.0f / 255.0f, 1);
        }

        Image cProfile = transform.FindChild("imgProfile").GetComponent<Image>();
        dNumber cRank = transform.FindChild("imgRank/numRank").GetComponent<dNumber>();
        Text cName = transform.FindChild("txtName").GetComponent<Text>();
        dNumber cScore = transform.FindChild("numIntimacy").GetComponent<dNumber>();
        
        // The shown rank is one-based, so index 0 displays rank 1.
        index = index + 1;
        cRank.initNumber(index);
        cName.text = character.First.Name;
        cScore.initNumber(character.Second);
        cProfile.sprite = dAssetBundle.FindAsset<Sprite>("Cards/", character.First.DefaultImage);
    }

    public override void onClick()
    {
        
    }
}
