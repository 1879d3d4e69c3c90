/*
 * Places the hole in the flattest dip of the terrain between just right of the player and the
 * screen's right edge. FindPointInDic slides this object in 0.5-unit steps and probes ground
 * height with three upward raycasts. It records each x where the middle probe is lower than the
 * average of the two sides. The candidate with the smallest side-height difference gets the hole,
 * sunk below the mean height of the sides.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomPos : MonoBehaviour
{
    public Transform leftPos;
    public Transform middlePos;
    public Transform rightPos;

    public Transform playerTR;
    public Transform holeTR;

    private LayerMask mask = 0x100; //第9层

    private Vector2 leftPoint;
    private Vector2 middlePoint;
    private Vector2 rightPoint;

    private float currX;
    private float currOffsetY;
    private float offsetHeigh = 4.7f;
    private float target = 0.2f;//左右两偏差设定

    private int count;

    private Dictionary<float, float> pointDic = new Dictionary<float, float>();

    public void GetRandomPos()
    {
        Vector3 screenRightPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // If the player's x + 5 is already past this end, the scan loop never runs and the hole
        // goes to the end value.
        FindPointInDic(screenRightPos.x - 4);//防止生成在边缘位置
    }

    private void FindPointInDic(float endValue)
    {
        currX = playerTR.position.x + 5;
        while (currX <= endValue)
        {
            Vector3 pos = new Vector3(currX, transform.position.y, transform.position.z);
            transform.position = pos;
            GetHitPoint(out leftPoint, out middlePoint, out rightPoint);
            
            currOffsetY = Mathf.Abs(leftPoint.y - rightPoint.y);

            // Example: sides at y 3 and 2 with the middle at 1.5 put the middle below the mean of
            // 2.5, so this x is kept with difference 1. Each x is visited once, so Add never meets
            // a duplicate key.
            if (middlePoint.y < (leftPoint.y + rightPoint.y) / 2)
            {
                pointDic.Add(currX, currOffsetY);
            }
            currX += 0.5f;
        }
        // With no dip in reach, the hole goes to the end of the range.
        if (pointDic.Count == 0)
        {
            pointDic.Add(endValue, 0);
        }

        // Candidates are grouped by side-height difference and the flattest group is taken; the
        // first of its x values wins.
        var flattestXs = pointDic.Keys.Select(x => new
        {
            x,
            y = pointDic[x]
        }).GroupBy(x => x.y).OrderBy(x => x.Key).First().Select(x => x.x);
        currX = flattestXs.First();
        Vector3 pos1 = new Vector3(currX, transform.position.y, transform.position.z);
        transform.position = pos1;
        GetHitPoint(out leftPoint, out middlePoint, out rightPoint);
        // With the sides at 3 and 2, the hole sits at 2.5 − 4.7 = −2.2.
        Vector3 point = new Vector3(currX, (leftPoint.y + rightPoint.y) / 2f - offsetHeigh, transform.position.z);
        holeTR.transform.position = point;
        holeTR.gameObject.SetActive(true);
        // Cleared so that the next call starts with no candidates.
        pointDic.Clear();
    }

    /// <summary>
    /// 得到射线碰撞点位置信息
    /// </summary>
    private void GetHitPoint(out Vector2 left, out Vector2 middle, out Vector2 right)
    {
        // A probe that hits nothing yields (0, 0), and that zero y then takes part in the dip
        // test.
        var leftHit = Physics2D.Raycast(leftPos.position, Vector3.up, float.PositiveInfinity, mask);
        if (leftHit)
        {
            left = leftHit.point;
        }
        else
        {
            left = Vector2.zero;
        }

        var middleHit = Physics2D.Raycast(middlePos.position, Vector3.up, float.PositiveInfinity, mask);
        if (middleHit)
        {
            middle = middleHit.point;
        }
        else
        {
            middle = Vector2.zero;
        }

        var rightHit = Physics2D.Raycast(rightPos.position, Vector3.up, float.PositiveInfinity, mask);
        if (rightHit)
        {
            right = rightHit.point;
        }
        else
        {
            right = Vector2.zero;
        }
    }
}
