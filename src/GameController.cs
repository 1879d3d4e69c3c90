/*
 * Game manager that keeps itself in a static instance which survives scene loads. It tracks coins,
 * score and how many of the four shots have been used. Setting the game state shows the panel for
 * that state. Start restores the saved coins, skin and camera placement, then after a short timer
 * rebuilds the saved scene look from PlayerPrefs and requests a rewarded video. Shots, holes, the
 * add-ball purchase and the video reward all move the shot counter, and that counter decides when
 * GameOver is entered. Coin and scene changes are written to PlayerPrefs at once, and coin changes
 * are shown on the game, start and shop panels.
 */
using DG.Tweening;
using UnityEngine;

//游戏状态  
public enum GameState
{
    //开始游戏状态  
    Start,
    //游戏中  
    Game,
    //游戏结束  
    GameOver,
}
public enum AwardType
{
    coin,
    chance
}
/// <summary>
/// 这个脚本是游戏的管理器
/// </summary>
public class GameController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so _Instance stays null until this object has awoken.
    /// </summary>
    static GameController _instance;

    /// <summary>
    /// Static, so the state is shared and not tied to one instance; the GameState property writes
    /// it and then shows the matching panel.
    /// </summary>
    private static GameState gameState;
    /// <summary>
    /// Set before a rewarded video is shown and read in RewardVidioCallBack to choose between a
    /// second chance and 20 coins.
    /// </summary>
    public static AwardType awardType;

    public OneSceneData currSceneData = new OneSceneData();//当前场景数据

    [Tooltip("UI的root点")]
    public Transform UGUIRoot;//UI的root点

    [Tooltip("球洞脚本")]
    public Hole Hole;//球洞脚本

    [Tooltip("相机")]
    public Transform CameraTR;//相机

    [Tooltip("Player")]
    public Player player;//Play

    [Tooltip("RandomTR")]
    public RandomPos randomPos;//随机位置

    [Tooltip("高度线")]
    public Transform heightLine;//高度线

    [Tooltip("金币管理器")]
    public CoinManager coinManager;//金币管理器

    [Tooltip("背景管理器")]
    public BGManager BGManager;//背景管理器

    [Tooltip("广告")]
    public AdsDemo adsDemo;//广告

    /// <summary>
    /// Recorded in InitData and put back by ResetGame.
    /// </summary>
    private Vector3 cameraStartPos;
    private Vector3 playerStartPos;

    private int coin;//金币数量
    private int score;//分数 
    /// <summary>
    /// Shots used since the last scored hole or reset; reaching maxBallCount ends the game.
    /// </summary>
    private int currBallCount;//当前的球
    private int maxBallCount = 4;//最大的小球
    #region 属性
    //Coin的get和set
    public int Coin
    {
        get { return coin; }
        // Plain setter that neither saves nor refreshes any panel; AddCoin and CutCoin do both.
        set { coin = value; }
    }
    //Score的get和set
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            GamePanel._Instance.RefreshCurrScoreText(score);
            // GetInt without a default gives 0 when no best score is stored, so the first positive
            // score becomes the best; RefreshData then redraws best score and coins from
            // PlayerPrefs.
            if (PlayerPrefs.GetInt("BestScore") < score)
            {
                PlayerPrefs.SetInt("BestScore", score);
                GamePanel._Instance.RefreshData();
            }
        }
    }
    public static GameController _Instance
    {
        get { return _instance; }
    }
    //游戏状态的属性
    public GameState GameState
    {
        get
        {
            return gameState;
        }

        set
        {
            gameState = value;
            ChangeGameState(gameState);
        }
    }
    #endregion
    private void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(this);
        // Game time runs at three times real time; tweens marked SetUpdate(true), such as the
        // game-over countdown, ignore this and run in real seconds.
        Time.timeScale = 3f;
    }
    void Start () {
        // Goes through the property rather than the field, so the start panel is shown.
        this.GameState = GameState.Start;
        InitData();
        if (MyDebug.isShowLog)
        {
            MyDebug.CreateInstance();
        }
    }
    /// <summary>
    /// 通过屏幕的宽度来计算相机的位置
    /// </summary>
    public void CaclCameraPosByScreenSize()
    {
        //需要转换位置在世界坐标 , 通过世界坐标转换后的视窗坐标与当前的一半的屏幕长度的和，在通过视窗坐标转换为世界坐标
        //获取player转换的局部坐标
        float targetLocalPosX =  player.transform.position.x-5f ;
        //把相机的位置转换位视窗坐标
        Vector3 cameraScreenPos = Camera.main.WorldToScreenPoint(new Vector3(targetLocalPosX, 0, 0));
        //屏幕一半与视窗坐标的和 转换为世界坐标
        Vector3 target = Camera.main.ScreenToWorldPoint(new Vector3(cameraScreenPos.x + (Screen.width / 2), 0, 0));
        // The world point 5 units left of the player is taken to screen space, moved right by half
        // the screen width (integer division, so 1080 px gives 540) and taken back to world space;
        // only x is applied, so the camera keeps its height and depth.
        CameraTR.position = new Vector3(target.x, CameraTR.position.y, CameraTR.position.z);
    }
    private void InitData()
    {
        // Runs before the start positions are recorded below, so ResetGame restores positions
        // taken after this adjustment.
        CaclCameraPosByScreenSize();
        this.Coin = PlayerPrefs.GetInt("Coin", 0);
        cameraStartPos = Camera.main.transform.position;
        playerStartPos = player.transform.position;
        //获取并更新皮肤数据
        string path = PlayerPrefs.GetString("SkinPath", "Textures/ball_1_skin");
        // The saved skin path, or the default when none is saved, is applied to the player before
        // play starts.
        ChangeSkin(path);
        //延迟加载广告，几秒后请求视频广告
        TimerUtil.SetTimeOut(0.5f, delegate
        {
            // Scene data is read first, so terrain, background and hole take on the saved look
            // before the video request is made.
            ReadCurrSceneData();

            RequestVidioAds();
        });

    }

    /// <summary>
    /// 游戏状态的切换
    /// </summary>
    /// <param name="state"></param>
    private void ChangeGameState(GameState state)
    {
        // No panel is closed here; only the panel for the new state is shown, and GameOver also
        // stops the background music.
        switch (state)
        {
            case GameState.Start:
                StartPanel._Instance.Show();
                break;
            case GameState.Game:
                GamePanel._Instance.Show();
                break;
            case GameState.GameOver:
                GameOverPanel._Instance.Show();
                AudioUtil.StopBg();
                break;
            default:
                break;
        }
    }

    #region 广告
    public void RequestVidioAds()
    {
        adsDemo.RequestRewardBasedVideo();
    }
    public void RewardVidioCallBack()
    {
        MyDebug.Log("视频callback");
        //判断是要第二次机会还是要金币
        if (awardType == AwardType.chance)
        {
            MyDebug.Log("视频回调，第二次机会");
            // The flag hides the second-chance button at the next game over, and clearing
            // isWatchingVido lets a later countdown reset the game; SecendChance then returns play
            // to the game panel with every shot available.
            GameOverPanel._Instance.hasWatchVidio = true;
            GameOverPanel._Instance.isWatchingVido = false;
            GameOverPanel._Instance.Close();
            SecendChance();
            // Music comes back half a second later, because entering GameOver stopped it.
            TimerUtil.SetTimeOut(0.5f, delegate ()
            {
                AudioUtil.PlayBg("bgMusic", true);
            });
        }
        else if (awardType == AwardType.coin)
        {
            //加上金币
            MyDebug.Log("视频回调，增加金币");
            // The coin reward is fixed at 20, and 60 is passed to StartPanel.SetAdsCD.
            AddCoin(20);
            StartPanel._Instance.SetAdsCD(60f);
        }
    }
    public void RequestBannerAds()
    {
        adsDemo.RequestBanner();
    }
    public void RequestInsertAds()
    {
        adsDemo.RequestInterstitial();
    }
    #endregion
    #region 加减金币
    public void AddCoin(int num)
    {
        // Saved to PlayerPrefs at once, then shown as a +num label on each of the three panels.
        this.Coin += num;
        PlayerPrefs.SetInt("Coin", this.Coin);
        GamePanel._Instance.SetGoldNumAnimation(num, this.Coin);
        StartPanel._Instance.SetGoldNumAnimation(num, this.Coin);
        ShopPanel._Instance.SetGoldNumAnimation(num, this.Coin);
    }
    public void CutCoin(int count, System.Action CallBack = null)
    {
        // With too few coins nothing is saved or animated and CallBack never runs, so callers
        // treat CallBack as the success path; for example, 1 coin and a count of 2 gives -1 and
        // returns, while 2 and 2 leaves 0 and goes on.
        if (this.Coin - count < 0)
        {
            return;
        }
        else
        {
            this.Coin -= count;
        }
        PlayerPrefs.SetInt("Coin", this.Coin);
        GamePanel._Instance.SetGoldNumAnimation(-count, this.Coin);
        StartPanel._Instance.SetGoldNumAnimation(-count, this.Coin);
        ShopPanel._Instance.SetGoldNumAnimation(-count, this.Coin);
        if (CallBack != null)
        {
            CallBack();
        }
    }
    #endregion
    /// <summary>
    /// 开始游戏
    /// </summary>
    public void StartGame()
    {

        // Entering Game shows the game panel; a hole position is then rolled, and banner and
        // interstitial ads are requested.
        GameState = GameState.Game;
        randomPos.GetRandomPos();
        RequestBannerAds();
        RequestInsertAds();
        //播放背景音乐
        AudioUtil.PlayBg("bgMusic", true);
    }
    /// <summary>
    /// 重新开始游戏
    /// </summary>
    public void ResetGame()
    {
        // The int overload of Random.Range excludes 100, so 50 of the 100 possible values (50 to
        // 99) show the interstitial.
        if (Random.Range(0, 100) >= 50)//50%的概率展示插页广告
        {
            adsDemo.ShowInterstitial();
        }
        // The state goes back to Start first, so the start panel is showing while camera, player,
        // height line, map, background, hole, score and shot count are restored.
        GameState = GameState.Start;
        //移动相机的位置
        Camera.main.transform.position = cameraStartPos;
        //移动player的位置
        player.transform.position = playerStartPos;
        //高度线的归位
        heightLine.position = new Vector3(player.transform.position.x, heightLine.position.y, 0);
        //小球归位
        player.Restart();
        //地形归位
        MapManager._Instance.ResetMap();
        //背景归位
        BGManager.Reset();
        //球洞归位
        randomPos.GetRandomPos();
        //清空得分
        Score = 0;
        //球须归零
        currBallCount = 0;
        //球须归零面板上的球显示为0
        GamePanel._Instance.ShowBallEnable(0);
    }
    /// <summary>
    /// 击球
    /// </summary>
    public void ShootBall()
    {
        // Trace with maxBallCount 4: shots one and two only dim icons, shot three shows the
        // add-ball button, and shot four enters GameOver and leaves the button hidden.
        currBallCount++;
        MyDebug.Log("击球了currBallCount = " + currBallCount);
        // ShowBallEnable hides the add-ball button, so it has to run before ShowAddBallBtn below
        // or the button would never appear.
        GamePanel._Instance.ShowBallEnable(currBallCount);
        //对最后一颗球做特殊判断
        if (currBallCount == maxBallCount)
        {
            MyDebug.Log("游戏结束 = " + currBallCount);
            GameState = GameState.GameOver;
        }
        if (currBallCount == maxBallCount - 1)
        {
            GamePanel._Instance.ShowAddBallBtn();
        }
        else
        {
            GamePanel._Instance.HideAddBallBtn();
        }
    }
    /// <summary>
    /// 获取当前的击球次数
    /// </summary>
    /// <returns></returns>
    public int GetCurrBallCount()
    {
        return currBallCount;
    }
    /// <summary>
    /// 购买一个小球
    /// </summary>
    public void AddABall()
    {
        MyDebug.Log("加一球");
        // Gives back one shot; the add-ball button is only shown at maxBallCount - 1, so 3 becomes
        // 2, and setting Game shows the game panel again.
        currBallCount--;
        GameState = GameState.Game;
        GamePanel._Instance.ShowBallEnable(currBallCount);
    }
    /// <summary>
    /// 获取第二次机会
    /// </summary>
    public void SecendChance()
    {
        // Every shot becomes available again, unlike AddABall, which returns only one.
        currBallCount = 0;
        GameState = GameState.Game;
        GamePanel._Instance.ShowBallEnable(currBallCount);
    }

    /// <summary>
    /// 击球之后缓慢的移动画面
    /// </summary>
    public void PrepareNextHit()
    {
        // The hole is hidden during the pan; the pan's completion rolls a new hole position and
        // places coins.
        Hole.gameObject.SetActive(false);
        //需要转换位置在世界坐标 , 通过世界坐标转换后的视窗坐标与当前的一半的屏幕长度的和，在通过视窗坐标转换为世界坐标
        //获取player转换的局部坐标
        float targetLocalPosX = player.transform.position.x -10f;
        //把相机的位置转换位视窗坐标
        Vector3 cameraScreenPos = Camera.main.WorldToScreenPoint(new Vector3(targetLocalPosX, 0, 0));
        //屏幕一半与视窗坐标的和 转换为世界坐标
        Vector3 target = Camera.main.ScreenToWorldPoint(new Vector3(cameraScreenPos.x + (Screen.width / 2), 0, 0));

        // The height line jumps to the player's x at once, while the camera target uses the same
        // screen-space shift as CaclCameraPosByScreenSize but from 10 units left of the player.
        heightLine.position = new Vector3(player.transform.position.x, heightLine.position.y, 0);
        BGManager.RandomItemsPosition();
        //相机移动
        CameraTR.DOMoveX(target.x, 0.6f)
            .OnComplete(() =>
            {
                //获取球洞位置
                randomPos.GetRandomPos();
                //获取金币位置
                coinManager.SetCoinPosition(Random.Range(2, 5), Random.Range(1, 3));
            })
           .OnUpdate(() =>
           {
               // Runs on every tween frame, so the background follows the camera through the 0.6
               // second pan.
               BGManager.FollowCamera();
           });

    }
    /// <summary>
    /// 增加得分
    /// </summary>
    /// <param name="score"></param>
    public void AddScore(int score)
    {
        Score += score;
        // A scored hole refills the shots, so the count only builds up across misses.
        currBallCount = 0;
        GamePanel._Instance.ShowBallEnable(0);
    }
    #region 皮肤
    /// <summary>
    ///更换皮肤
    /// </summary>
    /// <param name="skinPath"></param>
    public void ChangeSkin(string skinPath)
    {
        player.ChangeSkin(skinPath);
    }
    #endregion
    #region 场景切换
    /// <summary>
    /// 切换场景
    /// </summary>
    public void ChangeScene()
    {
        // Reads currSceneData, so LoadCurrSceneData must have filled it first.
        MapManager._Instance.SetCurrTerrain(currSceneData);
        BGManager.SetCurrBg(currSceneData);
        Hole.SetCurrHole(currSceneData.holeImage);
    }
    public void SetCurrSceneData(SceneItemsData data)
    {
        // Load, apply, then save, so PlayerPrefs holds the paths of the look now on screen.
        LoadCurrSceneData(data);
        ChangeScene();
        SaveCurrSceneData(data);
    }
    /// <summary>
    /// 加载数据
    /// </summary>
    /// <param name="data"></param>
    void LoadCurrSceneData(SceneItemsData data)
    {
        // Resources.Load returns null for a path with no asset, and that null is stored as is.
        currSceneData.mapMaterial = Resources.Load<Material>(data.Mapmaterial);
        currSceneData.capMaterial = Resources.Load<Material>(data.Capmaterial);
        currSceneData.front = Resources.Load<Sprite>(data.Frontimage);
        currSceneData.middle = Resources.Load<Sprite>(data.Mideleimage);
        currSceneData.later = Resources.Load<Sprite>(data.Laterimage);
        currSceneData.sceneBg = Resources.Load<Sprite>(data.Bigbg);
        currSceneData.holeImage = Resources.Load<Sprite>(data.Holeimage);
        currSceneData.sceneID =  data .Id;
    }
    /// <summary>
    /// 读取初始化数据
    /// </summary>
    void ReadCurrSceneData()
    {
        // Defaults cover any key not saved yet, and SetCurrSceneData writes them back, so after
        // the first run every Curr key exists.
        SceneItemsData data = new SceneItemsData();
        //地形
         data.Mapmaterial = PlayerPrefs.GetString("CurrMap", "Materials/map1");
         data.Capmaterial = PlayerPrefs.GetString("CurrCap", "Materials/cap1");
        //背景
         data.Frontimage = PlayerPrefs.GetString("CurrFront", "Textures/mountain_3");
         data.Mideleimage = PlayerPrefs.GetString("CurrMiddle", "Textures/mountain_2");
         data.Laterimage = PlayerPrefs.GetString("CurrLater", "Textures/mountain_1");
         data.Bigbg = PlayerPrefs.GetString("CurrBg", "Textures/scene_1_bg_2");
        //球洞
         data.Holeimage = PlayerPrefs.GetString("CurrHole", "Textures/Ball hole_1");
        //id
         data.Id = PlayerPrefs.GetString("CurrID", "10000");
        Debug.Log("读取以前的配置");
        SetCurrSceneData(data);
    }
    void SaveCurrSceneData(SceneItemsData data)
    {
        //地形
        PlayerPrefs.SetString("CurrMap", data.Mapmaterial);
        PlayerPrefs.SetString("CurrCap", data.Capmaterial);
        //背景
        PlayerPrefs.SetString("CurrFront", data.Frontimage);
        PlayerPrefs.SetString("CurrMiddle", data.Mideleimage);
        PlayerPrefs.SetString("CurrLater", data.Laterimage);
        PlayerPrefs.SetString("CurrBg", data.Bigbg);
        //球洞
        PlayerPrefs.SetString("CurrHole", data.Holeimage);
        //id
        PlayerPrefs.SetString("CurrID", data.Id);
    }
    #endregion
}
