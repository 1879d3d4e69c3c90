/*
 * Runs callbacks once after a delay measured in scaled game time, on a helper object made on first
 * use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定时器：按游戏时间延迟回调
/// </summary>
public class TimerUtil : MonoBehaviour
{
    static TimerUtil _instance;

    //到期时间和回调
    private List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();

    /// <summary>
    /// seconds秒后调用一次callBack
    /// </summary>
    public static void SetTimeOut(float seconds, Action callBack)
    {
        //场景卸载后会被销毁，需要重新创建
        if (_instance == null)
        {
            _instance = new GameObject("TimerUtil").AddComponent<TimerUtil>();
        }
        _instance.timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, callBack));
    }

    void Update()
    {
        //先移出列表再调用，回调里可能会添加新的定时器
        float now = Time.time;
        // Both passes compare with the same now; SetTimeOut(2) at time 10 fires on the first frame
        // with Time.time at 12 or more, and zero delay fires next frame.
        List<KeyValuePair<float, Action>> due = timers.FindAll(t => t.Key <= now);
        timers.RemoveAll(t => t.Key <= now);
        foreach (KeyValuePair<float, Action> timer in due)
        {
            timer.Value();
        }
    }
}
