/*
 * Groups one scene's ID with the materials and sprites used to dress it.
 */
using UnityEngine;


//场景数据
public class OneSceneData
{
    public string sceneID;
    public Material mapMaterial;
    public Material capMaterial;
    public Sprite sceneBg;
    public Sprite holeImage;
    public Sprite front;
    public Sprite middle;
    public Sprite later;
}
