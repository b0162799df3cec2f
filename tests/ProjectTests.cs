using System.Globalization;
using UnityEngine;
using Xunit;

public class ProjectTests
{
	static GameObject Part(string name)
	{
		return GameObjectUtils.GetSubGameObject(GameObject.Find("OBJ"), name);
	}

	static NodeInfo Node(string guid)
	{
		return SystemConfigInfo.parseApp.GetNodeInfoFromIDOrGuid(guid + "[" + guid + "]");
	}

	[Fact]
	public void ProjectDrawsItsOverlaysAndAppliesItsMaterialsMeshesStageAndIni()
	{
		// On a device whose decimal separator is a comma, as its ini's alpha shows.
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		Viewer.Open("project.xml");
		Assert.Equal(ApplicationMode.DAEPrj, SystemConfigInfo.appMode);
		Assert.NotNull(Viewer.Drawn("Label", "'Welcome'"));
		Assert.NotNull(Viewer.ButtonOver("logo.png"));

		Assert.Equal("wood.png", Part("Floor").renderer.material.mainTexture.name);
		// The mesh picture gives the hidden Sign its colour; the deleted Camera is gone.
		Assert.False(Part("Sign").activeInHierarchy);
		Assert.Equal(new Color(1, 0, 1, 1), Part("Sign").renderer.material.color);
		Assert.Null(Part("Camera"));

		Assert.Equal(new Color(32 / 255f, 32 / 255f, 32 / 255f, 0), SystemConfigInfo.mainCamera.backgroundColor);
		Assert.False(SystemConfigInfo.g2d.ShowKey);
		Assert.Equal(12f, SystemConfigInfo.mainCamera.transform.position.magnitude, 3);
		Assert.Equal(20f, SystemConfigInfo.mainCamera.transform.eulerAngles.x, 3);
		Assert.Equal(30f, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);
		Assert.Equal(0.5f, Node("g2").alpha);

		Viewer.Open(Viewer.Variant("project.xml", "declaredapp.xml", "<appmirarex", "<?xml version=\"1.0\"?><appmirarex"));
		Assert.NotNull(Viewer.Drawn("Label", "'Welcome'"));

		// An environment map puts each image on its named face; logo.png, also drawn in 2D, keeps its pixels.
		Viewer.Open(Viewer.Variant("project.xml", "envmap.xml", "diffuseMap=\"wood.png\"",
			"diffuseMap=\"wood.png\" environmentMap=\"p1_left.png,p1_right.png,p1_front.png,p1_back.png,p1_top.png,logo.png\""));
		Cubemap cube = (Cubemap)Part("Floor").renderer.material.GetTexture("_Cube");
		Assert.Equal(new Color32(200, 80, 0, 255), (Color32)cube.GetPixels(CubemapFace.PositiveX)[100]);
		Assert.Equal(new Color32(200, 120, 0, 255), (Color32)cube.GetPixels(CubemapFace.NegativeX)[100]);
		Assert.Equal(new Color32(200, 160, 0, 255), (Color32)cube.GetPixels(CubemapFace.PositiveY)[100]);
		Assert.Equal(new Color32(255, 255, 255, 255), (Color32)cube.GetPixels(CubemapFace.NegativeY)[100]);
		Assert.Equal(new Color32(200, 0, 0, 255), (Color32)cube.GetPixels(CubemapFace.PositiveZ)[100]);
		Texture2D logo = (Texture2D)Node("g9").content.image;
		Assert.Equal(8, logo.width);
		Assert.All(logo.GetPixels(), c => Assert.Equal(new Color32(255, 255, 255, 255), (Color32)c));

		// Meshes of two material slots: the node material fills both, the mesh picture its own slot.
		Viewer.Variant(Viewer.Variant("model.dae", "multi.dae", "<p>0 0 1 1 2 2 0 0 2 2 3 3</p>",
			"<p>0 0 1 1 2 2</p></triangles><triangles material=\"red-sym\" count=\"1\"><input semantic=\"VERTEX\" source=\"#quad-vtx\" offset=\"0\"/><p>0 2 3</p>"),
			"multi.dae", "#penta-mesh", "#quad-mesh");
		Viewer.Open(Viewer.Variant(Viewer.Variant("project.xml", "multi.xml", "model.dae", "multi.dae"), "multi.xml", "ParamsSurface=\"0\"", "ParamsSurface=\"1\""));
		Assert.Equal("wood.png", Part("Floor").renderer.materials[1].mainTexture.name);
		Assert.Equal(new Color(1, 0, 1, 1), Part("Sign").renderer.materials[1].color);

		// A project whose model file is missing still draws its texts and images.
		Viewer.Open(Viewer.Variant("project.xml", "nomodel.xml", "model.dae", "missing.dae"));
		Assert.NotNull(Viewer.Drawn("Label", "'Welcome'"));
		Assert.NotNull(Viewer.ButtonOver("logo.png"));
		Assert.Contains(Debug.logs, l => l.StartsWith("Load DAE Error"));
	}

	[Fact]
	public void ImageClickRunsItsScriptThenItsSecondScriptAndTogglesItsPicture()
	{
		Viewer.Open("project.xml");
		Viewer.Click(Viewer.ButtonOver("logo.png"));
		Assert.Equal("door.png", Part("Floor").renderer.material.mainTexture.name);
		Assert.True(SystemConfigInfo.mouseCtrl.AutoRotation);
		Viewer.Frames(1);
		Assert.NotNull(Viewer.ButtonOver("info.png"));
		Assert.Null(Viewer.Drawn("Texture", "mapbtn.png"));
		Assert.NotNull(Viewer.ButtonOver("door.png"));

		Viewer.Click(Viewer.ButtonOver("info.png"));
		Assert.Equal(new Color(0, 1, 0, 1), Part("Floor").renderer.material.color);
		Assert.True(Part("Sign").activeInHierarchy);
		Viewer.Frames(1);
		Assert.NotNull(Viewer.ButtonOver("logo.png"));

		// The node's own once-only loader, from the cache, loads the toggled picture after a click too.
		NodeInfo logo = Node("g9");
		logo.content.image = null;
		SystemConfigInfo.guiApp.CheckSrcPic0(logo);
		logo.DoOnClicked();
		SystemConfigInfo.guiApp.CheckSrcPic0(logo);
		Assert.Equal("info.png", logo.content.image.name);
	}

	[Fact]
	public void Move3dScriptGlidesTheCamera()
	{
		Viewer.Open("project.xml");
		Viewer.Click(Viewer.ButtonOver("thumb1.png"));
		Vector3 target = Quaternion.Euler(190, 60, 0) * new Vector3(0, 0, -8);
		Assert.True(Vector3.Distance(target, SystemConfigInfo.mainCamera.transform.position) > 0.1f);
		Viewer.Frames(60);
		Assert.True(Vector3.Distance(target, SystemConfigInfo.mainCamera.transform.position) < 0.01f);
	}

	[Fact]
	public void DetailAndLinkClicksOpenTheWindowAndTheUrl()
	{
		Viewer.Open("project.xml");
		Viewer.Click(Viewer.ButtonOver("mapbtn.png"));
		Viewer.Frames(2);
		Assert.NotNull(Viewer.Drawn("Window", "'Hall'"));
		Assert.NotNull(Viewer.Drawn("Texture", "hall.png"));

		Viewer.Click(Viewer.Drawn("Button", "close"));
		// A tap on the floor in the middle of the screen runs its node: MotionType 2 opens its link.
		FingerGestures.RaiseTap(new Vector2(Screen.width / 2, Screen.height / 2), 0);
		Assert.Equal("http://shop.example/floor", Application.openedURLs[0]);
	}
}
