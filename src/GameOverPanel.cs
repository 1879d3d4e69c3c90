/*
 * Game-over screen, created from a prefab the first time _Instance is read. Showing it pulses the
 * second-chance button and starts a 4 second real-time countdown. When the countdown ends, the
 * game is reset unless the panel was closed or a video is playing. The second-chance button asks
 * GameController for a rewarded video, and the reward callback closes this panel and restores
 * play. ResetGame clears both video flags and returns to the start screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// 游戏结束Panel
/// </summary>
public class GameOverPanel : BasePanel
{

    private static GameOverPanel _instance;
    public static GameOverPanel _Instance
    {
        get
        {
            if (_instance == null)
            {
                // Only the first read builds the panel; later reads return the same instance.
                _instance = LoadGameObject("Prefabs/GameOverPanel").AddComponent<GameOverPanel>();
                _instance.PanelName = "GameOverPanel";
                _instance.InitPro();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 第二次机会按钮
    /// </summary>
    public Button ui_secondBtn;

    /// <summary>
    /// 重新开始按钮
    /// </summary>
    public Button ui_restartBtn;

    public Image ui_filedImage;//倒计时

    /// <summary>
    /// 是否观看了视频
    /// </summary>
    public bool hasWatchVidio;

    /// <summary>
    /// 是否正在观看视频
    /// </summary>
    public bool isWatchingVido;

    private bool isInGameOver;
    #region BasePanel方法
    public override void CloseInit()
    {
        // The countdown is stopped, so a closed panel never triggers a reset; showing it starts a
        // new one.
        isInGameOver = false;
        ui_filedImage.DOKill();
    }
    public override void CreateInit()
    {
        InitEvent();
    }
    public override void Notifyed<T>(int id, T data)
    {
    }

    public override void ShowInit()
    {
        isInGameOver = true;
        ShowAnimation();
        // hasWatchVidio stays true until ResetGame, so the second chance is offered once per game.
        if (this.hasWatchVidio)
        {
            ui_secondBtn.gameObject.SetActive(false);
        }
        else
        {
            ui_secondBtn.gameObject.SetActive(true);
        }
    }
    #endregion

    #region 初始化和动画
    void InitEvent()
    {
        ui_secondBtn.onClick.AddListener(() =>
        {
            //观看视频广告
            GameController.awardType = AwardType.chance;
            // Set before the video is shown, so a countdown ending while it plays does not reset
            // the game.
            isWatchingVido = true;
            // If no video is ready, a new one is requested and the countdown goes on.
            bool getExist = GameController._Instance.adsDemo.ShowRewardBasedVideo();
            if (!getExist)
            {
                isWatchingVido = false;
                GameController._Instance.RequestVidioAds();
            }
        });
        ui_restartBtn.onClick.AddListener(() =>
        {
            //重新开始游戏
            MyDebug.Log("主动点击再来一次，跳转到开始界面");
            ResetGame();
        });
    }
    void ShowAnimation()
    {
        // SetUpdate(false) ties this pulse to scaled time, so with timeScale 3 its 0.5, 1, 0.5 and
        // 0.5 second steps pass faster in real time.
        ui_secondBtn.transform.DOScaleX(0.8f, 0.5f)
            .SetUpdate(false)
            .SetAutoKill(false)
            .OnComplete(() =>
            {
                ui_secondBtn.transform.DOScaleX(1.2f, 1f)
                .OnComplete(() =>
                {
                    ui_secondBtn.transform.DOScaleX(0.8f, 0.5f)
                    .OnComplete(() =>
                    {
                        ui_secondBtn.transform.DOScaleX(1f, 0.5f);
                    });
                });
            });
        //4s 计时，计时结束直接返回
        ui_filedImage.fillAmount = 0f;
        // SetUpdate(true) makes this fill take four real seconds whatever the timeScale.
        ui_filedImage.DOFillAmount(1f, 4f).SetUpdate(true).OnComplete(() =>
        {
            // isInGameOver is false once CloseInit has run, and isWatchingVido is true while a
            // video plays; either one stops the reset.
            if (isInGameOver && (!isWatchingVido))
            {
                MyDebug.Log("倒计时时间到,跳转到开始界面");
                ResetGame();
            }

        });
    }
    #endregion
    public void ResetGame()
    {
        isWatchingVido = false;
        hasWatchVidio = false;
        GameController._Instance.ResetGame();
        //关掉自身
        Close();
    }
}
