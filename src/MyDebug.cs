/*
 * Logs through Debug.Log only while isShowLog is true, and CreateInstance makes one MyDebug object
 * kept across scene loads.
 */
using UnityEngine;

/// <summary>
/// 日志工具，可以统一关闭日志
/// </summary>
public class MyDebug : MonoBehaviour
{
    public static bool isShowLog = true;

    static MyDebug _instance;

    public static void Log(object message)
    {
        if (isShowLog)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// 创建唯一的MyDebug物体
    /// </summary>
    public static void CreateInstance()
    {
        if (_instance == null)
        {
            _instance = new GameObject("MyDebug").AddComponent<MyDebug>();
            DontDestroyOnLoad(_instance.gameObject);
        }
    }
}
