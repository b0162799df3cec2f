/*
 * Switches the whole application between the Empty, DAE, Pano and DAEPrj modes. ChangeMode ignores
 * a request for the current mode. Otherwise it clears the loader, records the new mode in
 * SystemConfigInfo, and reconfigures the GUI, pano box, mouse controllers and main camera for it.
 * Start registers the controller and hides the pano box, and the first Update requests Empty.
 */
using UnityEngine;
using System.Collections;
public class ApplcationCtrl : MonoBehaviour {
	private bool bFirstDo		= false;
	void Start () {
		SystemConfigInfo.appCtrl 	= this;
		
		SystemConfigInfo.panoBox		=(GameObject)(GameObject.FindGameObjectWithTag("PanoBox"));
		SystemConfigInfo.panoBox.active = false;		
	}
	
	void Update () 
	{
		// bFirstDo is still false during this first ChangeMode call, so only that call disables
		// g2d in the Empty and default cases.
		if (!bFirstDo)
		{
			ChangeMode(ApplicationMode.Empty);
			bFirstDo = true;
		}
	}
	
	public void ChangeMode(ApplicationMode iAppMode)
	{
		// A repeated mode returns before any clearing, so asking for the current mode keeps the
		// loaded content.
		if (SystemConfigInfo.appMode == iAppMode)
			return ;
		
		SystemConfigInfo.loader.ClearAll();
		
		SystemConfigInfo.appMode = iAppMode;
		switch(SystemConfigInfo.appMode)
		{
			case ApplicationMode.DAE:
				SystemConfigInfo.g2d.enabled =true;
				SystemConfigInfo.panoBox.active = false;
				SystemConfigInfo.panoMouseCtrl.MyEnabled = false;
				SystemConfigInfo.guiXML.ClearAllPanoInfo();
				SystemConfigInfo.guiXML.ClearMemoeInfo();
				SystemConfigInfo.guiApp.ClearAll();
				SystemConfigInfo.daeLoader.ClearAll();
				DAELoader.AutoMapMaterial = true;
				// DAE resets the camera to (0,5,-10), facing +z, with a 60° field of view.
				SystemConfigInfo.mainCamera.backgroundColor = new Color(0.192f, 0.300f, 0.475f, 0.0f);
				SystemConfigInfo.mainCamera.fieldOfView = 60;
				SystemConfigInfo.mouseCtrl.MyEnabled = true;
				
				SystemConfigInfo.mainCamera.transform.position	= new Vector3(0f,5f,-10f);
				SystemConfigInfo.mainCamera.transform.rotation	= Quaternion.Euler(new Vector3(0f,0f,0f));
				break;
				
			case ApplicationMode.Pano:
				SystemConfigInfo.g2d.enabled 				= true;
				SystemConfigInfo.EnabledMove				= true;
				SystemConfigInfo.mainCamera.near 			= 0.3f;
				SystemConfigInfo.mainCamera.far 			= 1000f;
				SystemConfigInfo.mainCamera.fieldOfView		= 50.0f;
				SystemConfigInfo.panoBox.active 			= true;
				SystemConfigInfo.mouseCtrl.MyEnabled 		= false;
				// Pano puts the camera at the origin with near 0.3, far 1000 and a 50° view, and
				// turns on the pano box and its mouse control.
				SystemConfigInfo.daeLoader.ClearAllSub();
				SystemConfigInfo.guiApp.ClearAll();
				SystemConfigInfo.daeLoader.ClearAll();
		
				SystemConfigInfo.panoMouseCtrl.MyEnabled 	= true;
				SystemConfigInfo.mainCamera.transform.position	= new Vector3(0f,0f,0f);
				SystemConfigInfo.mainCamera.transform.rotation	= Quaternion.Euler(new Vector3(0f,0f,0f));
				
				break;
			
			case ApplicationMode.DAEPrj:
				SystemConfigInfo.g2d.enabled = true;
				SystemConfigInfo.panoBox.active = false;
				SystemConfigInfo.panoMouseCtrl.MyEnabled = false;
				
				SystemConfigInfo.guiXML.ClearAllPanoInfo();
				SystemConfigInfo.guiXML.ClearMemoeInfo();
				SystemConfigInfo.guiApp.ClearAll();
				SystemConfigInfo.daeLoader.ClearAll();
				// DAEPrj turns off automatic material mapping and leaves the camera transform
				// where it was.
				DAELoader.AutoMapMaterial = false;
				SystemConfigInfo.mainCamera.backgroundColor = new Color(0f, 0f, 0.0f, 0.0f);
				SystemConfigInfo.mainCamera.fieldOfView = 60;
				SystemConfigInfo.mouseCtrl.MyEnabled = true;
				
				break;
				
			case ApplicationMode.Empty:
				if (!bFirstDo)
					SystemConfigInfo.g2d.enabled =false;
				SystemConfigInfo.panoMouseCtrl.MyEnabled = false;
				SystemConfigInfo.guiXML.ClearAllPanoInfo();
				SystemConfigInfo.guiXML.ClearMemoeInfo();
				SystemConfigInfo.guiApp.ClearAll();
				SystemConfigInfo.daeLoader.ClearAll();
				DAELoader.AutoMapMaterial = true;
				SystemConfigInfo.panoBox.active = false;
				SystemConfigInfo.mouseCtrl.MyEnabled = false;
				// Empty also drops the material cache by replacing CreateMaterial.htMaterials, and
				// hides the GUI through ShowGUI.
				SystemConfigInfo.loader.ClearAll();
				CreateMaterial.htMaterials = new Hashtable(); 
				SystemConfigInfo.g2d.ShowGUI = false;
				
				
				SystemConfigInfo.mainCamera.backgroundColor = new Color(0.6f, 0.6f, 0.6f, 0.0f);
				break;
			default:
				if (!bFirstDo)
					SystemConfigInfo.g2d.enabled =false;
				SystemConfigInfo.mainCamera.backgroundColor = new Color(0.192f, 0.300f, 0.475f, 0.0f);
				SystemConfigInfo.panoBox.active = false;
				break;
		}
	}
}
