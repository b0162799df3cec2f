/*
 * Drives the panorama camera, the on-screen map and the thumbnail strip with raised finger
 * gestures, then checks yaw, pitch, field of view and GUI rectangles. Each helper raises a full
 * begin, move and end sequence and then runs one frame, so every assertion reads the state after
 * that frame. The tests that open pano.xml start from pitch 10, yaw 30 and a 60-degree field of
 * view, and the expected values are offsets from that start.
 */
using UnityEngine;
using Xunit;

public class PanoMouseOrbitTests
{
	static void Drag(Vector2 start, Vector2 delta)
	{
		FingerGestures.RaiseFingerDragBegin(0, start, start);
		FingerGestures.RaiseFingerDragMove(0, start + delta, delta);
		FingerGestures.RaiseFingerDragEnd(0, start + delta);
		Engine.Frame();
	}

	static void Pinch(Vector2 p1, Vector2 p2, float delta)
	{
		FingerGestures.RaisePinchBegin(p1, p2);
		FingerGestures.RaisePinchMove(p1, p2, delta);
		FingerGestures.RaisePinchEnd(p1, p2);
		Engine.Frame();
	}

	[Fact]
	public void DragTurnsTheViewWithinItsPitchAndStopsAutoRotation()
	{
		Viewer.Open("pano.xml");
		SystemConfigInfo.panoMouseCtrl.AutoRotation = true;
		Drag(new Vector2(500, 400), new Vector2(50, 20));
		Vector3 view = SystemConfigInfo.mainCamera.transform.eulerAngles;
		// From yaw 30 and pitch 10, a 50 by 20 drag gives yaw 40 and pitch 6. That is 0.2 degree
		// per pixel, and a positive vertical delta lowers the pitch.
		Assert.Equal(40f, view.y, 3);
		Assert.Equal(6f, view.x, 3);
		Assert.False(SystemConfigInfo.panoMouseCtrl.AutoRotation);

		Drag(new Vector2(500, 400), new Vector2(0, -1000));
		// A delta of -1000 would add 200 degrees, so the pitch stops at 90. The range allows for
		// float error in eulerAngles.
		Assert.InRange(SystemConfigInfo.mainCamera.transform.eulerAngles.x, 89.9f, 90.01f);
	}

	[Fact]
	public void AutoRotationTurnsTheYawEachFrame()
	{
		Viewer.Open("pano.xml");
		SystemConfigInfo.panoMouseCtrl.AutoRotation = true;
		Viewer.Frames(10);
		// Ten frames add one degree to the starting yaw of 30, so auto rotation turns 0.1 degree
		// per frame.
		Assert.Equal(31f, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void PinchChangesTheFieldOfViewWithinItsLimits()
	{
		Viewer.Open("pano.xml");
		Pinch(new Vector2(400, 300), new Vector2(600, 400), 100);
		// A pinch delta of 100 narrows the field of view from 60 to 50, which is 0.1 degree per
		// unit. The next two pinches overshoot and are clamped to 20 and 90.
		Assert.Equal(50f, SystemConfigInfo.mainCamera.fieldOfView, 3);
		Pinch(new Vector2(400, 300), new Vector2(600, 400), 10000);
		Assert.Equal(20f, SystemConfigInfo.mainCamera.fieldOfView);
		Pinch(new Vector2(400, 300), new Vector2(600, 400), -10000);
		Assert.Equal(90f, SystemConfigInfo.mainCamera.fieldOfView);
	}

	[Fact]
	public void DragAndPinchOnTheShownMapMoveAndZoomIt()
	{
		Viewer.Open("pano.xml");
		Vector3 view = SystemConfigInfo.mainCamera.transform.eulerAngles;
		// The map is at GUI (800, 20, 200, 200); gestures have their origin at the bottom left.
		Drag(new Vector2(900, 700), new Vector2(10, 5));
		// The drag starts inside the map, so it moves the map instead of the view. The map's x
		// grows by 10 and its GUI y falls by 5, because the gesture's y axis points up.
		Assert.Equal(810f, SystemConfigInfo.guiXML.mapRect.x);
		Assert.Equal(15f, SystemConfigInfo.guiXML.mapRect.y);
		Assert.Equal(view.y, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);

		Pinch(new Vector2(880, 650), new Vector2(920, 680), 50);
		Assert.Equal(300f, SystemConfigInfo.guiXML.mapRect.width, 3);
		Assert.Equal(60f, SystemConfigInfo.mainCamera.fieldOfView);
	}

	[Fact]
	public void DragOnTheShownStripScrollsIt()
	{
		Viewer.Open("pano.xml");
		Viewer.Click(Viewer.Drawn("Toggle", "line3"));
		Vector3 view = SystemConfigInfo.mainCamera.transform.eulerAngles;
		Drag(new Vector2(500, 50), new Vector2(100, 0));
		Viewer.Frames(SystemConfigInfo.OnceTweenFrame);
		// Two thumbs fit on the screen, so the margin stops at twice the spacing.
		Assert.Equal(25.6f, SystemConfigInfo.guiXML.LeftThumbMargin, 3);
		Assert.Equal(view.y, SystemConfigInfo.mainCamera.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void NothingMovesOutsidePanoMode()
	{
		// After building the scene and running the first frame, the viewer is still in empty mode,
		// where gestures must not turn the camera or change its field of view.
		ExampleHost.BuildScene();
		Engine.Frame();
		Quaternion before = SystemConfigInfo.mainCamera.transform.rotation;
		Drag(new Vector2(500, 400), new Vector2(50, 20));
		Pinch(new Vector2(400, 300), new Vector2(600, 400), 100);
		Assert.Equal(before, SystemConfigInfo.mainCamera.transform.rotation);
		Assert.Equal(60f, SystemConfigInfo.mainCamera.fieldOfView);
	}
}
