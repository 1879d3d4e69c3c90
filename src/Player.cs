/*
 * Drives the ball through a drag-to-shoot cycle. A press while the ball is idle records the mouse
 * position, dragging aims a pointer opposite the drag and scales the speed, and release launches
 * the ball under gravity and switches its state to Move. While moving, the ball either returns to
 * its shot start after leaving the screen sideways or settles once it stays still, and the
 * isAddBall flag lets only one of these paths report the shot to GameController. Hitting the hole
 * bottom plays a jump tween, adds score and hands over to the next hit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class Player : MonoBehaviour
{
    [Tooltip("飞行速度大小")]
    public float Speed;

    [Tooltip("物体的刚体组件")]
    public Rigidbody2D rigidbody;

    [Tooltip("皮肤图片")]
    public SpriteRenderer skin;

    [Tooltip("力度指示线")]
    public GameObject line;

    private float xSpeed;    //x轴方向速度
    private float ySpeed;    //y轴方向速度

    [Tooltip("球洞")]
    public Hole Hole;

    [Tooltip("摄像机")]
    public CameraFollow cameraFollow;

    [Tooltip("拖尾特效")]
    public GameObject trail;

    private float timer;
    private Rigidbody2D playerClone;
    private bool isCanShoot = false;
    private bool isStartRecord = false;

    public EventSystem eventSystem;
    public GraphicRaycaster graphicRaycaster;

    private float radil = 0.6f;

    private bool isAddBall;
    private bool isLockDown;
    private bool isWaitingReset;
    private bool isWaitingStop;

    private Vector3 ballStartPos;

    List<Vector3> pointList = new List<Vector3>();
    List<SpriteRenderer> lineList = new List<SpriteRenderer>();
    private Vector3 lastMousePos;
    private Vector3 currMousePos;

    private Vector3 currDirection;

    public BallState ballState = BallState.Normal;

    void Start()
    {

    }

    void Update()
    {
        // A press that lands on any UI graphic is consumed here, so a button tap never starts a
        // shot.
        if (Input.GetMouseButtonDown(0) && CheckGuiRaycastObjects())
        {
            return;
        }


        if (Input.GetMouseButtonDown(0) && ballState == BallState.Normal && GameController._Instance.GameState == GameState.Game)
        {
            isCanShoot = true;
            // Saved so that an off-screen shot can return the ball here.
            ballStartPos = this.transform.position;
            lastMousePos = Input.mousePosition;
            currMousePos = Input.mousePosition;
            line.gameObject.SetActive(true);
        }
        //手指按下状态
        if (Input.GetMouseButton(0) && isCanShoot && GameController._Instance.GameState == GameState.Game)
        {
            currMousePos = Input.mousePosition;
            // lastMousePos stays at the press point during the drag, so this is the full drag
            // vector, and the ball is launched opposite to it.
            currDirection = currMousePos - lastMousePos;
            currDirection.z = 0;

            line.transform.right = -currDirection.normalized;
            Vector3 dragVector = currMousePos - lastMousePos;
            float distance = dragVector.magnitude;
            // Convert rounds halves to even: a 130-pixel drag gives 6.5 → 6, and 250 gives 12.5 →
            // 12, which is then clamped to 10. Speed therefore ranges from 0 to 30.
            int force = Convert.ToInt32(distance / 20);
            if (force > 10)
            {
                force = 10;
            }
            Speed = force*3;
            cameraFollow.SetCameraZoom(force);
            ShowForcePower(true, force);
        }

        //小球发射时机
        if (Input.GetMouseButtonUp(0) && isCanShoot && GameController._Instance.GameState == GameState.Game)
        {
            Debug.Log("发射小球");
            cameraFollow.ResetCameraZoom();
            line.gameObject.SetActive(false);

            ShowForcePower(false);

            rigidbody.constraints = RigidbodyConstraints2D.None;
            // A press and release with no drag leaves currDirection at zero, so the launch
            // velocity is zero.
            rigidbody.velocity = -currDirection.normalized * Speed;
            rigidbody.gravityScale = 1;

            SetBallState(BallState.Move);
            isCanShoot = false;
            // The first path that handles the shot clears this flag, so ShootBall runs at most
            // once per shot; reaching the hole clears it without calling ShootBall.
            isAddBall = true;
            // Re-arms the single terrain-contact sound for this shot.
            isLockDown = false;
            AudioUtil.Play("shootBall",false);
        }

        //小球移动
        if (ballState == BallState.Move)
        {
            float screenLeft = Camera.main.ScreenToWorldPoint(Vector3.zero).x;
            float screenRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
            // Leaving the screen sideways counts as a lost shot: the ball returns to where the
            // shot started after half a second, queued once.
            if (!isWaitingReset && (transform.position.x < screenLeft || transform.position.x > screenRight))
            {
                isWaitingReset = true;
                trail.gameObject.SetActive(false);
                rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
                TimerUtil.SetTimeOut(0.5f, () =>
                {
                    isWaitingReset = false;
                    ResetBallPosition();
                    rigidbody.constraints = RigidbodyConstraints2D.None;
                    cameraFollow.ResetFollow();
                    if (isAddBall)
                    {
                        isAddBall = false;
                        GameController._Instance.ShootBall();
                    }
                });
            }

            // Near-zero speed is snapped to zero; the ball is only settled if it is still at zero
            // 0.5 s later, so a brief stop at the top of a bounce does not end the shot. One check
            // is pending at a time.
            if (rigidbody.velocity.magnitude <= 0.05f)//小球速度快要为零
            {
                rigidbody.velocity = Vector2.zero;
                if (!isWaitingStop)
                {
                    isWaitingStop = true;
                    TimerUtil.SetTimeOut(0.5f, () =>
                    {
                        isWaitingStop = false;
                        if (rigidbody.velocity == Vector2.zero)
                        {
                            if (isAddBall)
                            {
                                isAddBall = false;
                                GameController._Instance.ShootBall();

                            }
                            // With gravity off, the ball stays put until the next shot, and the
                            // settle point becomes the new return position.
                            rigidbody.gravityScale = 0;
                            rigidbody.velocity = Vector2.zero;
                            SetBallState(BallState.Normal);
                            ballStartPos = this.transform.position;
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// True when the pointer is over any graphic this raycaster reports; a new result list is built
    /// on each call.
    /// </summary>
    private bool CheckGuiRaycastObjects()
    {
        PointerEventData eventData = new PointerEventData(eventSystem);
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        graphicRaycaster.Raycast(eventData, results);

        return results.Count > 0;
    }

    /// <summary>
    /// Stops motion and gravity but leaves ballState and the position unchanged.
    /// </summary>
    public void Restart()
    {
        rigidbody.velocity = Vector2.zero;
        rigidbody.gravityScale = 0;
    }

    public void ResetBallPosition()
    {
        SetBallState(BallState.Normal);
        rigidbody.velocity = Vector2.zero;
        rigidbody.gravityScale = 0;
        transform.position = ballStartPos;
        transform.localRotation = Quaternion.identity;
        // The trail, which the off-screen branch switches off, comes back only after the teleport,
        // 0.5 s later.
        TimerUtil.SetTimeOut(0.5f, () =>
        {
            trail.gameObject.SetActive(true);
        });
    }

    public void SetBallState(BallState state)
    {
        ballState = state;
    }

    public void ShowForcePower(bool isShow, int force = 0)
    {
        // lineList is filled once from the pointer's renderers, inactive ones included; the show
        // branch reads it by child index.
        if (lineList.Count == 0)
        {
            line.GetComponentsInChildren(true, lineList);
            for (int i = 0; i < lineList.Count; i++)
            {
                lineList[i].color = new Color(163 / 255f, 163 / 255f, 163 / 255f, 163f);
            }
        }

        if (isShow)
        {
            for (int i = 0; i < line.transform.childCount; i++)
            {
                Color color = new Color();
                // Segments with an index below force are lit in bands: indices 0–3, 4–6 and 7–9
                // each get their own colour. For example, force 5 lights indices 0–4 and greys 5
                // onward. Force is at most 10, so every lit index falls inside a band.
                if (i < force)
                {
                    if (i < 4)
                    {
                        color = new Color(13f/255,249f/255,38f/255);
                    }
                    else if (i < 7)
                    {
                        color = new Color(251f/255,216f/255,19f/255);
                    }
                    else if (i < 10)
                    {
                        color = new Color(244f/255,63f/255,30f/255);
                    }
                    lineList[i].color = color;
                }
                else
                {
                    lineList[i].color = new Color(163 / 255f, 163 / 255f, 163 / 255f, 163 / 255f);
                }
            }
        }
        else
        {
            for (int i = 0; i < line.transform.childCount; i++)
            {
                line.transform.GetChild(i).GetComponent<SpriteRenderer>().color = new Color(163 / 255f, 163 / 255f, 163 / 255f, 163f);
            } 
        }  
    }

    public void SetCameraAnimation(int force)
    {
        cameraFollow.SetCameraZoom(force);
    }

    public void ChangeSkin(string path)
    {
        skin.sprite = Resources.Load<Sprite>(path);
        // This is the same key ShopPanel reads to tick the saved skin.
        PlayerPrefs.SetString("SkinPath", path);
    }

    public void SetSpeed()
    {
    }

    /// <summary>
    /// 进洞播放跳跃动画
    /// </summary>
    public void JumpAnimation()
    {
        rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
        Hole.ShowSaHuaEffect(true);

        Vector2 point = Hole.GetBallJumpPosition();
        point = new Vector2(point.x, point.y + radil);
        // Tweens only y, up to the hole's jump point raised by the ball radius; SetUpdate(true)
        // keeps the tween running whatever the time scale is.
        transform.DOMoveY(point.y, 0.5f).SetUpdate(true).OnComplete(() =>
        {
            rigidbody.gravityScale = 0;
            rigidbody.velocity = Vector2.zero;
            rigidbody.constraints = RigidbodyConstraints2D.None;
            GameController._Instance.PrepareNextHit();
            Hole.ShowSaHuaEffect(false);
        });
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Equals("BottomCollider"))
        {
            JumpAnimation();
            isAddBall = false;
            // Checked after isAddBall is cleared, so this shot has not been reported through
            // ShootBall.
            if (GameController._Instance.GetCurrBallCount() == 0)
            {
                Debug.Log("一杆进洞，展示特效");
                GamePanel._Instance.ShowPerfect();
            }

            AudioUtil.Play("addScore", false);
            GameController._Instance.AddScore(1);
        }

        if (collision.gameObject.tag.Equals("Terrain"))
        {
            // Only the first terrain contact of a moving shot plays the sound.
            if (ballState == BallState.Move && !isLockDown)
            {
                isLockDown = true;
                AudioUtil.Play("lockDown", false);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag.Equals("HeightLine"))
        {
            // Leaving the line while above it starts camera follow; leaving it from below resets
            // the follow.
            if (transform.position.y > collision.transform.position.y)
            {
                cameraFollow.StartFollow();
            }
            else
            {
                cameraFollow.ResetFollow();
            }
        }
    }
}
