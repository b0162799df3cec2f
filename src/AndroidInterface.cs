/*
 * Bridges the Unity scene and its Android host activity. On the first frame it empties the scene
 * and opens the activity with WebUrl. message receives a model address, splits its query
 * parameters into urlParam and WebUrl, and starts the XML load. LoadXMLEnd then switches the
 * application mode from the parsed XML and hands off loading. LoadFileOK finally sets the orbit
 * camera and pushes urlParam to the GUI and the camera.
 */
using UnityEngine;
using System;
using System.Collections;
public class AndroidInterface : MonoBehaviour {

	private DAELoader 	loader;
	public	GameObject 	OBJ;
	public	Hashtable	urlParam;
	public 	MouseOrbit	mouse0;
	public 	GUI2D		g2d;
	private bool AutoShowAndroid = false;
	private bool InShowAndroid	 = false;
	// Use this for initialization
	void Start () 
	{
		// Documents and scripts write numbers with a dot, whatever the device's language.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		// OBJ must carry a DAELoader, and the scene needs an object named Main Camera that holds
		// MouseOrbit and GUI2D.
		SystemConfigInfo.androidCtrl = this;
		loader = (DAELoader)OBJ.GetComponent("DAELoader");
		
		mouse0 = (MouseOrbit)GameObject.Find("Main Camera").GetComponent("MouseOrbit");
		g2d = (GUI2D)GameObject.Find("Main Camera").GetComponent("GUI2D");
	}
	 private string WebUrl 		= "";
     private string UpdateUrl 	= "http://m.mirarex.example/browser.html";
	 private string ModelUrl	= "";
	// Update is called once per frame
	void Update () 
	{
		// The flag launches the activity only once, on the first frame, after the Start methods
		// have run.
		if (!AutoShowAndroid)
		{
			AutoShowAndroid = true;
			OpenAndroid();
		}
		 
	}
	
	void OnGUI () 
	{
	}
	public void OpenAndroid()
	{
		 
		InShowAndroid = true;
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
			SystemConfigInfo.appCtrl.ChangeMode(ApplicationMode.Empty);
		    jo.Call("StartActivity", WebUrl);
        }
	}
	
	public void UpdateAndroid(string CurVesionNo)
	{
		InShowAndroid = true;
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
			SystemConfigInfo.appCtrl.ChangeMode(ApplicationMode.Empty);
		    jo.Call("StartActivity", UpdateUrl +"?version="+CurVesionNo);
        }
	}
	
	public void message(string str)
	{
		if (SystemConfigInfo.detailMC)
			SystemConfigInfo.detailMC.HideWindow();
			
		SystemConfigInfo.g2d.enabled = true;
		InShowAndroid = false;
		// DecodeUrlParams cuts ModelUrl down to the text before the first '?' or '&', and only
		// that part is loaded.
		ModelUrl	= str;
		DecodeUrlParams(str);
		SystemConfigInfo.xmlFile.StartLoad(ModelUrl);
	}
	
	public void LoadXMLEnd(string xmlContent)
	{
		SystemConfigInfo.parsePano.ParsePanoString(xmlContent);
		SystemConfigInfo.appCtrl.ChangeMode(SystemConfigInfo.parsePano.xmlMode);
		
		// The mode comes from the parsed XML; Empty and any other mode load nothing here.
		switch(SystemConfigInfo.appMode)
		{
			case ApplicationMode.DAE:
				loader.Load(ModelUrl,xmlContent);
				break;
			case ApplicationMode.Pano:
				SystemConfigInfo.guiXML.LoadPanoXMLDirectionOk();
				break;
			case ApplicationMode.DAEPrj:
				SystemConfigInfo.guiApp.PaserAppXml();
				break;
		}
	}
	
	public void messageClose(string str)
	{
		Application.Quit() ;
	}
	
	/// <summary>
	/// A camera stored in the file wins over the DAELoader.MaxDistance fallback; DAEPrj skips both
	/// and applies its stage node after the URL parameters.
	/// </summary>
	public void LoadFileOK()
	{
		if (SystemConfigInfo.appMode == ApplicationMode.DAEPrj)
		{
		}
		else if (DAELoader.cameraInfo.GotFromFile)
		{
			mouse0.SetParamsFromFile(DAELoader.cameraInfo);
		}
		else
		{
			mouse0.SetDistance(DAELoader.MaxDistance);
		}
		UpdateUrlParam();
		if (SystemConfigInfo.appMode == ApplicationMode.DAEPrj)
		{
			mouse0.SetParamsFromNodeInfo(SystemConfigInfo.parseApp.NodeStage3D);
			if (SystemConfigInfo.parseApp.NodeStage3D.LinkToIni.Length>0)
				SystemConfigInfo.guiApp.DoScript(SystemConfigInfo.parseApp.NodeStage3D.LinkToIni,null);
		}
	}
	
	public void UpdateUrlParam()
	{
		g2d.SetParams(urlParam);
		mouse0.SetParams(urlParam);
	}
	
	//解析接受到的字符串的参数
	private void DecodeUrlParams(string str) 
	{
	
		// A new table is made on every call, so parameters never carry over between messages.
		urlParam = new Hashtable();
		if (str.Length==0)
		{
			return;
		}
		// "a.xml?returl=x&Fov=30" gives ModelUrl "a.xml", WebUrl "x" and urlParam["fov"]="30".
		// Keys are lowercased, a value keeps only the text up to its next '=', and a repeated key
		// keeps its last value.
		string[] tmpParams = str.Split(new char[] { '&', '?' });
		int Len = tmpParams.Length;
		if (Len==0)
			return;
		ModelUrl = tmpParams[0];
		
		
		for (int i = 0; i < Len; ++i)
		{
			if (tmpParams[i].Length==0)
				continue;
			string[] param = tmpParams[i].Split(new char
				[] { '=' });
			if (param.Length < 2)
				continue;
				
			// Checked case-sensitively before lowercasing, so "RetUrl=x" goes into urlParam as
			// "returl", not into WebUrl.
			if (param[0]=="returl")
			{
					WebUrl = param[1];
			}
			else
				urlParam[param[0].ToLower()] = param[1];
		}
		
	}
	
	
}
