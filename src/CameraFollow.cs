/*
 * Keeps the camera at its start height until following is on, then raises it with the ball, zooms
 * out by shot force, and tweens back to the start height on reset.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 相机跟随小球（只跟随高度）和缩放
/// </summary>
public class CameraFollow : MonoBehaviour
{
    private Camera cam;
    private float startSize;//初始大小
    private float startY;//初始高度
    private bool isFollow;

    void Awake()
    {
        cam = GetComponent<Camera>();
        startSize = cam.orthographicSize;
        startY = transform.position.y;
    }

    void LateUpdate()
    {
        if (isFollow)
        {
            //小球超过高度线后，相机保持和高度线相同的相对高度
            float ballY = GameController._Instance.player.transform.position.y;
            float lineY = GameController._Instance.heightLine.position.y;
            Vector3 pos = transform.position;
            // With start y 32 and the line at 38, a ball at 45 puts the camera at 39; while the
            // ball is below 38 it stays at 32.
            pos.y = Mathf.Max(startY, ballY + (startY - lineY));
            transform.position = pos;
        }
    }

    #region 缩放
    /// <summary>
    /// 根据力度拉远相机
    /// </summary>
    public void SetCameraZoom(int force)
    {
        // With start size 10, force 10 gives 12.
        cam.orthographicSize = startSize + force * 0.2f;
    }

    public void ResetCameraZoom()
    {
        cam.orthographicSize = startSize;
    }
    #endregion

    #region 跟随
    public void StartFollow()
    {
        isFollow = true;
    }

    /// <summary>
    /// 停止跟随，相机回到初始高度
    /// </summary>
    public void ResetFollow()
    {
        isFollow = false;
        transform.DOMoveY(startY, 0.3f);
    }
    #endregion
}
