/*
 * Reports a matching tap by storing the finger and position, firing OnTap and sending its message.
 */
using UnityEngine;

[AddComponentMenu( "FingerGestures/Toolbox/Tap" )]
public class TBTap : TBComponent
{
	public int tapCount = 1;
	
	public Message	message = new Message("OnTap");

	public event EventHandler<TBTap>	OnTap;

	public bool RaiseTap( int fingerIndex, Vector2 fingerPos, int tapCount )
	{
		// With tapCount 2, a single tap returns false and leaves FingerPos unchanged.
		if( tapCount != this.tapCount )
			return false;
		
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;
		
		if( OnTap != null )
			OnTap(this);

		Send( message );
		return true;
	}

} // class TBTap
