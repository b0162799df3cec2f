using UnityEngine;

public class LookAtCameraCross : MonoBehaviour {
	public bool AutoScale = false;
	public float iniScale = 1f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Faces along the reverse of the camera's forward, opposite to LookAtCamera. AutoScale is
		// relative to 60°.
		transform.LookAt(transform.position - Camera.main.transform.forward);
		if (AutoScale) {
			float sc = Camera.main.fieldOfView / 60f;
			transform.localScale = new Vector3(sc * iniScale, sc * iniScale, sc * iniScale);
		}
	}
}
