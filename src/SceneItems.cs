/*
 * Holds the shop's scene entries, each with an id, a price and strings naming its images and
 * materials.
 */
using UnityEngine;

/// <summary>
/// 商店场景数据
/// </summary>
public class SceneItems : ScriptableObject
{
    public SceneItemsData[] dataArray;
}

/// <summary>
/// 一个场景的数据（图片和材质的资源路径）
/// </summary>
[System.Serializable]
public class SceneItemsData
{
    public string Id;
    public int Price;
    public string Bgimage;
    public string Mapimage;
    public string Mapmaterial;
    public string Capmaterial;
    public string Frontimage;
    public string Mideleimage;
    public string Laterimage;
    public string Bigbg;
    public string Holeimage;
}
