using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the time left on the active boost item and hides its text when there is none or it has
/// expired.
/// </summary>
public class PRTopBarBoostTimeComp : MonoBehaviour
{
    private long _itemTime = 0;

    void Update()
    {
        PR.Item item;
        long time;
        if (PRAccount.Instance.TryGetEnableItem(out item, out time))
        {
            var text = this.GetComponent<Text>();
            text.enabled = true;
            // Remaining seconds are the item end time minus server time; for example, 3700 gives
            // TimeSpan text 01:01:40.
            _itemTime = time - PRAccount.Instance.RealTime;

            if (_itemTime < 0)
            {
                text.enabled = false;
                return;
            }
                
            

            TimeSpan t = TimeSpan.FromSeconds(_itemTime);
            string answer = t.ToString();
            if (_itemTime != time)
            {
                text.text = "残り" + answer + "秒";
            }
        }
        else
        {
            GetComponent<Text>().enabled = false;
        }
    }
}
