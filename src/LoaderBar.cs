/*
 * Draws a centred progress bar while ShowLoad is set; Start registers it in
 * SystemConfigInfo.loadBar so the loading code can set its percentage and visibility.
 */
using UnityEngine;

public class LoaderBar : MonoBehaviour {
	public int LoadPecent = 0;
	
	private bool _ShowLoad = false;

	public Texture2D textureLoadBG;	//加载进度条背景图片
	public Texture2D textureLoadTrack;	//加载进度条图片
	
	public bool ShowLoad {
		get {
			return _ShowLoad;
		}
		set {
			this._ShowLoad = value;
		}
	}
	// Use this for initialization
	void Start () {
		SystemConfigInfo.loadBar = this;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGUI() {
		if (ShowLoad) {
			GUI.DrawTexture(new Rect((Screen.width - 203) / 2, Screen.height / 2 - 20, 203, 9), textureLoadBG);
				// Track width is LoadPecent * 2, so 0 to 100 fills the 200-pixel track inside the
				// 203-pixel background; 50 gives 100 pixels.
				GUI.DrawTexture(new Rect((Screen.width - 200) / 2, Screen.height / 2 - 19, LoadPecent * 2, 7), textureLoadTrack);
				GUI.Label(new Rect((Screen.width - 40) / 2, Screen.height / 2 + 5, 40, 20), LoadPecent.ToString() + "%");
		}
	}
}
