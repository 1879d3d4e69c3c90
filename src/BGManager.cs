/*
 * Builds four sprite layers and three clouds under its own object when it wakes, then shifts the
 * layers sideways in proportion to the camera's x travel so nearer layers scroll faster. SetCurrBg
 * fills the layer sprites, FollowCamera applies the shift, and Reset puts layers and clouds back
 * where they were at wake; Awake needs a main camera.
 */
using UnityEngine;

/// <summary>
/// 背景管理器：多层视差背景和装饰物（云）
/// </summary>
public class BGManager : MonoBehaviour
{
    private string[] layerNames = { "sceneBg", "later", "middle", "front" };
    //跟随相机的比例，越远跟得越多
    private float[] factors = { 1f, 0.8f, 0.6f, 0.4f };
    private SpriteRenderer[] layers = new SpriteRenderer[4];
    private Vector3[] layerStartPos = new Vector3[4];

    private Transform[] items = new Transform[3];
    private Vector3[] itemStartPos = new Vector3[3];

    private float cameraStartX;

    void Awake()
    {
        for (int i = 0; i < layers.Length; i++)
        {
            layers[i] = new GameObject(layerNames[i]).AddComponent<SpriteRenderer>();
            layers[i].transform.SetParent(transform);
            //远的层放在后面
            layers[i].transform.localPosition = new Vector3(0, 0, factors[i] * 10);
            layerStartPos[i] = layers[i].transform.localPosition;
        }
        for (int i = 0; i < items.Length; i++)
        {
            SpriteRenderer item = new GameObject("cloud").AddComponent<SpriteRenderer>();
            item.sprite = Resources.Load<Sprite>("Textures/cloud");
            // Clouds are children of the farthest layer, so they move with it.
            item.transform.SetParent(layers[0].transform);
            items[i] = item.transform;
        }
        RandomItemsPosition();
        for (int i = 0; i < items.Length; i++)
        {
            // Start positions are taken after the first random placement, so Reset returns clouds
            // to those spots, not new random ones.
            itemStartPos[i] = items[i].localPosition;
        }
        cameraStartX = Camera.main.transform.position.x;
    }

    /// <summary>
    /// 设置当前场景的背景图片
    /// </summary>
    public void SetCurrBg(OneSceneData data)
    {
        layers[0].sprite = data.sceneBg;
        layers[1].sprite = data.later;
        layers[2].sprite = data.middle;
        layers[3].sprite = data.front;
    }

    /// <summary>
    /// 按比例跟随相机移动，形成视差
    /// </summary>
    public void FollowCamera()
    {
        float offset = Camera.main.transform.position.x - cameraStartX;
        for (int i = 0; i < layers.Length; i++)
        {
            Vector3 pos = layerStartPos[i];
            // With the camera 10 right of its start, layer 0 moves 10 and keeps its place on
            // screen, while layer 3 moves 4 and drifts left in view.
            pos.x += offset * factors[i];
            layers[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// 随机装饰物的位置（视野宽度内，上半部分）
    /// </summary>
    public void RandomItemsPosition()
    {
        float halfHeight = Camera.main.orthographicSize;
        // With size 10 on a 1920 by 1080 screen, halfWidth is about 17.8 and clouds get y between
        // 5 and 10 in layer 0's space.
        float halfWidth = halfHeight * Screen.width / Screen.height;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].localPosition = new Vector3(Random.Range(-halfWidth, halfWidth), Random.Range(halfHeight / 2, halfHeight), 0);
        }
    }

    /// <summary>
    /// 背景归位
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < layers.Length; i++)
        {
            layers[i].transform.localPosition = layerStartPos[i];
        }
        for (int i = 0; i < items.Length; i++)
        {
            items[i].localPosition = itemStartPos[i];
        }
    }
}
