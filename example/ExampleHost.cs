using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using mirarex;

/// <summary>
/// The shortest host for the viewer: it builds the scene that the scripts look up (the place of
/// the engine's scene file), plays the Android browser screen by answering the first
/// StartActivity with message(address), runs frames until the loading is done and prints what
/// the viewer shows.
/// </summary>
public static class ExampleHost
{
	public static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.WriteLine("usage: dotnet run --project example -- path/to/scene.xml[?option=value&returl=url]");
			return 2;
		}
		GameObject main = BuildScene();
		Open(main, args[0]);
		Print(main);
		return 0;
	}

	/// <summary>
	/// A new world holding the objects that the scripts find by name, tag or reference. Returns
	/// the object that holds AndroidInterface and the other controllers.
	/// </summary>
	public static GameObject BuildScene()
	{
		Engine.Reset();
		// What a fresh process starts with.
		SystemConfigInfo.appMode = ApplicationMode.Unknown;
		SystemConfigInfo.EnabledMove = true;
		SystemConfigInfo.BShowMap = false;
		SystemConfigInfo.BShowThumb = false;
		TickTween.ClearAll();
		CreateMaterial.htMaterials = new Hashtable();
		DAELoader.cameraInfo = new CameraInfo();
		DAELoader.MaxDistance = 0;
		DAELoader.AutoMapMaterial = true;

		// Before ApplcationCtrl.Start hides it, so that PanoCube.Start runs.
		GameObject panoBox = new GameObject("PanoBox");
		panoBox.tag = "PanoBox";
		panoBox.AddComponent<MeshRenderer>().materials = Enumerable.Range(0, 6).Select(i => new Material(Shader.Find("Diffuse"))).ToArray();
		panoBox.AddComponent<PanoCube>();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CapsuleCollider>();
		camera.AddComponent<MouseOrbit>();
		camera.AddComponent<GUI2D>();
		camera.AddComponent<PanoMouseOrbit>();

		GameObject obj = new GameObject("OBJ");
		obj.AddComponent<DAELoader>();

		// Prefabs are not in the scene: they sit under an inactive holder.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.active = false;
		GameObject label = new GameObject("Label");
		label.AddComponent<TextMesh>();
		label.transform.parent = prefabs.transform;
		GameObject quad = new GameObject("Quad");
		quad.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Transparent/Diffuse"));
		quad.transform.parent = prefabs.transform;
		new GameObject("Labels").AddComponent<Label3D>().PrefabLabel = label;
		new GameObject("Sprites").AddComponent<Sprite3D>().PrefabSprite = quad;
		new GameObject("Images").AddComponent<Image3D>().PrefabImage = quad;

		GameObject main = new GameObject("Main");
		main.AddComponent<AndroidInterface>().OBJ = obj;
		main.AddComponent<ApplcationCtrl>();
		main.AddComponent<MyLoader>();
		main.AddComponent<LoadXmlFile>();
		GUIFromXML guiXML = main.AddComponent<GUIFromXML>();
		guiXML.LibTexture2DKey = new string[] { "bg", "line3", "radar" };
		guiXML.LibTexture2DValue = new Texture2D[] { Blank("bg", 64, 8), Blank("line3", 50, 40), Blank("radar", 20, 40) };
		main.AddComponent<GUIFromApp>();
		main.AddComponent<DetailMC>().TextureClose = Blank("close", 16, 16);
		LoaderBar bar = main.AddComponent<LoaderBar>();
		bar.textureLoadBG = Blank("loadbg", 203, 9);
		bar.textureLoadTrack = Blank("loadtrack", 200, 7);
		main.AddComponent<TickTween>();
		return main;
	}

	// Art that an editor would set: a blank placeholder.
	static Texture2D Blank(string name, int width, int height)
	{
		Texture2D t = new Texture2D(width, height);
		t.name = name;
		return t;
	}

	/// <summary>
	/// Runs frames, answering the viewer's first StartActivity with the address as the browser
	/// screen does, until the loading bar has gone and nothing is loading.
	/// </summary>
	public static void Open(GameObject main, string address)
	{
		bool answered = false;
		int quiet = 0;
		for (int frame = 0; frame < 1000 && quiet < 3; frame++)
		{
			Engine.Frame();
			if (!answered && AndroidJavaObject.calls.Any(c => c.Key == "StartActivity"))
			{
				answered = true;
				main.SendMessage("message", address);
			}
			bool busy = !answered || Engine.RunningCoroutines > 0 || SystemConfigInfo.loadBar.ShowLoad;
			quiet = busy ? 0 : quiet + 1;
		}
	}

	public static void Print(GameObject main)
	{
		Console.WriteLine("Mode: " + SystemConfigInfo.appMode);
		Console.WriteLine("GUI drawn in the last frame:");
		foreach (GUI.Record r in GUI.drawn)
			Console.WriteLine("  " + r);
		if (SystemConfigInfo.panoBox.active)
		{
			Console.WriteLine("Pano cube faces:");
			Material[] faces = SystemConfigInfo.panoBox.renderer.materials;
			for (int i = 0; i < faces.Length; i++)
				Console.WriteLine("  " + (PanoDirectionType)i + ": " + TextureName(faces[i]));
		}
		Console.WriteLine("3D items:");
		foreach (string holder in new string[] { "Labels", "Sprites", "Images" })
			foreach (Transform t in GameObject.Find(holder).GetComponentsInChildren<Transform>(true).Where(x => x.gameObject.name != holder))
			{
				TextMesh text = t.gameObject.GetComponent<TextMesh>();
				Console.WriteLine("  " + t.gameObject.name + " at " + t.position + " scale " + t.localScale + " rotation " + t.eulerAngles
					+ (text != null ? " text '" + text.text + "'" : " " + TextureName(t.gameObject.renderer.material)));
			}
		Console.WriteLine("Model objects:");
		foreach (Transform t in SystemConfigInfo.daeLoader.gameObject.GetComponentsInChildren<Transform>(true).Skip(1))
		{
			MeshFilter mf = t.gameObject.GetComponent<MeshFilter>();
			string mesh = mf == null ? string.Empty : ", " + mf.mesh.vertices.Length + " vertices, " + mf.mesh.triangles.Length / 3 + " triangles, materials: "
				+ string.Join(", ", t.gameObject.renderer.materials.Select(m => TextureName(m)));
			Console.WriteLine("  " + t.gameObject.name + (t.gameObject.activeInHierarchy ? string.Empty : " (hidden)") + " at " + t.position + mesh);
		}
		Camera cam = SystemConfigInfo.mainCamera;
		Console.WriteLine("Camera: position " + cam.transform.position + ", rotation " + cam.transform.eulerAngles + ", field of view " + cam.fieldOfView.ToString("F1"));
		Console.WriteLine("Android calls:");
		foreach (var call in AndroidJavaObject.calls)
			Console.WriteLine("  " + call.Key + "(" + string.Join(", ", call.Value.Select(a => "\"" + a + "\"")) + ")");
		foreach (string url in Application.openedURLs)
			Console.WriteLine("Opened URL: " + url);
		if (Application.quitCalled)
			Console.WriteLine("Application quit");
		Console.WriteLine("Log:");
		foreach (string line in Debug.logs)
			Console.WriteLine("  " + line);
	}

	static string TextureName(Material m)
	{
		if (m == null)
			return "no material";
		Texture t = m.mainTexture;
		return t != null ? "texture '" + t.name + "'" : "colour " + m.color;
	}
}
