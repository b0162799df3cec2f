/*
 * Opens model.dae, or variants of it, through Viewer.Open and checks the whole viewer. The tests
 * cover the meshes, materials and positions built from the file, the camera taken from the file or
 * fitted to the model, the bar's buttons and modes, and orbit, walk, pinch and auto-rotation
 * driven by gestures. The option autorotation=0 keeps the camera still unless a test turns
 * rotation on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ModelTests
{
	/// <summary>
	/// Finds a named descendant of the scene object "OBJ", where the model's parts are placed.
	/// </summary>
	static GameObject Part(string name)
	{
		return GameObjectUtils.GetSubGameObject(GameObject.Find("OBJ"), name);
	}

	static Mesh MeshOf(string name)
	{
		return Part(name).GetComponent<MeshFilter>().mesh;
	}

	[Fact]
	public void ModelIsBuiltWithItsTextureColourAndTheFileCamera()
	{
		Viewer.Open("model.dae?autorotation=0");
		Assert.Equal(ApplicationMode.DAE, SystemConfigInfo.appMode);
		Assert.Equal(6, MeshOf("Floor").vertices.Length);
		Assert.Equal(2, MeshOf("Floor").triangles.Length / 3);
		Assert.Equal("wood.png", Part("Floor").renderer.material.mainTexture.name);
		// Named by its id; five corners cut into three triangles.
		Assert.Equal(5, MeshOf("Sign").vertices.Length);
		// Five corners are expected to be cut into 5 - 2 = 3 triangles.
		Assert.Equal(3, MeshOf("Sign").triangles.Length / 3);
		Assert.Equal(new Color(1, 0, 0, 1), Part("Sign").renderer.material.color);
		Assert.Equal(new Vector3(-3, 2, 0), Part("Sign").transform.position);

		Assert.True(DAELoader.cameraInfo.GotFromFile);
		Assert.Equal(1.5f, DAELoader.cameraInfo.aspectRatio);
		Assert.Equal(new Vector3(0, 1, 10), DAELoader.cameraInfo.transform.position);
		Assert.Equal(-1f, DAELoader.cameraInfo.transform.forward.z, 4);
		Assert.Equal(45f, SystemConfigInfo.mainCamera.fieldOfView);
		Assert.Equal(2000f, SystemConfigInfo.mainCamera.far);
		// The load bar is expected to be hidden once the model has been built.
		Assert.False(SystemConfigInfo.loadBar.ShowLoad);

		// A tap on the model, with no project, does nothing.
		int logged = Debug.logs.Count;
		// Without a project, a tap on the model must log nothing, so the log count stays
		// unchanged.
		FingerGestures.RaiseTap(new Vector2(Screen.width / 2, Screen.height / 2), 0);
		Assert.Equal(logged, Debug.logs.Count);
	}

	[Fact]
	public void ModelWithoutCameraIsFittedByItsSize()
	{
		Viewer.Open(Viewer.Variant("model.dae", "nocamera.dae", "<instance_camera url=\"#cam-lib\"/>", string.Empty) + "?autorotation=0");
		Assert.False(DAELoader.cameraInfo.GotFromFile);
		// Bounds from (-5, 0, -1) to (1, 4, 1).
		Assert.Equal(Mathf.Sqrt(56), DAELoader.MaxDistance, 3);
		Assert.Equal(Mathf.Sqrt(56) * 5, SystemConfigInfo.mainCamera.far, 3);
		Assert.Equal(-Mathf.Sqrt(56) * 1.2f, SystemConfigInfo.mainCamera.transform.position.z, 3);
	}

	[Fact]
	public void ZUpModelIsConverted()
	{
		Viewer.Open(Viewer.Variant("model.dae", "zup.dae", "Y_UP", "Z_UP") + "?autorotation=0");
		Assert.Equal(new Vector3(3, 0, 2), Part("Sign").transform.position);
		Assert.Equal(new Vector3(0, 0, 2), MeshOf("Sign").vertices[0]);
		// Compared with the Y-up model, the camera's y and z are swapped: (0, 1, 10) becomes (0,
		// 10, 1), and its forward turns from -z to -y.
		Assert.Equal(new Vector3(0, 10, 1), DAELoader.cameraInfo.transform.position);
		Assert.Equal(-1f, DAELoader.cameraInfo.transform.forward.y, 4);
	}

	[Fact]
	public void BarButtonsSwitchModesWalkGoHomeAndGoBack()
	{
		Viewer.Open("model.dae?autorotation=0&returl=http://back.example/list");
		Assert.False(SystemConfigInfo.g2d.ShowGUI);
		// The bar starts hidden. The '...' toggle shows it in orbit mode, which has no Up button.
		Viewer.Click(Viewer.Drawn("Toggle", "'...'"));
		Assert.NotNull(Viewer.Drawn("Button", "'Orbit'"));
		Assert.Null(Viewer.Drawn("RepeatButton", "'Up'"));

		Viewer.Click(Viewer.Drawn("Button", "'Walk'"));
		Assert.Equal(1, SystemConfigInfo.mouseCtrl.mode);
		Vector3 start = SystemConfigInfo.mainCamera.transform.position;
		GUI.Record up = Viewer.Drawn("RepeatButton", "'Up'");
		for (int i = 0; i < 3; i++)
			Viewer.Click(up);
		// In walk mode, three presses of Up must raise the camera.
		Assert.True(SystemConfigInfo.mainCamera.transform.position.y > start.y);

		start = SystemConfigInfo.mainCamera.transform.position;
		FingerGestures.RaiseFingerDragBegin(0, new Vector2(500, 400), new Vector2(500, 400));
		FingerGestures.RaiseFingerDragMove(0, new Vector2(500, 410), new Vector2(0, 10));
		Viewer.Frames(2);
		FingerGestures.RaiseFingerDragEnd(0, new Vector2(500, 410));
		// In walk mode, dragging the finger up by 10 pixels is expected to move the camera forward
		// along its own view direction.
		Assert.True(Vector3.Dot(SystemConfigInfo.mainCamera.transform.position - start, SystemConfigInfo.mainCamera.transform.forward) > 0);

		Viewer.Click(Viewer.Drawn("Button", "'Orbit'"));
		Assert.Equal(0, SystemConfigInfo.mouseCtrl.mode);
		Assert.Null(Viewer.Drawn("RepeatButton", "'Up'"));
		Viewer.Click(Viewer.Drawn("Button", "'Walk'"));
		Viewer.Click(Viewer.Drawn("Button", "'Home'"));
		Assert.Equal(0, SystemConfigInfo.mouseCtrl.mode);
		// Home is on the file camera's side: yaw 180, from (0, 1, 10) looking along -z.
		Assert.Equal(Vector3.Distance(Vector3.zero, new Vector3(0, 1, 10)), SystemConfigInfo.mainCamera.transform.position.z, 3);
		Assert.Equal(180f, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);

		Viewer.Click(Viewer.Drawn("Button", "'Back'"));
		// Back is expected to open the return address through the Android bridge and to leave the
		// viewer empty.
		Assert.Equal("StartActivity http://back.example/list", Viewer.LastAndroidCall());
		Assert.Equal(ApplicationMode.Empty, SystemConfigInfo.appMode);
	}

	[Fact]
	public void UrlOptionsShowAndHideTheBarAndItsButtons()
	{
		Viewer.Open("model.dae?showgui=1&showkey=0&showmouse=1&autorotation=0");
		Assert.True(SystemConfigInfo.g2d.ShowGUI);
		Assert.False(SystemConfigInfo.g2d.ShowKey);
		Assert.NotNull(Viewer.Drawn("Button", "'Orbit'"));
		// showmouse=1 with showkey=0 is expected to show Orbit without Walk.
		Assert.Null(Viewer.Drawn("Button", "'Walk'"));
	}

	[Fact]
	public void DragOrbitsPinchZoomsWithinItsLimitAndAutoRotationTurns()
	{
		Viewer.Open("model.dae?autorotation=0&distance=20");
		FingerGestures.RaiseFingerDragBegin(0, new Vector2(500, 400), new Vector2(500, 400));
		FingerGestures.RaiseFingerDragMove(0, new Vector2(520, 400), new Vector2(20, 0));
		Engine.Frame();
		FingerGestures.RaiseFingerDragEnd(0, new Vector2(520, 400));
		// The orbit starts at the file camera's yaw of 180.
		Assert.Equal(190f, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);
		Assert.Equal(20f, SystemConfigInfo.mainCamera.transform.position.magnitude, 3);
		// A second finger's drag stops the orbit; once the first lifts, a new drag orbits again.
		FingerGestures.RaiseFingerDragBegin(0, new Vector2(500, 400), new Vector2(500, 400));
		FingerGestures.RaiseFingerDragBegin(1, new Vector2(600, 400), new Vector2(600, 400));
		FingerGestures.RaiseFingerDragEnd(0, new Vector2(500, 400));
		FingerGestures.RaiseFingerDragEnd(1, new Vector2(600, 400));
		FingerGestures.RaiseFingerDragBegin(0, new Vector2(500, 400), new Vector2(500, 400));
		FingerGestures.RaiseFingerDragMove(0, new Vector2(520, 400), new Vector2(20, 0));
		Engine.Frame();
		FingerGestures.RaiseFingerDragEnd(0, new Vector2(520, 400));
		// The two-finger drag is expected to add no yaw. Only the new single-finger drag adds its
		// 10 degrees, giving 200.
		Assert.Equal(200f, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);

		FingerGestures.RaisePinchBegin(new Vector2(400, 300), new Vector2(600, 400));
		FingerGestures.RaisePinchMove(new Vector2(400, 300), new Vector2(600, 400), 100);
		Engine.Frame();
		Assert.True(SystemConfigInfo.mainCamera.transform.position.magnitude < 20f);
		Viewer.Frames(100);
		FingerGestures.RaisePinchEnd(new Vector2(400, 300), new Vector2(600, 400));
		// After 100 frames of pinching, the distance is expected to stop at 2 rather than keep
		// shrinking.
		Assert.Equal(2f, SystemConfigInfo.mainCamera.transform.position.magnitude, 3);

		SystemConfigInfo.mouseCtrl.AutoRotation = true;
		float yaw = SystemConfigInfo.mainCamera.transform.eulerAngles.y;
		Viewer.Frames(4);
		// Expected to add one degree over four frames, a quarter degree per frame at the stub's
		// deltaTime of 0.02.
		Assert.Equal(yaw + 1f, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);
	}
}
