/*
 * Tests the static helpers on their own: colour strings in several notations, 4 by 4 matrices read
 * for Y-up and Z-up files, path bases and resolution, searching and clearing child objects, and
 * screen-based scale factors and thumbnail sizes. The last test changes the static Screen size and
 * restores it at the end, because later tests read the same values.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class HelperTests
{
	[Fact]
	public void ColoursAreReadFromHexRgbaDecimalAndFloatStrings()
	{
		Color c = CCommon.GetHex16Color("0xFF8000");
		Assert.Equal(1f, c.r);
		Assert.Equal(128 / 255f, c.g, 5);
		// A short hex string is read as a number whose low byte is blue, so "FF" is pure blue.
		Assert.Equal(new Color(0, 0, 1, 1), CCommon.GetHex16Color("FF"));
		// Eight hex digits are read with alpha first: 0x80 is alpha 128 and FF0000 is red. Six
		// digits give a full alpha of 255.
		Color32 argb = CCommon.GetStringColor("80FF0000");
		Assert.Equal(new Color32(255, 0, 0, 128), argb);
		Assert.Equal(new Color32(255, 0, 0, 255), CCommon.GetStringColor("FF0000"));
		// 16744448 is 0xFF8000, and its bytes are divided by 256 rather than 255: 255/256 and
		// 128/256.
		Assert.Equal(new Color(255 / 256f, 128 / 256f, 0, 1), CCommon.GetStringColorFromInt("16744448"));
		Assert.Equal(new Color32(255, 128, 0, 255), CCommon.GetString1Color("1 0.5 0"));
		// Only two numbers are given, so the result is expected to be (0, 0, 0, 1) rather than a
		// partial colour.
		Assert.Equal(new Color32(0, 0, 0, 1), CCommon.GetString1Color("1 0.5"));
		Assert.Equal(255, CCommon.HexToInt("ff"));
	}

	[Fact]
	public void MatricesAreReadForEachUpAxisAndPlaceATransform()
	{
		string s = "0 0 1 1 0 1 0 2 -1 0 0 3 0 0 0 1";
		Matrix4x4 y = CCommon.StringArray2Matrix4_YUp(s);
		// Read row by row, the string holds translation (1, 2, 3). The Y-up reader is expected to
		// negate x to -1 and to flip the signs of m02 and m20 from 1 and -1.
		Assert.Equal(-1f, y.m03);
		Assert.Equal(1f, y.m20);
		Assert.Equal(-1f, y.m02);
		Matrix4x4 z = CCommon.StringArray2Matrix4_ZUp(s);
		// The Z-up reader swaps the y and z rows, so the translation's 2 and 3 trade places.
		Assert.Equal(3f, z.m13);
		Assert.Equal(2f, z.m23);
		// The string form swaps the same y and z rows and keeps the bottom row.
		Assert.Equal(z, CCommon.String2Matrix4_ZUp(s));

		// A quarter turn about y, then (-1, 2, 3) after the axis conversion.
		GameObject go = new GameObject("placed");
		go.transform.FromMatrix4x4(y, true);
		Assert.Equal(new Vector3(-1, 2, 3), go.transform.localPosition);
		Assert.Equal(270f, go.transform.localEulerAngles.y, 3);
		Assert.Equal(Vector3.one, go.transform.localScale);
	}

	[Fact]
	public void PathsGetTheirBaseAndResolveAgainstIt()
	{
		string dir = Path.GetDirectoryName(Viewer.Data("map.png"));
		string basePath = CCommon.GetBasePath(Viewer.Data("pano.xml"));
		Assert.Equal("file://" + dir + "/", basePath);
		Assert.Equal("http://host/a/", CCommon.GetBasePath("http://host/a/b.xml"));
		Assert.Equal("file:///a/b.xml", CCommon.FormatPath("/a/b.xml"));
		Assert.Equal("http://host/a/b.xml", CCommon.FormatPath("http://host/a/b.xml"));

		Assert.Equal("file://" + dir + "/map.png", CCommon.ResolvePath("map.png", basePath));
		// A path from another machine is found by its tail under the base.
		Assert.Equal("file://" + dir + "/map.png", CCommon.ResolvePath("C:\\art\\map.png".Replace('\\', '/'), basePath));
		// For a file that is not there, and for a web base, only the last name is kept and the
		// given folders are dropped.
		Assert.Equal("file://" + dir + "/none.png", CCommon.ResolvePath("x/none.png", basePath));
		Assert.Equal("http://host/a/map.png", CCommon.ResolvePath("art/map.png", "http://host/a/"));
		// A secure web address is kept as it is too.
		Assert.Equal("https://host/a/", CCommon.GetBasePath("https://host/a/b.xml"));
		Assert.Equal("https://host/a/b.xml", CCommon.FormatPath("https://host/a/b.xml"));
		Assert.Equal("https://host/a/map.png", CCommon.ResolvePath("art/map.png", "https://host/a/"));
	}

	[Fact]
	public void ChildrenAreFoundDepthFirstAndClearedAtTheEndOfTheFrame()
	{
		Engine.Reset();
		GameObject root = new GameObject("item");
		GameObject a = new GameObject("a");
		// The parent is set after construction, through the setter that keeps world placement. At
		// the default origin and unit scale, this leaves local values unchanged.
		a.transform.parent = root.transform;
		GameObject item = new GameObject("item");
		item.transform.parent = a.transform;
		item.active = false;
		new GameObject("item").transform.parent = root.transform;

		// The root is itself named "item" but is skipped. The search goes depth first, so the
		// inactive grandchild under a is found before root's later direct child "item".
		Assert.Same(item, GameObjectUtils.GetSubGameObject(root, "item"));
		Assert.Null(GameObjectUtils.GetSubGameObject(root, "none"));
		GameObjectUtils.ClearAllSub(root);
		// Destroy only queues objects in Engine.pendingDestroy, so a still tests true until
		// Engine.Frame ends the frame.
		Assert.True(a);
		Engine.Frame();
		Assert.False(a);
		Assert.False(item);
		Assert.True(root);
		Assert.Null(GameObjectUtils.GetSubGameObject(root, "item"));
	}

	[Fact]
	public void ScaleFactorsThumbSizesAndRegionsFollowTheScreen()
	{
		Engine.Reset();
		Screen.width = 1280;
		Screen.height = 720;
		SystemConfigInfo.CalcAppMatrixSize(1, 640, 480);
		// 1280 / 640 = 2 and 720 / 480 = 1.5. Mode 3 with zero sizes is expected to leave
		// widthScale at 2.
		Assert.Equal(2f, SystemConfigInfo.widthScale);
		Assert.Equal(1.5f, SystemConfigInfo.heightScale);
		SystemConfigInfo.CalcAppMatrixSize(3, 0, 0);
		Assert.Equal(2f, SystemConfigInfo.widthScale);
		SystemConfigInfo.CalcAppMatrixSize(2, 640, 480);
		// Mode 2 is expected to give both factors 1.5, the smaller of 2 and 1.5, and mode 0 to
		// give 1.
		Assert.Equal(1.5f, SystemConfigInfo.widthScale);
		Assert.Equal(1.5f, SystemConfigInfo.heightScale);
		SystemConfigInfo.CalcAppMatrixSize(0, 640, 480);
		Assert.Equal(1f, SystemConfigInfo.widthScale);

		SystemConfigInfo.CalcSize();
		Assert.Equal(96f, SystemConfigInfo.TrumbListHeight);
		Assert.Equal(120f, SystemConfigInfo.OneTrumbListWidth);
		Assert.Equal(12f, SystemConfigInfo.OneTrumbListSpace, 4);
		Screen.height = 100;
		SystemConfigInfo.CalcSize();
		Assert.Equal(40f, SystemConfigInfo.OneTrumbListHeight);
		// With a screen height of 100 the region is expected to end at y 45 inclusive and to
		// ignore x, even at 5000.
		Assert.True(SystemConfigInfo.IsInThumbRegion(new Vector2(5000, 45)));
		Assert.False(SystemConfigInfo.IsInThumbRegion(new Vector2(0, 46)));
		Assert.True(SystemConfigInfo.IsInRegion(new Rect(10, 10, 5, 5), new Vector2(12, 14)));
		// Restores the default Screen of 1024 by 768 and a scale of 1, which are static and shared
		// with later tests.
		Screen.height = 768;
		Screen.width = 1024;
		SystemConfigInfo.CalcAppMatrixSize(0, 1, 1);
	}
}
