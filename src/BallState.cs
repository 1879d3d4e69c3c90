/// <summary>
/// 小球状态
/// </summary>
public enum BallState
{
    //静止，可以击球
    Normal,
    //飞行中
    Move,
}
