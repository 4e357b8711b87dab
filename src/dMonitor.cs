/*
 * Static publish-subscribe registry shared by the whole program and created on the first
 * Subscribe. Subscribe files an observer under a string key. Notify calls OnAlert on every
 * observer under that key. UnSubscribe drops an observer from all keys.
 */
using System.Collections.Generic;

public class dMonitor {
    private static Dictionary<string, List<dObserver>> _monitor = null;
    
    //不能有空格要不然key會不同
    public static void Subscribe(string key,dObserver observer)
    {
        if (_monitor == null)
        {
            _monitor = new Dictionary<string, List<dObserver>>();
        }

        List<dObserver> observerList = null;

        if (!_monitor.ContainsKey(key))
        {
            observerList = new List<dObserver>();
            _monitor.Add(key, observerList);

        }
        else
        {
            observerList = _monitor[key];
        }

        // An observer is stored at most once per key, but it may appear under several keys.
        if (observerList.Contains(observer))
        {    
            return;
        }
        observerList.Add(observer);
    }
    public static void UnSubscribe(dObserver observer)
    {
        if (_monitor == null)
        {
            return;
        }

        foreach (KeyValuePair<string, List<dObserver>> observerList in _monitor)
        {
            //移除list中的觀察者
            // Checks every key, so the observer is removed from all keys it was subscribed under.
            observerList.Value.Remove(observer);
        }
    }

    /// <summary>
    /// 通知所有
    /// </summary>
    public static void Notify(string key)
    {   
        if (_monitor == null || !_monitor.ContainsKey(key))
        {
            return;
        }
        // Observers run in subscription order. OnAlert must not subscribe or unsubscribe under
        // this key, because changing a List during foreach throws InvalidOperationException.
        foreach (dObserver observer in  _monitor[key])
        {
            observer.OnAlert();
        }
    }

    
}
