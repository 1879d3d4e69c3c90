/*
 * Base of the UI panels: LoadGameObject instantiates a prefab from Resources under the game's UI
 * root, and InitPro binds the ui_ fields, runs the subclass's CreateInit once, then shows or hides
 * the panel. Show and Close toggle the object and then call ShowInit or CloseInit.
 */
using UnityEngine;

/// <summary>
/// 所有面板的基类
/// </summary>
public abstract class BasePanel : MonoBehaviourEx
{
    /// <summary>
    /// 面板名字
    /// </summary>
    public string PanelName;

    /// <summary>
    /// 加载预制体并放到UI的root下
    /// </summary>
    public static GameObject LoadGameObject(string path)
    {
        return Instantiate(Resources.Load<GameObject>(path), GameController._Instance.UGUIRoot);
    }

    /// <summary>
    /// 初始化面板：绑定ui_字段，创建，然后显示或隐藏
    /// </summary>
    public void InitPro(bool show = true)
    {
        // Binding comes first so CreateInit finds its ui_ fields set.
        AutoSetGoProperty(this, gameObject);
        CreateInit();
        if (show)
        {
            Show();
        }
        else
        {
            Close();
        }
    }

    #region 显示和关闭
    public void Show()
    {
        gameObject.SetActive(true);
        ShowInit();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        CloseInit();
    }
    #endregion

    #region 子类实现
    public abstract void CloseInit();
    public abstract void CreateInit();
    public abstract void ShowInit();
    public abstract void Notifyed<T>(int id, T data);
    #endregion
}
