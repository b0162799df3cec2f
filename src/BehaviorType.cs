/// <summary>
/// Values of NodeInfo.MotionType.
/// </summary>
public class BehaviorType
{
	//静态图片,和摄像机位置无关
	public const int 和摄像机位置无关的非运动型 = 0;
}
