/*
 * Shows a draggable popup with a title, an optional image loaded through the shared loader, and an
 * optional description. ShowWindow reads the parameters, turns movement off and starts the image
 * load. LoadImageOK or LoadImageError then reports through loader events that stay subscribed only
 * for that load, and LoadImageOK fits the window to the image within the limits set in Start.
 * OnGUI draws the window while bShow is set, and the close button calls HideWindow, which turns
 * movement back on.
 */
using UnityEngine;
using System.Text;

public class DetailMC : MonoBehaviour {

	public GUISkin windowSkin;
	
	private bool bShow = false;

	private string ShowInfoTitle = string.Empty;
	private string ShowInfoImage = string.Empty;
	private string ShowInfoDesc = string.Empty;
	
	private Rect windowRect = new Rect(0, 0, 10, 10);

	private bool bLoadImageOk = false;
	
	private float imageHeight = 0;
	private float imageWidth = 0;
	
	Rect imageRect = new Rect(0, 0, 10, 10);
	
	public Texture2D TextureClose;
	
	public GUIStyle textStyle;
	public GUIStyle imageStyle;
	
	/// <summary>
	/// Pixel limits for the scaled image; these defaults of 10 stand until Start replaces them from
	/// the screen size.
	/// </summary>
	float minWidth = 10;
	float maxWidth = 10;
	float minHeight = 10;
	float maxHeight = 10;
	float textHeight = 25;
	float titleHeight = 15;
	
	// Use this for initialization
	void Start () {
		SystemConfigInfo.detailMC = this;
		// Screen sizes are ints, so these divide in integer steps: a 1000-pixel-wide screen gives
		// minWidth 250 and maxWidth 1000/5*4 = 800.
		minWidth = Screen.width/4;
		minHeight = Screen.height/4;
		
		maxWidth = Screen.width/5*4;
		maxHeight = Screen.height/5*4;
		
		imageWidth = Screen.width/2;
		imageHeight = Screen.height/2;
		
		windowRect = new Rect(Screen.width/4, Screen.height/4, Screen.width/2, Screen.height/2);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Element 0 is not read; elements 1 to 3 are title, image path and description, and any
	/// missing one becomes empty.
	/// </summary>
	public void ShowWindow(string[] arrParams) {
		// Nothing changes while the loader cannot take a new load, so the window keeps its
		// previous state.
		if(!SystemConfigInfo.loader.CanLoad()) {
			return;
		}
		
		//Init data
		SystemConfigInfo.EnabledMove = false;
		if(arrParams.Length>1) {
			ShowInfoTitle = arrParams[1];
		}
		else {
			ShowInfoTitle = string.Empty;
		}
		
		if(arrParams.Length>2) {
			ShowInfoImage = arrParams[2];
		}
		else {
			ShowInfoImage = string.Empty;
		}
		
		if(arrParams.Length>3) {
			ShowInfoDesc = arrParams[3];
		}
		else {
			ShowInfoDesc = string.Empty;
		}
		
		//Loading image
		bLoadImageOk = true;
		// Without an image the flag stays true and the window keeps its previous rect, since only
		// LoadImageOK resizes it.
		if(ShowInfoImage.Length>0) {
			bLoadImageOk = false;
			// bHadEvent stops the handlers from being added twice when ShowWindow is called again
			// before the previous load has reported.
			if(!bHadEvent) {
				bHadEvent = true;
				SystemConfigInfo.loader.OnLoadOk += new MyLoader.EventHandler( LoadImageOK);
				SystemConfigInfo.loader.OnLoadError += new MyLoader.EventHandler( LoadImageError);
			}
			
			// The path is URL-unescaped as UTF-8 and then resolved against the base path of the
			// loaded XML file.
			ShowInfoImage = CCommon.ResolvePath(WWW.UnEscapeURL(ShowInfoImage, Encoding.UTF8), SystemConfigInfo.xmlFile.FileBasePath);
			SystemConfigInfo.loader.Load(ShowInfoImage, true);
		}
		
		//Init Text size
		textHeight = 0;
		if(ShowInfoDesc.Length>0) {
			// One 25-pixel line for each started 100 characters, so 250 characters give (2+1)*25 =
			// 75.
			textHeight = (ShowInfoDesc.Length/100+1)*25;
		}
		
		bShow = true;
	}
	
	private bool bHadEvent = false;
	public void LoadImageOK(MyLoader curLoader) {
		// A success event is ignored unless the loader confirms it, and the handlers stay
		// subscribed until then.
		if(!SystemConfigInfo.loader.IsLoadedOk()) {
			return;
		}
		
		if(bHadEvent) {
			bHadEvent = false;
			SystemConfigInfo.loader.OnLoadOk -= new MyLoader.EventHandler( LoadImageOK);
			SystemConfigInfo.loader.OnLoadError -= new MyLoader.EventHandler( LoadImageError);
		}
		
		float tmpheigth = SystemConfigInfo.loader.imageHeight;
		float tmpwidth = SystemConfigInfo.loader.imageWidth;

		// Scaling keeps the aspect ratio, e.g. limit 760 and a 1520x1900 image give 608x760; an
		// image still wider than maxWidth then is scaled to that width.
		if(tmpheigth>maxHeight-textHeight-titleHeight) {
			imageHeight = maxHeight-textHeight-titleHeight;
			imageWidth = imageHeight/tmpheigth*tmpwidth;
			if(imageWidth>maxWidth) {
				imageWidth = maxWidth;
				imageHeight = imageWidth/tmpwidth*tmpheigth;
			}
		}
		else if(tmpwidth>maxWidth) {
			imageWidth = maxWidth;
			imageHeight = imageWidth/tmpwidth*tmpheigth;
		}
		else {
			imageWidth = tmpwidth;
			imageHeight = tmpheigth;
		}
		
		// The window is the image width plus a 5-pixel margin on each side; its height adds the
		// text, title and margin.
		windowRect.x = (Screen.width-imageWidth-10)/2;
		windowRect.y = (Screen.height-imageHeight-textHeight-10)/2;
		windowRect.width = imageWidth+10;
		windowRect.height = imageHeight+textHeight+titleHeight+10;
		
		bLoadImageOk = true;
	}
	
	public void LoadImageError(MyLoader curLoader) {
		if(bHadEvent) {
			bHadEvent = false;
			SystemConfigInfo.loader.OnLoadOk -= new MyLoader.EventHandler( LoadImageOK);
			SystemConfigInfo.loader.OnLoadError -= new MyLoader.EventHandler( LoadImageError);
		}
		
		// Set true on failure as well, so DoMyWindow stops waiting; it draws a texture only if the
		// loader still holds one.
		bLoadImageOk = true;
	}
	
	public void HideWindow() {
		if(bShow) {
			SystemConfigInfo.EnabledMove = true;
			bShow = false;
		}
	}
	
	void OnGUI () {
		if(bShow == true) {
			// GUI.Window returns the rect after dragging, so storing it keeps the window where the
			// user left it.
			windowRect = GUI.Window (0, windowRect, DoMyWindow, ShowInfoTitle);
		}
	}

	void DoMyWindow (int windowID) {
		if(bShow == false) {
			return;
		}
		
		if(ShowInfoImage.Length>0) {
			if(bLoadImageOk && SystemConfigInfo.loader && SystemConfigInfo.loader.image) {
				GUI.DrawTexture(new Rect(5, 5+titleHeight, imageWidth, imageHeight), SystemConfigInfo.loader.image);
			}
			else {
				GUI.Label(new Rect(5, 5+titleHeight, imageWidth, imageHeight), "Loading ...", textStyle);
			}
		}

		if(ShowInfoDesc.Length>0) {
			// The description is anchored to the bottom edge of the window, below the image area.
			GUI.Label(new Rect(5, windowRect.height-textHeight-5, windowRect.width-10, textHeight), ShowInfoDesc, textStyle);
		}
		
		if(GUI.Button(new Rect(windowRect.width-TextureClose.width+5, -6, TextureClose.width, TextureClose.height), 
			TextureClose, imageStyle)) {
			HideWindow();
		}
		
		// DragWindow with no rect makes the whole window a drag area; it comes last so the
		// controls above get clicks first.
		GUI.DragWindow ();
	}
	
}
