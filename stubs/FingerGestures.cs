// Stand-in for the third-party touch gesture plug-in that can't be had. The touch screen is the
// device: a host or test raises each gesture with the Raise methods. TBComponent, Message and
// EventHandler<T> are the plug-in's toolbox types that TBTap and TBLongPress build on.
using System;
using UnityEngine;

public static class FingerGestures
{
	public static event Action<int, Vector2> OnFingerDown;
	public static event Action<int, Vector2, Vector2> OnFingerDragBegin;
	public static event Action<int, Vector2, Vector2> OnFingerDragMove;
	public static event Action<int, Vector2> OnFingerDragEnd;
	public static event Action<Vector2, Vector2> OnPinchBegin;
	public static event Action<Vector2, Vector2, float> OnPinchMove;
	public static event Action<Vector2, Vector2> OnPinchEnd;
	public static event Action<Vector2, int> OnTap;

	public static void RaiseFingerDown(int fingerIndex, Vector2 fingerPos) { if (OnFingerDown != null) OnFingerDown(fingerIndex, fingerPos); }
	public static void RaiseFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) { if (OnFingerDragBegin != null) OnFingerDragBegin(fingerIndex, fingerPos, startPos); }
	public static void RaiseFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta) { if (OnFingerDragMove != null) OnFingerDragMove(fingerIndex, fingerPos, delta); }
	public static void RaiseFingerDragEnd(int fingerIndex, Vector2 fingerPos) { if (OnFingerDragEnd != null) OnFingerDragEnd(fingerIndex, fingerPos); }
	public static void RaisePinchBegin(Vector2 fingerPos1, Vector2 fingerPos2) { if (OnPinchBegin != null) OnPinchBegin(fingerPos1, fingerPos2); }
	public static void RaisePinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta) { if (OnPinchMove != null) OnPinchMove(fingerPos1, fingerPos2, delta); }
	public static void RaisePinchEnd(Vector2 fingerPos1, Vector2 fingerPos2) { if (OnPinchEnd != null) OnPinchEnd(fingerPos1, fingerPos2); }
	public static void RaiseTap(Vector2 fingerPos, int fingerIndex) { if (OnTap != null) OnTap(fingerPos, fingerIndex); }

	public static void Reset()
	{
		OnFingerDown = null; OnFingerDragBegin = null; OnFingerDragMove = null; OnFingerDragEnd = null;
		OnPinchBegin = null; OnPinchMove = null; OnPinchEnd = null; OnTap = null;
	}
}

public delegate void EventHandler<T>(T source);

public class Message
{
	public string methodName;
	public Message(string methodName) { this.methodName = methodName; }
}

public class TBComponent : MonoBehaviour
{
	public int FingerIndex;
	public Vector2 FingerPos;

	// Calls the message's method on this component's own GameObject.
	protected void Send(Message msg)
	{
		gameObject.SendMessage(msg.methodName, this);
	}
}
