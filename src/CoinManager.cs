/*
 * Places coins evenly between the ball and the hole's x, each at a set height over the terrain,
 * and gives the game a coin when the ball comes near one. Coin objects are pooled: all are hidden
 * first and new ones are made only when the pool runs short.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 金币管理器：在球和球洞之间摆放金币，球碰到就加金币
/// </summary>
public class CoinManager : MonoBehaviour
{
    private List<GameObject> coinList = new List<GameObject>();
    private float radius = 0.6f + 0.5f;//小球半径 + 金币半径
    private LayerMask mask = 1 << 8;//地形层

    /// <summary>
    /// 在球和球洞之间均匀摆放count个金币，离地面height高
    /// </summary>
    public void SetCoinPosition(int count, int height)
    {
        Vector3 ballPos = GameController._Instance.player.transform.position;
        float endX = GameController._Instance.Hole.transform.position.x;
        for (int i = 0; i < coinList.Count; i++)
        {
            coinList[i].SetActive(false);
        }
        for (int i = 0; i < count; i++)
        {
            //不够就新建
            if (i == coinList.Count)
            {
                GameObject coin = new GameObject("coin");
                coin.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Textures/coin");
                coin.transform.SetParent(transform);
                coinList.Add(coin);
            }
            // count 3 gives fractions 1/4, 1/2 and 3/4 of the way, so no coin sits on the ball or
            // the hole.
            float x = Mathf.Lerp(ballPos.x, endX, (i + 1f) / (count + 1));
            //从高处向下打射线找地面
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(x, ballPos.y + 100), Vector2.down, float.PositiveInfinity, mask);
            // With no ground under x the coin stays hidden.
            if (hit)
            {
                coinList[i].transform.position = new Vector3(x, hit.point.y + height, 0);
                coinList[i].SetActive(true);
            }
        }
    }

    void Update()
    {
        Vector3 ballPos = GameController._Instance.player.transform.position;
        for (int i = 0; i < coinList.Count; i++)
        {
            if (coinList[i].activeSelf && Vector3.Distance(coinList[i].transform.position, ballPos) < radius)
            {
                // Hiding the coin first makes it count once.
                coinList[i].SetActive(false);
                GameController._Instance.AddCoin(1);
            }
        }
    }
}
