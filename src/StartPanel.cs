/*
 * The start screen, made from the Prefabs/StartPanel prefab on first use of _Instance and shown at
 * once. Its buttons start the game and close the panel, open the shop, or play a rewarded video
 * for coins, requesting a new video when none is ready; showing it refreshes the coin count from
 * PlayerPrefs, never below zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 开始界面
/// </summary>
public class StartPanel : BasePanel
{
    static StartPanel _instance;
    public static StartPanel _Instance
    {
        get
        {
            // Unity's null check also holds once the panel object is destroyed, so a fresh one is
            // made then.
            if (_instance == null)
            {
                _instance = LoadGameObject("Prefabs/StartPanel").AddComponent<StartPanel>();
                _instance.PanelName = "StartPanel";
                _instance.InitPro();
            }
            return _instance;
        }
    }

    public Button ui_startBtn;//开始按钮
    public Button ui_shopBtn;//商店按钮
    public Button ui_adsBtn;//看视频得金币按钮

    public Text ui_golds;//金币
    public Text ui_goldAnimation;//数量动效

    #region BasePanel的方法
    public override void CloseInit()
    {
    }

    public override void CreateInit()
    {
        ui_startBtn.onClick.AddListener(() =>
        {
            GameController._Instance.StartGame();
            Close();
        });
        ui_shopBtn.onClick.AddListener(() =>
        {
            ShopPanel._Instance.Show();
        });
        ui_adsBtn.onClick.AddListener(() =>
        {
            //观看视频广告得金币
            GameController.awardType = AwardType.coin;
            if (!GameController._Instance.adsDemo.ShowRewardBasedVideo())
            {
                GameController._Instance.RequestVidioAds();
            }
        });
    }

    public override void Notifyed<T>(int id, T data)
    {
    }

    public override void ShowInit()
    {
        ui_golds.text = Mathf.Max(0, PlayerPrefs.GetInt("Coin", 0)).ToString();
    }
    #endregion

    /// <summary>
    /// 隐藏广告按钮，seconds秒后再显示
    /// </summary>
    public void SetAdsCD(float seconds)
    {
        ui_adsBtn.gameObject.SetActive(false);
        // TimerUtil counts in game time, so the button returns later when time is scaled down.
        TimerUtil.SetTimeOut(seconds, () => ui_adsBtn.gameObject.SetActive(true));
    }

    /// <summary>
    /// 播报金币数量变化动画
    /// </summary>
    public void SetGoldNumAnimation(int num, int total)
    {
        //增加红色带+号，减少绿色
        ui_goldAnimation.gameObject.SetActive(true);
        ui_goldAnimation.text = num > 0 ? "+" + num : num.ToString();
        ui_goldAnimation.color = num > 0 ? Color.red : Color.green;
        // SetUpdate(true) runs the rise in real time; num 5 shows +5 in red, -3 shows -3 in green,
        // and 0 shows 0 in green.
        ui_goldAnimation.transform.DOLocalMoveY(20, 1).SetUpdate(true).OnComplete(() =>
        {
            ui_goldAnimation.gameObject.SetActive(false);
            ui_golds.text = Mathf.Max(0, total).ToString();
            ui_goldAnimation.transform.DOLocalMoveY(-27, 0.1f);
        });
    }
}
