/*
 * Checks how the viewer starts and stops. It covers the empty first frame, reading an address with
 * its query, telling the document kind from its root element, a failed load, and the Android close
 * and update calls. Most cases build the scene and open a data file through the helper, while the
 * root-element theory drives ParsePano directly.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstFrameEmptiesTheViewerAndOpensTheBrowser()
	{
		ExampleHost.BuildScene();
		Engine.Frame();
		Assert.Equal(ApplicationMode.Empty, SystemConfigInfo.appMode);
		Assert.False(SystemConfigInfo.g2d.enabled);
		// The call string is the method name plus a trailing space, so the browser was started
		// with no address.
		Assert.Equal("StartActivity ", Viewer.LastAndroidCall());
	}

	[Fact]
	public void PickedAddressIsParsedReadAndItsModeTakenFromTheRoot()
	{
		// Query keys are stored in lower case, so Fov is found as fov. Returl is removed from the
		// parameters and kept as the address that OpenAndroid returns to.
		GameObject main = Viewer.Open("pano.xml?Fov=30&autorotation=0&returl=http://back.example/list");
		AndroidInterface android = main.GetComponent<AndroidInterface>();
		Assert.Equal("30", android.urlParam["fov"]);
		Assert.Equal("0", android.urlParam["autorotation"]);
		Assert.False(android.urlParam.ContainsKey("returl"));
		Assert.Equal(ApplicationMode.Pano, SystemConfigInfo.appMode);
		Assert.True(SystemConfigInfo.g2d.enabled);

		android.OpenAndroid();
		Assert.Equal("StartActivity http://back.example/list", Viewer.LastAndroidCall());
		Assert.Equal(ApplicationMode.Empty, SystemConfigInfo.appMode);
	}

	/// <summary>
	/// A pano root counts as a panorama only when a scene has visible='1'. A declaration and
	/// comments before elements change nothing, and text that does not parse gives Unknown.
	/// </summary>
	[Theory]
	[InlineData("<mirarexpano width='1' height='1' scalemode='0'><pano id='a' visible='1'/></mirarexpano>", ApplicationMode.Pano, true)]
	[InlineData("<appmirarex width='1' height='1'/>", ApplicationMode.DAEPrj, false)]
	[InlineData("<COLLADA/>", ApplicationMode.DAE, false)]
	[InlineData("<?xml version='1.0'?><!-- a --><mirarexpano width='1' height='1' scalemode='0'><!-- b --><pano id='a' visible='1'/></mirarexpano>", ApplicationMode.Pano, true)]
	[InlineData("<mirarexpano width='1' height='1' scalemode='0'><pano id='a'/></mirarexpano>", ApplicationMode.Pano, false)]
	[InlineData("<broken", ApplicationMode.Unknown, false)]
	public void DocumentModeComesFromItsRootElement(string xml, ApplicationMode mode, bool isPano)
	{
		ParsePano parse = new ParsePano();
		parse.ParsePanoString(xml);
		Assert.Equal(mode, parse.xmlMode);
		Assert.Equal(isPano, parse.isPanoXML);
	}

	[Fact]
	public void UnreadableAddressIsLoggedAndLeavesTheViewerEmpty()
	{
		// A missing file is written to the log rather than thrown, and the viewer stays empty.
		Viewer.Open("missing.xml?returl=x");
		Assert.Equal(ApplicationMode.Empty, SystemConfigInfo.appMode);
		Assert.Contains(Debug.logs, l => l.StartsWith("Load Xml File Error"));
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Exception"));
	}

	[Fact]
	public void CloseQuitsAndUpdateOpensTheUpdatePage()
	{
		GameObject main = Viewer.Open("pano.xml");
		AndroidInterface android = main.GetComponent<AndroidInterface>();
		android.messageClose(string.Empty);
		Assert.True(Application.quitCalled);
		// The update call opens the update page with the version as its query, then empties the
		// viewer.
		android.UpdateAndroid("2.1");
		Assert.Equal("StartActivity http://m.mirarex.example/browser.html?version=2.1", Viewer.LastAndroidCall());
		Assert.Equal(ApplicationMode.Empty, SystemConfigInfo.appMode);
	}
}
