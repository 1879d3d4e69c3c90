/*
 * Runs the shop panel with two tabs, one listing scene items and one listing ball skins. Item
 * lists are built on the first show from data loaded through Resources and are reused afterwards.
 * Each show re-ticks the entries whose image path matches the choice saved in PlayerPrefs, then
 * refreshes the coin text. Ticking a ball also applies its skin through GameController, and
 * ticking a scene saves its path back to PlayerPrefs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : BasePanel
{
    private static ShopPanel _instance;
    public static ShopPanel _Instance
    {
        get
        {
            // Created on first access by loading the panel prefab and attaching this component.
            if (_instance == null)
            {
                _instance = BasePanel.LoadGameObject("Prefabs/ShopPanel").AddComponent<ShopPanel>();
                _instance.PanelName = "ShopPanel";
                _instance.InitPro(false);
            }
            return _instance;
        }
    }

    public Button ui_closeBtn;

    public Button ui_ballBtn;
    public Button ui_mapBtn;

    public Text ui_golds;//金币
    public Text ui_goldAnimation;//数量动效

    public Transform ui_mapItem;
    public Transform ui_ballItem;

    public Transform ui_mapsTR;
    public Transform ui_ballsTR;

    public Transform ui_sceneScrollView;
    public Transform ui_ballScrollView;

    private BallInfo ballInfo;
    private SceneItems sceneDatas;

    private List<MapItem> mapList = new List<MapItem>();
    private List<BallItem> ballList = new List<BallItem>();

    private string mapBtnPath = "Textures/qie_scene_";//地图按钮路径
    private string ballBtnPath = "Textures/qie_ball_";//皮肤按钮路径

    void Start()
    {
    }

    public override void CloseInit()
    {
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
        // The lists must exist before the tick checks, because those checks search them.
        RefreshScenesData();
        RefreshBallData();
        CheckBallTick();
        CheckSceneTick();

        int total = PlayerPrefs.GetInt("Coin", 0);//读取玩家金币数据
        RefreshGoldText(total);//刷新金币
    }

    private void RefreshScenesData()
    {
        // Built once; later shows keep the existing items.
        if (mapList.Count == 0)
        {
            if (sceneDatas == null)
                sceneDatas = Resources.Load<SceneItems>("ShopData/SceneItems");
            MapItem mapPrefabItem = ui_mapItem.GetComponent<MapItem>();
            // The template gets a MapItem if it lacks one, so every clone carries the component.
            if (mapPrefabItem == null)
            {
                mapPrefabItem = ui_mapItem.gameObject.AddComponent<MapItem>();
            }
            for (int i = 0; i < sceneDatas.dataArray.Length; i++)
            {
                // Each data entry gets one clone under ui_mapsTR, reset to the local origin and
                // unit scale.
                MapItem item = GameObject.Instantiate(mapPrefabItem, Vector3.zero, Quaternion.identity, ui_mapsTR);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.InitPro(sceneDatas.dataArray[i]);
                item.gameObject.SetActive(true);
                mapList.Add(item);
            }
        }
    }

    public void SetTickSceneItem(string path)
    {
        for (int i = 0; i < mapList.Count; i++)
        {
            // Compares paths exactly: matching items are ticked and the path is saved, and all
            // others are unticked. With no match, nothing is ticked and BgPath is left unchanged.
            if(mapList[i].data.Bgimage == path)
            {
                mapList[i].SetTickButton(true);
                PlayerPrefs.SetString("BgPath",path);
            }
            else
            {
                mapList[i].SetTickButton(false);
            }
        }
    }

    public void SetTickBallItem(string path)
    {
        for (int i = 0; i < ballList.Count; i++)
        {
            if(ballList[i].data.Ballimage == path)
            {
                ballList[i].SetTickButton(true);
                // Ticking also applies the skin, so every ShowInit reapplies the saved skin
                // through CheckBallTick.
                GameController._Instance.ChangeSkin(ballList[i].data.Ballimage);
            }
            else
            {
                ballList[i].SetTickButton(false);
            }
        }
    }

    private void RefreshBallData()
    {
        if (ballList.Count == 0)
        {
            
            if (ballInfo == null)
                ballInfo = Resources.Load<BallInfo>("ShopData/BallInfo");
            BallItem ballPrefabItem = ui_ballItem.GetComponent<BallItem>();
            if (ballPrefabItem == null)
            {
                ballPrefabItem = ui_ballItem.gameObject.AddComponent<BallItem>();
            }
            for (int i = 0; i < ballInfo.dataArray.Length; i++)
            {
                BallItem item = GameObject.Instantiate(ballPrefabItem, Vector3.zero, Quaternion.identity, ui_ballsTR);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.InitPro(ballInfo.dataArray[i]);
                item.gameObject.SetActive(true);
                ballList.Add(item);
            }
        }
    }

    private void InitEvent()
    {
        ui_closeBtn.onClick.AddListener(() =>
        {
                Close();
        });

        ui_mapBtn.onClick.AddListener(() =>
        {
            ForwardButton(0);
            //地图list
            ui_sceneScrollView.gameObject.SetActive(true);
            ui_ballScrollView.gameObject.SetActive(false);
            // Only the map tab re-ticks its items on switch; the ball tab keeps its last ticks.
            CheckSceneTick();
        });
        ui_ballBtn.onClick.AddListener(() =>
        {
            ForwardButton(1);
            //地图list
            ui_sceneScrollView.gameObject.SetActive(false);
            ui_ballScrollView.gameObject.SetActive(true);
        });
    }

    private void CheckSceneTick()
    {
        // Falls back to a default path when no choice is saved.
        string path = PlayerPrefs.GetString("BgPath", "Textures/scene_1_bg");
        SetTickSceneItem(path);
    }

    private void CheckBallTick()
    {
        string path = PlayerPrefs.GetString("SkinPath", "Textures/ball_1_skin");
        SetTickBallItem(path);
    }

    private void ForwardButton(int id)
    {
        // The chosen tab slides to x 575 and the other to 595. The chosen tab's sprite path ends
        // in 1 and the other's in 2, so id 0 loads Textures/qie_scene_1 and Textures/qie_ball_2.
        if (id == 0)
        {
            ui_mapBtn.transform.DOLocalMoveX(575, 0.3f);
            ui_ballBtn.transform.DOLocalMoveX(595, 0.3f);

            string path = this.mapBtnPath + 1;
            SpriteUtil.SetImageFormCaechAbsolutePath(ui_mapBtn.GetComponent<Image>(), path, path);

            path = this.ballBtnPath + 2;
            SpriteUtil.SetImageFormCaechAbsolutePath(ui_ballBtn.GetComponent<Image>(), path, path);
        }
        else if (id == 1)
        {
            ui_mapBtn.transform.DOLocalMoveX(595f, 0.3f);
            ui_ballBtn.transform.DOLocalMoveX(575f, 0.3f);

            string path = this.mapBtnPath + 2;
            SpriteUtil.SetImageFormCaechAbsolutePath(ui_mapBtn.GetComponent<Image>(), path, path);

            path = this.ballBtnPath + 1;
            SpriteUtil.SetImageFormCaechAbsolutePath(ui_ballBtn.GetComponent<Image>(), path, path);
        }
    }

    /// <summary>
    /// 刷新金币文本
    /// </summary>
    /// <param name="coin">金币数</param>
    private void RefreshGoldText(int coin)
    {
        // Negative totals are shown as 0.
        if(coin < 0)
        {
            coin = 0;
        }
        ui_golds.text = coin + "";
    }

    /// <summary>
    /// 获取球信息通过ID
    /// </summary>
    /// <param name="Id"></param>
    /// <returns></returns>
    public BallInfoData GetBallInfoById(string Id)
    {
        // Scans the built items in order and returns null when none matches, including before the
        // first ShowInit builds the list.
        for (int i = 0; i < ballList.Count; i++)
        {
            if (ballList[i].data.Id == Id)
                return ballList[i].data;
        }
        return null;
    }

    /// <summary>
    /// 播报金币数量变化动画
    /// </summary>
    public void SetGoldNumAnimation(int num,int total)
    {
        ui_goldAnimation.gameObject.SetActive(true);
        // Positive amounts show as "+n"; zero and negative amounts show as the plain number, e.g.
        // -5 → "-5".
        if(num > 0)
        {
            ui_goldAnimation.text = "+"+num;
            ui_goldAnimation.color = Color.red;
        }
        else
        {
            ui_goldAnimation.text = num+"";
            ui_goldAnimation.color = Color.green;
        }
        
        // Both tweens ignore time scale. After the 1 s rise, the label hides, the coin text shows
        // total, and the label moves back to local y −40.
        ui_goldAnimation.transform.DOLocalMoveY(20, 1).SetUpdate(true).OnComplete(()=>
        {
            ui_goldAnimation.gameObject.SetActive(false);
            RefreshGoldText(total);
            ui_goldAnimation.transform.DOLocalMoveY(-40, 0.1f);
        });

        ui_goldAnimation.transform.DOScale(0.6f, 1).SetUpdate(true).OnComplete(() =>
        {
            // Scale returns to 1 so the next animation starts from full size.
            ui_goldAnimation.transform.DOScale(1, 0.1f);
        });
    }
}
