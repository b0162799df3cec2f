using UnityEngine;

public class MyMaterial : MonoBehaviour
{
    public Texture2D texture;

	// Use this for initialization
	void Start () {

        // Reads texture at once without waiting for the download to finish.
        WWW loader = new WWW(@"file://E:\tmpModel\BV3D1\floor.jpg");
        renderer.material = CreateDiffuseMaterial(loader.texture, renderer.material);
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
