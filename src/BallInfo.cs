using UnityEngine;

/// <summary>
/// 商店小球皮肤数据
/// </summary>
public class BallInfo : ScriptableObject
{
    public BallInfoData[] dataArray;
}

/// <summary>
/// 一个皮肤的数据
/// </summary>
[System.Serializable]
public class BallInfoData
{
    public string Id;
    public string Ballimage;//皮肤图片路径
    public int Price;
}
