using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the viewer through the example host's scene, as the program does.
public static class Viewer
{
	public static string Data(string name)
	{
		return Path.Combine(AppContext.BaseDirectory, "data", name);
	}

	// A copy of a data file with some text replaced, beside the original so its paths still resolve.
	public static string Variant(string name, string newName, string from, string to)
	{
		File.WriteAllText(Data(newName), File.ReadAllText(Data(name)).Replace(from, to));
		return newName;
	}

	public static GameObject Open(string address)
	{
		GameObject main = ExampleHost.BuildScene();
		ExampleHost.Open(main, Data(address));
		return main;
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	// Frames until nothing loads, then two more so that what was loaded gets drawn.
	public static void Settle()
	{
		for (int i = 0; i < 500 && (SystemConfigInfo.loadBar.ShowLoad || Engine.RunningCoroutines > 0); i++)
			Engine.Frame();
		Frames(2);
	}

	// A click during one frame, then one more frame to draw its result.
	public static void Click(GUI.Record control)
	{
		GUI.clickPoint = new Vector2(control.rect.x + 1, control.rect.y + 1);
		Frames(2);
	}

	public static GUI.Record Drawn(string kind, string content)
	{
		return GUI.drawn.FirstOrDefault(r => r.kind == kind && r.content.Contains(content));
	}

	// The button laid over the texture of that name.
	public static GUI.Record ButtonOver(string texture)
	{
		GUI.Record t = Drawn("Texture", texture);
		return GUI.drawn.First(r => r.kind == "Button" && r.rect.x == t.rect.x && r.rect.y == t.rect.y);
	}

	public static string Face(PanoDirectionType face)
	{
		Texture t = SystemConfigInfo.panoBox.renderer.materials[(int)face].mainTexture;
		return t == null ? null : t.name;
	}

	public static string LastAndroidCall()
	{
		var call = AndroidJavaObject.calls.Last();
		return call.Key + " " + string.Join(" ", call.Value);
	}
}
