using UnityEngine;

public class LookAtCamera : MonoBehaviour {
	public bool AutoScale = false;
	public float iniScale = 1f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Follows the camera's forward direction, not its position. At a 60° field of view, scale
		// equals iniScale.
		transform.LookAt(transform.position + Camera.main.transform.forward);
		if (AutoScale) {
			float sc = Camera.main.fieldOfView / 60f;
			transform.localScale = new Vector3(sc * iniScale, sc * iniScale, sc * iniScale);
		}
	}
}
