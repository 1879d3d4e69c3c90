/*
 * In-game HUD, created from a prefab the first time _Instance is read. It shows current and best
 * score, the coin total with a floating plus or minus label, one icon per shot that dims as shots
 * are used, the add-ball button and a PERFECT popup. GameController drives it: score changes call
 * RefreshCurrScoreText, shots and resets call ShowBallEnable, and coin changes call
 * SetGoldNumAnimation, which updates the coin text only after its float animation ends. Best score
 * and coins are read from PlayerPrefs each time the panel is shown.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主界面
/// </summary>
public class GamePanel : BasePanel {

    static GamePanel _instance;
    public static GamePanel _Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = LoadGameObject("Prefabs/GamePanel").AddComponent<GamePanel>();
                _instance.PanelName = "GamePanel";
                _instance.InitPro();
            }
            return _instance;
        }
    }

    private BGManager bGManager;

    public Button ui_testBtn;//测试按钮

    public Button ui_addBallBtn;//加球按钮

    public Transform ui_ballsTR;//球的列表

    public Text ui_scoreText;//得分文本

    public Text ui_bestScore;//最佳得分

    public Text ui_golds;//金币

    public Text ui_goldAnimation;

    public Image ui_perfect;
    
    /// <summary>
    /// Filled from the children of ui_ballsTR the first time ShowBallEnable runs.
    /// </summary>
    public List<Image> ballList = new List<Image>();

    #region BasePanel的方法

    public override void CloseInit()
    {
        HideAddBallBtn();
    }

    public override void CreateInit()
    {
        // Found by object name, so the scene needs an object named BGManager when this panel is
        // created.
        bGManager = GameObject.Find("BGManager").GetComponent<BGManager>();
        InitEvent();
    }

    public override void Notifyed<T>(int id, T data)
    {
    }

    public override void ShowInit()
    {
        RefreshData();
    }
    #endregion
    void InitEvent()
    {
        ui_testBtn.onClick.AddListener(() => {
           _Instance.ShowPerfect();

        });
        //点击按钮花费金币再加一球
        ui_addBallBtn.onClick.AddListener(() =>
        {
            // Hidden before paying, so it stays hidden even when CutCoin returns for lack of coins
            // and AddABall is never called; the price is 2 coins.
            HideAddBallBtn();
            GameController._Instance.CutCoin(2, () =>
            {
                GameController._Instance.AddABall();
            });
        });
    }
    /// <summary>
    /// 刷新当前得分
    /// </summary>
    /// <param name="score"></param>
    public void RefreshCurrScoreText(int score)
    {
        ui_scoreText.text = score.ToString();
    }
    /// <summary>
    /// 刷新本地数据
    /// </summary>
    public void RefreshData()
    {
        // Reads saved values, so PlayerPrefs must already hold the new numbers for this to show
        // them.
        ui_bestScore.text = PlayerPrefs.GetInt("BestScore", 0).ToString();
        ui_golds.text= PlayerPrefs.GetInt("Coin", 0).ToString();
    }
    /// <summary>
    /// 文本的动画
    /// </summary>
    /// <param name="value"></param>
    void RefreshCoinText(int value)
    {
        // A negative total is shown as 0; the text then tweens over 0.5 real seconds.
        if (value < 0)
        {
            value = 0;
        }
        ui_golds.DOText(value.ToString(),0.5f)
            .SetUpdate(true);
    }
    /// <summary>
    /// 对应当前球的个数激活球
    /// </summary>
    /// <param name="currBallCount"></param>
    public void ShowBallEnable(int currBallCount)
    {
        if (ballList.Count == 0)
        {
            // Includes inactive children; GetComponentsInChildren also returns an Image on
            // ui_ballsTR itself, which would then take index 0.
            ui_ballsTR.GetComponentsInChildren<Image>(true,ballList);
        }
        for (var i = 0; i < ballList.Count; i++)
        {
            // The first currBallCount icons are dimmed: with 2, indices 0 and 1 dim and the rest
            // stay white.
            if (i < currBallCount)//暗橘色
            {
                ballList[i].color = new Color(0.2862745f, 0.2862745f, 0.2862745f);
            }
            else//亮橘色
            {
                ballList[i].color = Color.white;
            }
        }
        //对加一球的按钮隐藏
        HideAddBallBtn();
    }
    /// <summary>
    /// 显示增加小球的按钮
    /// </summary>
     public void ShowAddBallBtn()
    {
        ui_addBallBtn.gameObject.SetActive(true);
        ui_addBallBtn.interactable = true;
        ui_addBallBtn.GetComponent<Image>().DOFade(1f, 1f)
            .OnComplete(() =>{});
    }
    /// <summary>
    /// 设置增加小球的按钮
    /// </summary>
    public void HideAddBallBtn()
    {
        // Deactivated at once; the 0.1 second fade leaves the image transparent for the next
        // fade-in by ShowAddBallBtn.
        ui_addBallBtn.gameObject.SetActive(false);
        ui_addBallBtn.interactable = false;
        ui_addBallBtn.GetComponent<Image>().DOFade(0f, 0.1f);
    }

    public void SetGoldNumAnimation(int num ,int total)
    {
        ui_goldAnimation.gameObject.SetActive(true);
        // Zero and negative amounts take the else branch, so -2 shows as -2 in green, while 20
        // shows as +20 in red.
        if (num > 0)
        {
            ui_goldAnimation.text = "+" + num;
            ui_goldAnimation.color = Color.red;
        }
        else
        {
            ui_goldAnimation.text = num.ToString();
            ui_goldAnimation.color = Color.green;
        }
        ui_goldAnimation.transform.DOLocalMoveY(20f,1f)
        .SetUpdate(true)
        .OnComplete(() =>
        {
            // After the 1 second rise the label hides, the total text starts its tween, and the
            // label snaps back down to local y -27.
            ui_goldAnimation.gameObject.SetActive(false);//如果隐藏了，还需要重置时间
            RefreshCoinText(total);
            ui_goldAnimation.transform.DOLocalMoveY(-27, 0.1f);
        });
        ui_goldAnimation.transform.DOScale(0.6f, 1f)
        .SetUpdate(true)
        .OnComplete(() =>
        {
            ui_goldAnimation.transform.DOScale(1f, 0.1f);
        });
    }
    /// <summary>
    /// 展示PERFECT
    /// </summary>
    public void ShowPerfect()
    {
        ui_perfect.gameObject.SetActive(true);
        // Grows to full size over 0.7 real seconds, waits 0.3 seconds, then shrinks over 0.5
        // seconds of scaled time and hides.
        ui_perfect.transform.DOScale(1f, 0.7f).SetUpdate(true)
        .OnComplete(()=> {
            TimerUtil.SetTimeOut(0.3f, delegate 
            {
                ui_perfect.transform.DOScale(0f, 0.5f)
                .OnComplete(() =>
                {
                    ui_perfect.gameObject.SetActive(false);
                });
            });
        });
    }
}
