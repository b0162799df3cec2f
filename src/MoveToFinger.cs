/*
 * Moves the object to the world point under a touching finger, keeping its distance from the
 * camera along z; the handler is attached only while the component is enabled.
 */
using UnityEngine;

public class MoveToFinger : MonoBehaviour
{
	private void OnEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDown;
	}
	
	private void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDown;
	}

	void OnFingerDown( int fingerIndex, Vector2 fingerPos )
	{
		transform.position = GetWorldPos( fingerPos );
	}
	
	Vector3 GetWorldPos( Vector2 screenPos )
	{
		Camera cam = Camera.main;
		return cam.ScreenToWorldPoint( new Vector3( screenPos.x, screenPos.y, Mathf.Abs( transform.position.z - cam.transform.position.z ) ) );
	}
} // class MoveToFinger
