using UnityEngine;
using System.Collections;

public class MyMaterial : MonoBehaviour
{
    public Texture2D texture;

	// Use this for initialization
	IEnumerator Start () {

        // Waits for the download to finish before its texture is read, then releases it.
        WWW loader = new WWW(@"file://E:\tmpModel\BV3D1\floor.jpg");
        yield return loader;
        renderer.material = CreateDiffuseMaterial(loader.texture, renderer.material);
        loader.Dispose();
	}

    /// <summary>
    /// Reuses the given material by swapping its shader, so the renderer keeps its material
    /// instance and only texture and color change.
    /// </summary>
    public Material CreateDiffuseMaterial(Texture2D img,Material mt)
    {
        if (mt != null)
        {
            mt.shader = Shader.Find("Transparent/Diffuse");
        }
        else
        {
            mt=new Material(Shader.Find("Transparent/Diffuse"));
        }

        mt.mainTexture = img;
        mt.color = new Color(1, 1, 1, 1);

        return mt;
    }

    public Material CreateCubeMaterial( Texture2D img)
    {
        Material mt = new Material(Shader.Find("Diffuse"));

        mt.mainTexture = img;

        return mt;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Unlike the CreateMaterial version, a SetPixels failure here is not caught.
    /// </summary>
    public void TextureToCubemap(Cubemap textureCube, CubemapFace cubeFace, Texture2D img)
    {
        textureCube.SetPixels(img.GetPixels(), cubeFace);
    }
}
