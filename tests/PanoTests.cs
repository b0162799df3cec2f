/*
 * Opens pano.xml and its variants through the viewer helpers and checks what each scene shows:
 * cube faces, GUI labels and buttons, 3D labels, sprites and images, and the camera settings from
 * its ini. Other tests follow a click through to its result: switching scenes by thumbnail, fading
 * the map out and back in, and opening and closing the detail window. Frames are run between steps
 * so that tweens and loads can finish.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PanoTests
{
	[Fact]
	public void PanoramaShowsItsFacesOverlaysAnd3DItemsAndAppliesItsIni()
	{
		Viewer.Open("pano.xml");
		Assert.False(SystemConfigInfo.loadBar.ShowLoad);
		Assert.Equal("p1_front.png", Viewer.Face(PanoDirectionType.Front));
		Assert.Equal("p1_bottom.png", Viewer.Face(PanoDirectionType.Bottom));
		Assert.NotNull(Viewer.Drawn("Label", "'Scene one'"));
		Assert.NotNull(Viewer.Drawn("Texture", "logo.png"));
		Assert.NotNull(Viewer.ButtonOver("info.png"));
		Assert.NotNull(Viewer.Drawn("Texture", "radar"));

		// Single asserts that the scene puts exactly one text label under Labels.
		TextMesh label = GameObject.Find("Labels").GetComponentsInChildren<TextMesh>(true).Single();
		Assert.Equal("Hall", label.text);
		Assert.Equal(8.3f, label.transform.position.z, 3);
		// GetComponentsInChildren includes the parent's own Transform at index 0, so index 1 is
		// the first sprite below it.
		Transform sprite = GameObject.Find("Sprites").GetComponentsInChildren<Transform>(true)[1];
		Assert.Equal(-4.99f, sprite.position.x, 2);
		Assert.Equal(0.98f, sprite.position.y, 2);
		Assert.Equal(7.5f, sprite.position.z, 3);
		Assert.Equal(1.52f, sprite.localScale.x, 2);
		Assert.Equal("sprite.png", sprite.gameObject.renderer.material.mainTexture.name);
		Assert.Equal("door.png", GameObject.Find("Images").GetComponentsInChildren<MeshRenderer>(true).Single().material.mainTexture.name);

		Assert.Equal(60f, SystemConfigInfo.mainCamera.fieldOfView);
		Vector3 view = SystemConfigInfo.mainCamera.transform.eulerAngles;
		Assert.Equal(10f, view.x, 3);
		Assert.Equal(30f, view.y, 3);
		Assert.False(SystemConfigInfo.panoMouseCtrl.AutoRotation);

		// A declaration and comments before the root and before its scenes change nothing.
		Viewer.Open(Viewer.Variant(Viewer.Variant("pano.xml", "declared.xml", "<mirarexpano", "<?xml version=\"1.0\"?><!-- a --><mirarexpano"),
			"declared.xml", "<pano id=\"p1\"", "<!-- b --><pano id=\"p1\""));
		Assert.Equal("p1_front.png", Viewer.Face(PanoDirectionType.Front));
		Assert.NotNull(Viewer.Drawn("Label", "'Scene one'"));
	}

	[Fact]
	public void ThumbnailClickSwitchesScene()
	{
		Viewer.Open("pano.xml");
		Viewer.Click(Viewer.Drawn("Toggle", "line3"));
		Assert.True(SystemConfigInfo.BShowThumb);
		Viewer.Click(Viewer.Drawn("Button", "thumb2.png"));
		// Settle waits until the loader and coroutines are idle, so the second scene's faces are
		// in place before they are read.
		Viewer.Settle();
		Assert.Equal("p2_front.png", Viewer.Face(PanoDirectionType.Front));
		Assert.NotNull(Viewer.Drawn("Label", "'Scene two'"));
		Assert.Null(Viewer.Drawn("Label", "'Scene one'"));
		// The first scene's 3D label is removed once the second scene has loaded.
		Assert.Empty(GameObject.Find("Labels").GetComponentsInChildren<TextMesh>(true));
		Assert.Equal(45f, SystemConfigInfo.mainCamera.fieldOfView);
		Assert.True(SystemConfigInfo.panoMouseCtrl.AutoRotation);
	}

	[Fact]
	public void MapButtonFadesTheMapOutAndBackIn()
	{
		Viewer.Open("pano.xml");
		Assert.True(SystemConfigInfo.BShowMap);
		GUI.Record mapButton = Viewer.ButtonOver("mapbtn.png");
		Viewer.Click(mapButton);
		// The click only starts the fade: alpha drops below 1 at once, and it reaches 0 only after
		// one full tween, when the map stops being drawn.
		Assert.True(SystemConfigInfo.guiXML.MapAlpha < 1);
		Viewer.Frames(SystemConfigInfo.OnceTweenFrame);
		Assert.Equal(0f, SystemConfigInfo.guiXML.MapAlpha);
		Assert.False(SystemConfigInfo.BShowMap);
		Assert.Null(Viewer.Drawn("Texture", "map.png"));

		Viewer.Click(mapButton);
		// Thirty frames are enough for the fade back in to finish.
		Viewer.Frames(30);
		Assert.Equal(1f, SystemConfigInfo.guiXML.MapAlpha);
		Assert.True(SystemConfigInfo.BShowMap);
		Assert.NotNull(Viewer.Drawn("Texture", "map.png"));

		// After Back, a second document's map is set up from its own node and hides and shows by its button.
		Viewer.Click(Viewer.Drawn("Toggle", "'...'"));
		Viewer.Click(Viewer.Drawn("Button", "'Back'"));
		// The second document, whose map is moved to (600, 40, 100, 100), arrives through the
		// Android message entry on the same viewer. Its map must therefore be set up again from
		// its own node.
		SystemConfigInfo.androidCtrl.message(Viewer.Data(Viewer.Variant("pano.xml", "pano2.xml", "800,20,200,200", "600,40,100,100")));
		Viewer.Settle();
		Assert.Equal(new Rect(600, 40, 100, 100), Viewer.Drawn("Texture", "map.png").rect);
		mapButton = Viewer.ButtonOver("mapbtn.png");
		Viewer.Click(mapButton);
		Viewer.Frames(SystemConfigInfo.OnceTweenFrame);
		Assert.Null(Viewer.Drawn("Texture", "map.png"));
		Viewer.Click(mapButton);
		Viewer.Frames(30);
		Assert.Equal(new Rect(600, 40, 100, 100), Viewer.Drawn("Texture", "map.png").rect);
	}

	[Fact]
	public void DetailWindowShowsItsScaledImageAndClosesByItsButton()
	{
		Viewer.Open("pano.xml");
		Viewer.Click(Viewer.ButtonOver("info.png"));
		Viewer.Frames(2);
		// View movement is switched off while the window is open, and closing the window turns it
		// back on.
		Assert.False(SystemConfigInfo.EnabledMove);
		Assert.NotNull(Viewer.Drawn("Window", "'Hall'"));
		Assert.NotNull(Viewer.Drawn("Label", "'A large hall.'"));
		// 1600x1200 within 768/5*4 = 612 less the text's 25 and the title's 15.
		GUI.Record image = Viewer.Drawn("Texture", "hall.png");
		Assert.Equal(572f, image.rect.height, 3);
		// The width follows the 1600x1200 aspect: 572 × 4 / 3 = 762.67.
		Assert.Equal(762.67f, image.rect.width, 2);

		Viewer.Click(Viewer.Drawn("Button", "close"));
		Assert.Null(Viewer.Drawn("Window", "'Hall'"));
		Assert.True(SystemConfigInfo.EnabledMove);

		// On a narrower screen the scaled image is also kept within 800/5*4 = 640 wide.
		GameObject main = ExampleHost.BuildScene();
		// The width is set before the document opens, so the window sizes itself from the narrower
		// screen.
		Screen.width = 800;
		ExampleHost.Open(main, Viewer.Data("pano.xml"));
		Viewer.Click(Viewer.ButtonOver("info.png"));
		Viewer.Frames(2);
		image = Viewer.Drawn("Texture", "hall.png");
		Assert.Equal(640f, image.rect.width, 3);
		// At 640 wide the 4:3 image is 480 high, which is under the 572 height limit, so here the
		// width is what limits the size.
		Assert.Equal(480f, image.rect.height, 3);
	}

	[Fact]
	public void DetailWindowIsDroppedWhileTheLoaderIsBusy()
	{
		Viewer.Open("pano.xml");
		// The second load keeps the loader busy, so the detailmc call (title, image, text) is
		// dropped: no window opens and movement stays enabled.
		SystemConfigInfo.loader.Load(Viewer.Data("hall.png"), true);
		SystemConfigInfo.DoFunction(new string[] { "detailmc", "Hall", "hall.png", "A large hall." });
		Viewer.Frames(2);
		Assert.Null(Viewer.Drawn("Window", "'Hall'"));
		Assert.True(SystemConfigInfo.EnabledMove);
	}
}
