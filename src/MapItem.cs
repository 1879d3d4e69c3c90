/*
 * Shop entry for one scene. InitPro stores the scene data, finds the owning ShopPanel if none is
 * set, wires the click, and draws the images, price and lock state. A locked entry charges its
 * price through GameController.CutCoin. Only when that payment succeeds does it save the unlock
 * under Scene plus the id, tick itself and switch the scene. An unlocked entry ticks and switches
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItem : MonoBehaviourEx {
    /// <summary>
    /// 所属的商店面板
    /// </summary>
    public ShopPanel parent;

    ///<summary>
    ///背景图片 
    ///</summary>
    public Image ui_bg;

    ///<summary>
    ///场景图片 
    ///</summary>
    public Image ui_mapImage;

    ///<summary>
    ///选中图片 
    ///</summary>
    public Image ui_tick;

    ///<summary>
    ///上锁图片
    ///</summary>
    public Image ui_lock;

    ///<summary>
    ///需要的金币数量 
    ///</summary>
    public Text ui_goldNum;

    /// <summary>
    /// 场景对应的item
    /// </summary>
    public SceneItemsData data;

    /// <summary>
    /// Starts locked; only InitData and a paid unlock set it to false.
    /// </summary>
    private bool isLock = true;
    public void InitPro(SceneItemsData data)
    {
        this.data = data;
        AutoSetGoProperty<MapItem>(this, gameObject);
        if (null == parent )
        {
            parent = transform.GetComponentInParent<ShopPanel>();
        }
        InitEvent();
        InitData();
    }

    private void InitData()
    {
        //设置图片
        SpriteUtil.SetImageFormCaechAbsolutePath(ui_bg, data.Bgimage, data.Bgimage);
        SpriteUtil.SetImageFormCaechAbsolutePath(ui_mapImage, data.Mapimage, data.Mapimage);
        //设置金币数量
        ui_goldNum.text = data.Price.ToString();
        //判断是否解锁，通过当前场景的ID来判断，开始没有解锁，解锁后会保存
        if (PlayerPrefs.GetInt("Scene" + data.Id, 0) == 0)//0未解锁，1解锁
        {
            //未解锁
            SetLock(true);
        }
        else
        {
            // Any stored non-zero value counts as unlocked here, not just 1.
            isLock = false;
            SetLock(false);
        }
        // Id 10000, the fallback id in GameController.ReadCurrSceneData, is unlocked whatever
        // PlayerPrefs holds.
        if (data.Id.Equals("10000"))
        {
            isLock = false;
            SetLock(false);
        }
        
    }

    private void InitEvent()
    {
        ui_bg.GetComponent<Button>().onClick.AddListener(delegate 
        {
            if (isLock)
            {
                Debug.Log("已经上锁");
                // The callback runs only when CutCoin can pay, so a short balance leaves the entry
                // locked with nothing but this log.
                GameController._Instance.CutCoin(data.Price, delegate {
                    Debug.Log("付款解锁后，在切换到该场景");
                    isLock = false;
                    SetLock(isLock);
                    //记录为已解锁
                    string key = "Scene" + data.Id;//解锁后的存储id
                    PlayerPrefs.SetInt(key, 1); //0未解锁，1解锁
                    // Bgimage is what is passed to SetTickSceneItem to mark this entry.
                    parent.SetTickSceneItem(data.Bgimage);
                    //切换场景
                    GameController._Instance.SetCurrSceneData(data);
                });
                
            }
            else
            {
                Debug.Log("已经解锁，直接切换场景");
                parent.SetTickSceneItem(data.Bgimage);
                GameController._Instance.SetCurrSceneData(data);
            }
        });
    }
    /// <summary>
    /// 设置选中效果
    /// </summary>
    /// <param name="isShow"></param>
    public void SetTickButton(bool isShow)
    {
        ui_tick.gameObject.SetActive(isShow);
    }
    /// <summary>
    /// 设置是否解锁
    /// </summary>
    /// <param name="isLock"></param>
    public void SetLock(bool isLock)
    {
        // Only toggles the lock icon; the parameter shadows the isLock field, so callers update
        // the field themselves.
        ui_lock.gameObject.SetActive(isLock);
    }
}
