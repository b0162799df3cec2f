/*
 * Holds program-wide settings and shared component references as static fields. It also derives
 * GUI scale factors and thumbnail strip sizes from the screen size. DoFunction dispatches a
 * command array to the shared components, which must already be assigned.
 */
using UnityEngine;
using mirarex;

public class SystemConfigInfo{
	
	public static int AppVersion			=1;
	public static bool BTest				=true;
	public static bool BShowThumb			=false;
	public static bool BShowMap				= false;

	public static bool EnabledMove			=true;
		
	public static float TrumbListHeight		=50.0f;
	public static float MaxTrumbListHeight	=100.0f;
	public static float MinTrumbListHeight	=40.0f;

	public static float OneTrumbListHeight	=30.0f;
	public static float OneTrumbListWidth	=30.0f;
	public static float OneTrumbListSpace	=5.0f;
	
	public static float widthScale			=1.0f;
	public static float heightScale			=1.0f;
	
	//动画帧数
	public static int	OnceTweenFrame		= 20;
	
	public static AndroidInterface androidCtrl=null;
	public static DetailMC detailMC			=null;
	public static GUIFromXML guiXML			=null;
	public static GUIFromApp guiApp			=null;
	public static ParseApp parseApp			=null;
	public static MyLoader loader			=null;
	public static PanoCube panoCube			=null;
	public static Label3D label3D			=null;
	public static Sprite3D sprite3D			=null;
	public static Image3D image3D			=null;
	public static GUI2D g2d					=null;
	public static Camera mainCamera			=null;
	public static ParsePano parsePano		=null;
	public static PanoMouseOrbit panoMouseCtrl=null;
	public static MouseOrbit mouseCtrl		=null;
	public static LoaderBar loadBar			=null;
	public static LoadXmlFile xmlFile		=null;
	public static ApplicationMode appMode;
	public static ApplcationCtrl appCtrl	=null;
	public static DAELoader daeLoader		=null;
	public static GameObject panoBox		=null;
	public static string CurXML				=string.Empty;
	/// <summary>
	/// The first entry names the command, matched case-insensitively. "pano" also needs a second
	/// entry, while "link" and unknown names do nothing.
	/// </summary>
	public static void DoFunction(string[] arrFunctionParams)
	{
		switch (arrFunctionParams[0].ToLower())
		{
			case "detailmc":
				SystemConfigInfo.detailMC.ShowWindow(arrFunctionParams);
				break;
			//打开、关闭全景地图
			case "showhidemap":
				SystemConfigInfo.guiXML.ShowHideMap();
				break;
			case "pano":
				SystemConfigInfo.guiXML.ChangePano(arrFunctionParams[1]);
				break;
			case "link":
				break;
		}
		
	}
	
	/// <summary>
	/// Zero sizes are replaced by 1. Mode 0 resets both scales to 1, mode 1 stretches each axis
	/// independently, and mode 2 uses the smaller factor for both; other modes leave the scales
	/// unchanged. For example, on a 1920x1080 screen a 1000x1000 app gives 1.92 and 1.08 in mode 1,
	/// and 1.08 for both in mode 2.
	/// </summary>
	public static void CalcAppMatrixSize(int appScaleMode,float appWidth,float appHeight)
	{
		if (appWidth==0) appWidth=1;
		if (appHeight==0) appHeight=1;
		
		if (appScaleMode == 0)
		{
			widthScale = 1.0f;
			heightScale = 1.0f;
		}
		
		if (appScaleMode == 1)
		{
			widthScale = (Screen.width) / appWidth;
			heightScale = (Screen.height) / appHeight;
		}
		if (appScaleMode == 2)
		{
			widthScale = (Screen.width) / appWidth;
			heightScale = (Screen.height) / appHeight;
			if (widthScale < heightScale)
			{
				heightScale = widthScale;
			}
			else
			{
				widthScale = heightScale;
			}
		}		
	}
	
	public static void CalcSize()
	{
		// Screen.height / 8 is integer division, done before the clamp to 40..100. At 720 pixels
		// the height is 90, each thumbnail is 90 by 120 with spacing 12, and the strip is 96 after
		// adding 6.
		TrumbListHeight = Screen.height / 8;
		if (TrumbListHeight > MaxTrumbListHeight) TrumbListHeight = MaxTrumbListHeight;
		if (TrumbListHeight < MinTrumbListHeight) TrumbListHeight = MinTrumbListHeight;
		
		OneTrumbListHeight = TrumbListHeight;
		OneTrumbListWidth = OneTrumbListHeight * 4 / 3.0f;
		TrumbListHeight = TrumbListHeight + 6;
		OneTrumbListSpace = OneTrumbListWidth * 0.1f;
	}
	
	
	public static bool IsInThumbRegion(Vector2 pos)
	{
		return pos.y < TrumbListHeight;
	}
	
	public static bool IsInRegion(Rect rect,Vector2 pos)
	{
		return rect.Contains(pos);
	}
}
