/*
 * Tests single viewer components against the scene and frame loop in the stubs: gesture events, a
 * finger follower, billboards, a material maker, polygon triangulation and the tween ticker. Every
 * new GameObject adds itself to Engine's shared object list, which Camera.main and Find search. So
 * each test that builds objects first calls Engine.Reset. Engine.Frame runs one frame, and the
 * tests assert what one or more frames leave behind.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Counts the OnTap and OnLongPress messages that the gesture components on the same object are
/// expected to send, and keeps the finger position that each message's source held when it arrived.
/// </summary>
public class GestureReceiver : MonoBehaviour
{
	public int taps;
	public int longPresses;
	public Vector2 fingerPos;
	void OnTap(TBTap source) { taps++; fingerPos = source.FingerPos; }
	void OnLongPress(TBLongPress source) { longPresses++; fingerPos = source.FingerPos; }
}

/// <summary>
/// A plain object rather than a component. Its field value is stepped by its name, and End is the
/// method named in a tween's script text "End,done". The tests expect ended to receive the text
/// after the comma.
/// </summary>
public class TweenTarget
{
	public float value;
	public string ended;
	public void End(string arg) { ended = arg; }
}

public class ComponentTests
{
	/// <summary>
	/// The MainCamera tag is what lets Camera.main find this camera. The camera is placed before
	/// its component is added.
	/// </summary>
	static Camera NewCamera(Vector3 position, Quaternion rotation)
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go.AddComponent<Camera>();
	}

	[Fact]
	public void TapFiresOnlyForItsCountAndLongPressAlwaysWithTheFingerSetFirst()
	{
		Engine.Reset();
		GameObject go = new GameObject("button");
		TBTap tap = go.AddComponent<TBTap>();
		TBLongPress press = go.AddComponent<TBLongPress>();
		GestureReceiver receiver = go.AddComponent<GestureReceiver>();
		tap.tapCount = 2;
		int events = 0;
		tap.OnTap += t => events++;

		// With tapCount 2, a single tap is expected to return false and to reach neither the event
		// nor the message. A double tap then reaches both exactly once.
		Assert.False(tap.RaiseTap(1, new Vector2(5, 6), 1));
		Assert.Equal(0, events + receiver.taps);
		Assert.True(tap.RaiseTap(1, new Vector2(5, 6), 2));
		Assert.Equal(1, events);
		Assert.Equal(1, receiver.taps);
		// The receiver reads source.FingerPos inside its handler, so this holds only if the
		// position is stored before the message is sent.
		Assert.Equal(new Vector2(5, 6), receiver.fingerPos);
		Assert.Equal(1, tap.FingerIndex);

		Assert.True(press.RaiseLongPress(2, new Vector2(7, 8)));
		Assert.Equal(1, receiver.longPresses);
		Assert.Equal(new Vector2(7, 8), receiver.fingerPos);
	}

	[Fact]
	public void MoveToFingerFollowsTheTouchOnItsPlaneWhileEnabled()
	{
		Engine.Reset();
		NewCamera(new Vector3(0, 0, -10), Quaternion.identity);
		GameObject go = new GameObject("follower");
		MoveToFinger follower = go.AddComponent<MoveToFinger>();
		FingerGestures.RaiseFingerDown(0, new Vector2(Screen.width, Screen.height / 2));
		// tan(30) * 1024/768 * 10
		Assert.Equal(7.698f, go.transform.position.x, 3);
		Assert.Equal(0f, go.transform.position.z, 3);

		// Once disabled, the follower must ignore touches. Otherwise the touch at the screen
		// centre would move it back to x 0.
		follower.enabled = false;
		FingerGestures.RaiseFingerDown(0, new Vector2(Screen.width / 2, Screen.height / 2));
		Assert.Equal(7.698f, go.transform.position.x, 3);
	}

	[Fact]
	public void BillboardsFaceAlongOrAgainstTheCameraAndScaleWithItsFieldOfView()
	{
		Engine.Reset();
		// A yaw of 90 makes the camera look along +x, so the billboard along is expected to face
		// +x and against to face -x. Engine.Frame gives both their update.
		NewCamera(Vector3.zero, Quaternion.Euler(0, 90, 0)).fieldOfView = 30;
		LookAtCamera along = new GameObject("along").AddComponent<LookAtCamera>();
		LookAtCameraCross against = new GameObject("against").AddComponent<LookAtCameraCross>();
		along.AutoScale = true;
		along.iniScale = 2;
		Engine.Frame();
		Assert.Equal(1f, along.transform.forward.x, 4);
		Assert.Equal(-1f, against.transform.forward.x, 4);
		// With AutoScale on, iniScale 2 at a field of view of 30 is expected to give a scale of 1.
		// The other billboard keeps its default scale of 1.
		Assert.Equal(1f, along.transform.localScale.x, 4);
		Assert.Equal(1f, against.transform.localScale.x, 4);
	}

	[Fact]
	public void MyMaterialMakesDiffuseAndCubeMaterialsAndFillsACubemapFace()
	{
		Engine.Reset();
		MyMaterial maker = new GameObject("maker").AddComponent<MyMaterial>();
		Texture2D tex = new Texture2D(4, 4);
		tex.SetPixel(1, 2, new Color(1, 0, 0, 1));

		Material made = maker.CreateDiffuseMaterial(tex, null);
		Assert.Equal("Transparent/Diffuse", made.shader.name);
		Assert.Same(tex, made.mainTexture);
		Material given = new Material(Shader.Find("Diffuse"));
		given.color = new Color(0, 0, 0, 1);
		// A material that is passed in is reused rather than replaced. Its shader becomes
		// Transparent/Diffuse and its colour is reset to white.
		Assert.Same(given, maker.CreateDiffuseMaterial(tex, given));
		Assert.Equal("Transparent/Diffuse", given.shader.name);
		Assert.Equal(Color.white, given.color);
		Assert.Equal("Diffuse", maker.CreateCubeMaterial(tex).shader.name);

		Cubemap cube = new Cubemap(4, TextureFormat.RGBA32, false);
		maker.TextureToCubemap(cube, CubemapFace.PositiveY, tex);
		Assert.Equal(tex.GetPixels(), cube.GetPixels(CubemapFace.PositiveY));
		// A 2 by 2 texture does not fit a face of the 4 by 4 cubemap, so the copy must throw
		// rather than fill part of the face.
		Assert.Throws<ArgumentException>(() => maker.TextureToCubemap(cube, CubemapFace.NegativeY, new Texture2D(2, 2)));
	}

	/// <summary>
	/// Sums each triangle's area in the xy plane by the cross product. Abs makes clockwise and
	/// anticlockwise triangles count alike. For the square, the two triangles give 0.5 + 0.5 = 1.
	/// </summary>
	static float Area(Vector3[] points, int[] indices)
	{
		float area = 0;
		for (int i = 0; i < indices.Length; i += 3)
		{
			Vector3 a = points[indices[i]], b = points[indices[i + 1]], c = points[indices[i + 2]];
			area += Math.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
		}
		return area;
	}

	[Fact]
	public void TriPolyCutsSimplePolygonsAndReportsNone()
	{
		Vector3[] square = { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
		TriPoly tri = new TriPoly();
		int[] indices = tri.Patch(square);
		// Four corners make two triangles, that is six indices. The L's six corners make four
		// triangles with a total area of 2 * 2 - 1 = 3.
		Assert.Equal(6, indices.Length);
		Assert.Equal(1f, Area(square, indices), 4);

		// An L shape, given clockwise: its reflex corner must not be cut off. The same TriPoly
		// gives this polygon's triangles alone.
		Vector3[] l = { new Vector3(0, 0, 0), new Vector3(0, 2, 0), new Vector3(1, 2, 0), new Vector3(1, 1, 0), new Vector3(2, 1, 0), new Vector3(2, 0, 0) };
		indices = tri.Patch(l);
		Assert.Equal(12, indices.Length);
		Assert.Equal(3f, Area(l, indices), 4);

		// Three points on one line are expected to give the single marker -1, while fewer than
		// three points give null.
		Vector3[] line = { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0) };
		Assert.Equal(new int[] { -1 }, new TriPoly().Patch(line));
		Assert.Null(new TriPoly().Patch(new Vector3[] { Vector3.zero, Vector3.one }));
	}

	[Fact]
	public void TickTweenStepsAFieldEndsExactlyWithItsScriptAndRemovesByFieldOrMotion()
	{
		Engine.Reset();
		// arrRuns and the other tween lists are static, so runs left over from an earlier test are
		// cleared first.
		TickTween.ClearAll();
		new GameObject("tween").AddComponent<TickTween>();
		TweenTarget t = new TweenTarget();
		TickTween.AddOneTweenObject(t, "value", 10, 5, 1, 0, "End,done");
		Engine.Frame();
		// The field goes from 0 towards 10 over 5 steps of 2 per frame. After four frames it is at
		// 8, and the script runs only on the fifth frame, which reaches exactly 10.
		Assert.Equal(2f, t.value);
		Viewer.Frames(3);
		Assert.Equal(8f, t.value);
		Assert.Null(t.ended);
		Engine.Frame();
		Assert.Equal(10f, t.value);
		Assert.Equal("done", t.ended);
		Assert.Empty(TickTween.arrRuns);

		TickTween.AddOneTweenObject(t, "value", 0, 5, 7, -1, "End,again");
		// Removing by object and field is expected to return the removed run, whose target value
		// is 0.
		Assert.Equal(0f, TickTween.RemoveOneTweenObject(t, "value").toValue);
		TickTween.AddOneTweenObject(t, "value", 0, 5, 7, -1, string.Empty);
		TickTween.RemoveOneNodeScript(7);
		// Neither the removed run nor the one dropped by RemoveOneNodeScript(7) may step the field
		// or call End. The value 10 and the text "done" are still the first tween's results.
		Viewer.Frames(6);
		Assert.Equal(10f, t.value);
		Assert.Equal("done", t.ended);
	}
}
