using UnityEngine;
using System.Collections;

/// <summary>
/// The viewer's on-screen controls, on the Main Camera. A small toggle opens the bar: "Back" returns
/// to the browser screen, and outside Pano mode "Orbit", "Walk" and "Home" steer MouseOrbit, with
/// "Up" and "Down" held buttons in walk mode. It registers itself as SystemConfigInfo.g2d.
/// </summary>
public class GUI2D : MonoBehaviour {
	public bool ShowGUI = false;
	public bool ShowKey = true;
	public bool ShowMouse = true;
	
	// MouseOrbit's mode: 0 orbit, 1 walk.
	private int mode = 0;

	void Start () {
		SystemConfigInfo.g2d = this;
	}
	
	public void ChangeMode(int iMode) {
		mode = iMode;
	}
	
	/// <summary>
	/// "showgui", "showkey" and "showmouse": "1" shows, "0" hides, and an absent key keeps the
	/// current value.
	/// </summary>
	public void SetParams(Hashtable urlParam) {
		ShowGUI = GetParam(urlParam, "showgui", ShowGUI);
		ShowKey = GetParam(urlParam, "showkey", ShowKey);
		ShowMouse = GetParam(urlParam, "showmouse", ShowMouse);
	}
	
	private bool GetParam(Hashtable urlParam, string key, bool value) {
		if (urlParam.ContainsKey(key)) {
			if (urlParam[key].ToString() == "1") {
				return true;
			}
			if (urlParam[key].ToString() == "0") {
				return false;
			}
		}
		return value;
	}
	
	void OnGUI () {
		ShowGUI = GUI.Toggle(new Rect(Screen.width - 50, 10, 40, 30), ShowGUI, "...");
		if (!ShowGUI) {
			return;
		}
		float y = 50;
		if (GUI.Button(new Rect(Screen.width - 90, y, 80, 30), "Back")) {
			SystemConfigInfo.androidCtrl.OpenAndroid();
			return;
		}
		if (SystemConfigInfo.appMode == ApplicationMode.Pano) {
			return;
		}
		if (ShowMouse) {
			y += 40;
			if (GUI.Button(new Rect(Screen.width - 90, y, 80, 30), "Orbit")) {
				SystemConfigInfo.mouseCtrl.SetMode(0);
			}
		}
		if (ShowKey) {
			y += 40;
			if (GUI.Button(new Rect(Screen.width - 90, y, 80, 30), "Walk")) {
				SystemConfigInfo.mouseCtrl.SetMode(1);
			}
		}
		y += 40;
		if (GUI.Button(new Rect(Screen.width - 90, y, 80, 30), "Home")) {
			SystemConfigInfo.mouseCtrl.GotoIniPosition();
		}
		if (mode == 1) {
			// Held buttons: their state goes to MouseOrbit every frame.
			SystemConfigInfo.mouseCtrl.SetMoveUp(GUI.RepeatButton(new Rect(Screen.width - 90, y + 40, 80, 30), "Up"));
			SystemConfigInfo.mouseCtrl.SetMoveDown(GUI.RepeatButton(new Rect(Screen.width - 90, y + 80, 80, 30), "Down"));
		}
	}
}
