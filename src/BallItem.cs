/*
 * One skin entry in the shop: InitPro binds its ui_ children, finds the owning ShopPanel when none
 * was set, shows the skin image through the sprite cache and the price, and decides whether the
 * lock shows. A click on a locked skin asks GameController to take the price, and unlocks, saves
 * and selects it only inside the callback handed to that call; an unlocked skin is selected at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商店里的一个小球皮肤
/// </summary>
public class BallItem : MonoBehaviourEx
{
    /// <summary>
    /// 所属的商店面板
    /// </summary>
    public ShopPanel parent;

    ///<summary>
    ///背景图片（带按钮）
    ///</summary>
    public Image ui_bg;

    ///<summary>
    ///小球图片
    ///</summary>
    public Image ui_ballImage;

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
    /// 皮肤对应的数据
    /// </summary>
    public BallInfoData data;

    private bool isLock = true;

    public void InitPro(BallInfoData data)
    {
        this.data = data;
        AutoSetGoProperty<BallItem>(this, gameObject);
        if (parent == null)
        {
            parent = GetComponentInParent<ShopPanel>();
        }
        InitEvent();
        SpriteUtil.SetImageFormCaechAbsolutePath(ui_ballImage, data.Ballimage, data.Ballimage);
        ui_goldNum.text = data.Price.ToString();
        //已购买的和默认皮肤是解锁的
        isLock = PlayerPrefs.GetInt("Ball" + data.Id, 0) != 1 && data.Ballimage != "Textures/ball_1_skin";
        // isLock is false when PlayerPrefs key Ball plus Id holds 1, or when the image is the
        // default skin path, whatever the key says.
        ui_lock.gameObject.SetActive(isLock);
    }

    private void InitEvent()
    {
        // Every call adds one more listener to the background button.
        ui_bg.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isLock)
            {
                //付款成功才解锁并选中
                GameController._Instance.CutCoin(data.Price, () =>
                {
                    isLock = false;
                    ui_lock.gameObject.SetActive(false);
                    PlayerPrefs.SetInt("Ball" + data.Id, 1);//1解锁
                    parent.SetTickBallItem(data.Ballimage);
                });
            }
            else
            {
                parent.SetTickBallItem(data.Ballimage);
            }
        });
    }

    /// <summary>
    /// 设置选中效果
    /// </summary>
    public void SetTickButton(bool isShow)
    {
        ui_tick.gameObject.SetActive(isShow);
    }
}
