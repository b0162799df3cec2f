/*
 * Tests MyLoader and LoaderBatch on files from the viewer's data folder. A load is expected to
 * finish by the end of the next Engine.Frame, and success and failure arrive through OnLoadOk and
 * OnLoadError.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class LoaderTests
{
	static MyLoader NewLoader()
	{
		Engine.Reset();
		MyLoader loader = new GameObject("loader").AddComponent<MyLoader>();
		Engine.Frame();
		return loader;
	}

	[Fact]
	public void LoaderReadsImagesTextsAndBytesReportsErrorsAndCaches()
	{
		MyLoader loader = NewLoader();
		int ok = 0, errors = 0;
		loader.OnLoadOk += l => ok++;
		loader.OnLoadError += l => errors++;

		loader.Load(Viewer.Data("thumb1.png"));
		// While a load is in progress the loader is busy. After an error it accepts loads again.
		Assert.False(loader.CanLoad());
		Engine.Frame();
		Assert.Equal(1, ok);
		Assert.Equal(8, loader.imageWidth);
		Assert.Equal(6, loader.image.height);
		Texture2D image = loader.image;

		loader.Load(Viewer.Data("pano.xml"));
		Engine.Frame();
		Assert.StartsWith("<mirarexpano", loader.Text);
		Assert.StartsWith("<mirarexpano", loader.GetStringFromLib("file://" + Viewer.Data("pano.xml")));

		loader.Load(Viewer.Data("hall.png"), false, false);
		Engine.Frame();
		Assert.Equal(File.ReadAllBytes(Viewer.Data("hall.png")), loader.Bytes);

		loader.Load(Viewer.Data("missing.png"));
		Engine.Frame();
		Assert.Equal(1, errors);
		Assert.NotEmpty(loader.ErrorMsg);
		Assert.True(loader.CanLoad());

		// A second load of a cached address answers at once, whatever the case of its path.
		loader.Load(Viewer.Data("thumb1.png").ToUpper());
		loader.Load(Viewer.Data("thumb1.png"));
		// The three successful loads so far made ok 3. The two cached loads raise it to 5 with no
		// frame in between, even for the upper-case path.
		Assert.Equal(5, ok);
		Assert.Same(image, loader.image);
		Assert.Same(image, loader.GetTexture2DFromLib("file://" + Viewer.Data("thumb1.png")));
		Assert.Equal("https://host/a.png", loader.FormatPath("https://host/a.png"));
	}

	[Fact]
	public void BatchLoadsEachFileInTurnPastErrorsAndReportsItsPercent()
	{
		NewLoader();
		ArrayList files = new ArrayList();
		foreach (string name in new string[] { "thumb1.png", "missing.png", "thumb2.png", "map.png" })
		{
			IDAndSrc file = new IDAndSrc();
			file.src = Viewer.Data(name);
			files.Add(file);
		}
		LoaderBatch batch = new LoaderBatch();
		batch.Load(files);
		// Expected to be 25 before any frame and 50 after one frame. After three more frames every
		// file, including the missing one, counts as done and the total is 100.
		Assert.Equal(25, batch.GetLoadPercent());
		Engine.Frame();
		Assert.Equal(50, batch.GetLoadPercent());
		Assert.True(((IDAndSrc)files[0]).LoadImage);
		Assert.False(batch.IsLoadOk());
		Viewer.Frames(3);
		Assert.True(batch.IsLoadOk());
		Assert.Equal(100, batch.GetLoadPercent());
		foreach (IDAndSrc file in files)
			Assert.True(file.LoadImage);
	}
}
