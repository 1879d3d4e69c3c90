/*
 * Hole object whose trigger switches terrain collision off while a Player-tagged collider is
 * inside it and back on when that collider leaves. It also swaps the hole sprite and rerolls its
 * position. It places a pointer near the bottom of the screen, plays a celebration particle
 * effect, and finds the terrain surface above a ray origin.
 */
using UnityEngine;

/// <summary>
/// 球洞脚本的脚本
/// </summary>
public class Hole : MonoBehaviour {

    public Transform pointer;//球洞指针
    public Transform rayStart;//射线的起点
    public SpriteRenderer holeSprite;
    [Tooltip("随机洞位置脚本")]
    public RandomPos randomPos;//获取随机球洞位置脚本
    [Tooltip("撒花特效")]
    public GameObject saHuaEffect;//撒花特效
    /// <summary>
    /// Only bit 8 is set, so raycasts with this mask hit nothing but layer 8.
    /// </summary>
    LayerMask mask = 1 << 8;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        //判断小球是否击中
        if (collision.transform.tag.Equals("Player"))
        {
            // Terrain collision stays off until OnTriggerExit2D sees the same tag.
            MapManager._Instance.SetTerrainCollision(false);
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.tag.Equals("Player"))
        {
            MapManager._Instance.SetTerrainCollision(true);
        }
    }
    public void SetCurrHole(Sprite sp)
    {
        holeSprite.sprite = sp;
    }
    /// <summary>
    /// 总结果position
    /// </summary>
    public void RandomPos()
    {
        randomPos.GetRandomPos();
    }
    /// <summary>
    /// 准备下一步，将该物体隐藏
    /// </summary>
    public void NextHitPrepare()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 展示球洞指针
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowPointer(bool isShow)
    {
        pointer.gameObject.SetActive(isShow);
        if (isShow)
        {
            //重新设置位置
            Vector3 point = Camera.main.ScreenToWorldPoint(Vector3.zero);
            // Takes the world y of the screen's bottom-left corner plus a fixed 1.53 offset; x
            // follows the hole.
            pointer.transform.position = new Vector3(transform.position.x, point.y + 1.53f, 0);
        }
    }
    /// <summary>
    /// 获取球洞大概小球位置
    /// </summary>
    /// <returns></returns>
    public Vector2 GetBallJumpPosition()
    {
        // Casts upward with no distance limit; a layer 8 hit that is not tagged Terrain counts as
        // a miss.
        RaycastHit2D hit = Physics2D.Raycast(rayStart.position, Vector2.up, float.PositiveInfinity, mask);
        if (hit.collider != null && hit.collider.tag.Equals("Terrain"))
        {
            return hit.point;
        }
        else
        {
            // Vector2.zero also stands for no hit, so callers cannot tell a miss from a hit at the
            // origin.
            return Vector2.zero;
        }
    }
    public void ShowSaHuaEffect(bool isShow)
    {
        if (isShow)
        {
            saHuaEffect.gameObject.SetActive(true);
            saHuaEffect.GetComponentInChildren<ParticleSystem>().Play();
        }
        else
        {
            saHuaEffect.gameObject.SetActive(false);
        }
    }
}
