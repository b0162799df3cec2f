/*
 * Builds Unity materials for a game object from a node's diffuse, normal and environment map
 * strings, and caches them in a static table keyed by a prefixed tag. CreateNodeInfoMaterial picks
 * a material type and calls the matching builder. Each builder first looks up htMaterials and
 * stores a new material only when a diffuse texture was given, so colour-only materials are
 * rebuilt on every call. The cube-reflective builder resamples six face textures to CubeImageSize
 * squares and copies them into a new Cubemap. The colour helpers either place one material in
 * every renderer slot or change the colour or texture of the materials already there.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class CreateMaterial
{
    /// <summary>
    /// Edge length in pixels of every cubemap face; CubeFace resamples each face to this size, so
    /// 64 gives six 64x64 faces.
    /// </summary>
    public static int CubeImageSize = 64;

    /// <summary>
    /// Cache keyed by tag, where the tag is "mt1", "mt2" or "mt3" plus the map strings, so
    /// identical map combinations share one Material instance; Hashtable.Add throws on a duplicate
    /// key, so builders add only after a lookup miss.
    /// </summary>
    public static Hashtable htMaterials = new Hashtable();
    /// <summary>
    /// Returns null when the tag has no cached material.
    /// </summary>
    public static Material GetMaterialFromLib(string tag)
    {
        if (htMaterials.ContainsKey(tag))
        {
            return (Material)htMaterials[tag];
        }
        return null;
    }
    public static void CreateNodeInfoMaterial(GameObject gb, NodeInfo nodeInfo)
    {
        // Type 0 means choose automatically: any environment map gives 3, else a normal map longer
        // than one character gives 2, else 1; for example, an empty environmentMap and a normalMap
        // of "n.png" give 2.
        int mTypeTemp = nodeInfo.MaterialType;
        if (mTypeTemp == 0)
        {
            if (nodeInfo.environmentMap.Length > 0)
                mTypeTemp = 3;
            else if (nodeInfo.normalMap.Length > 1)
                mTypeTemp = 2;
            else
                mTypeTemp = 1;
        }
        Material temp = null;
        switch (mTypeTemp)
        {
            case 1:
                // An empty diffuseMap leaves temp null, and that null is what the slots below
                // receive.
                if (nodeInfo.diffuseMap.Length > 0)
                {
                    // isColor decides whether the string is a colour value or a texture library
                    // key; the tag contains the string, so each colour or texture gets its own
                    // cache entry.
                    if (SystemConfigInfo.parseApp.isColor(nodeInfo.diffuseMap))
                    {
                        temp= CreateDiffuseMaterial(null, gb.renderer.material, CCommon.GetHex16Color(nodeInfo.diffuseMap),"mt1"+ nodeInfo.diffuseMap);

                    }
                    else
                    {
                        temp = CreateDiffuseMaterial(SystemConfigInfo.loader.GetTexture2DFromLib(nodeInfo.diffuseMap), gb.renderer.material, null, "mt1" + nodeInfo.diffuseMap);

                    }
                }
                break;
            case 2:
                // The tag joins both map strings, so a diffuse of "a.png" and a normal of "n.png"
                // give "mt2a.png_n.png".
                if (SystemConfigInfo.parseApp.isColor(nodeInfo.diffuseMap))
                {
                    temp = CreateBumpdDiffuseMaterial(null, SystemConfigInfo.loader.GetTexture2DFromLib(nodeInfo.normalMap), gb.renderer.material,
                        CCommon.GetHex16Color(nodeInfo.diffuseMap), "mt2"+nodeInfo.diffuseMap+"_"+nodeInfo.normalMap);

                }
                else
                {
                    temp = CreateBumpdDiffuseMaterial(SystemConfigInfo.loader.GetTexture2DFromLib(nodeInfo.diffuseMap),
                        SystemConfigInfo.loader.GetTexture2DFromLib(nodeInfo.normalMap), gb.renderer.material, null, "mt2" + nodeInfo.diffuseMap + "_" + nodeInfo.normalMap);

                }
                break;
            case 3:
                Texture2D FrontPZ = null;
                Texture2D BackNZ = null;
                Texture2D LeftPX = null;
                Texture2D RightNX = null;
                Texture2D UpPY = null;
                Texture2D BottomNY = null;
                //环境贴图数据解析
                string[] environments = nodeInfo.environmentMap.Split(new char[] { ',' });
                // environmentMap holds six comma-separated keys in the order +X, -X, +Z, -Z, +Y,
                // -Y; fewer than six entries throw IndexOutOfRangeException here.
                LeftPX = SystemConfigInfo.loader.GetTexture2DFromLib(environments[0]);
                RightNX = SystemConfigInfo.loader.GetTexture2DFromLib(environments[1]);
                FrontPZ = SystemConfigInfo.loader.GetTexture2DFromLib(environments[2]);
                BackNZ = SystemConfigInfo.loader.GetTexture2DFromLib(environments[3]);
                UpPY = SystemConfigInfo.loader.GetTexture2DFromLib(environments[4]);
                BottomNY = SystemConfigInfo.loader.GetTexture2DFromLib(environments[5]);

                if (SystemConfigInfo.parseApp.isColor(nodeInfo.diffuseMap))
                {
                    // The tag also contains environmentMap, so materials with different cube faces
                    // never share a cache entry.
                    temp = CreateCubeReflectiveBumpedSpecularMaterial(null, SystemConfigInfo.loader.GetTexture2DFromLib(nodeInfo.normalMap),
                        CCommon.GetHex16Color(nodeInfo.diffuseMap), FrontPZ, BackNZ,
                        LeftPX, RightNX, UpPY, BottomNY, "mt3" + nodeInfo.diffuseMap + "_" + nodeInfo.normalMap+"_"+nodeInfo.environmentMap);

                }
                else
                {
                    temp = CreateCubeReflectiveBumpedSpecularMaterial(SystemConfigInfo.loader.GetTexture2DFromLib(nodeInfo.diffuseMap),
                        SystemConfigInfo.loader.GetTexture2DFromLib(nodeInfo.normalMap), null, FrontPZ, BackNZ,
                        LeftPX, RightNX, UpPY, BottomNY, "mt3" + nodeInfo.diffuseMap + "_" + nodeInfo.normalMap + "_" + nodeInfo.environmentMap);

                }
                break;
            default:
                break;
        }
        // Every material slot gets the same shared instance; slot 0 is set through material and
        // the loop starts at 1. The renderer hands out a copy of its materials, so the copy is set
        // back.
        gb.renderer.material = temp;
        Material[] materials = gb.renderer.materials;
        for (int i = 1; i < materials.Length; i++)
        {
            materials[i] = temp;
        }
        gb.renderer.materials = materials;

    }

    /// <summary>
    /// Builds or fetches a diffuse material from sUrl, which is either a colour or a texture key,
    /// places it in every renderer slot and returns it.
    /// </summary>
    public static Material CreateColorDiffuseMaterialToGameObject(GameObject gb,string sUrl)
    {
        // The texture is looked up even when sUrl is a colour; in that case
        // CreateColorDiffuseMaterial does not use it.
        Material CreateMaterial = CreateColorDiffuseMaterial(sUrl,
            SystemConfigInfo.loader.GetTexture2DFromLib(sUrl),SystemConfigInfo.parseApp.isColor(sUrl));


        gb.renderer.material = CreateMaterial;
        Material[] materials = gb.renderer.materials;
        for (int i = 1; i < materials.Length; i++)
        {
            materials[i] = CreateMaterial;
        }
        gb.renderer.materials = materials;

        return CreateMaterial;
    }

    public static void ChangeColorDiffuseMaterialToGameObject(GameObject gb, string sUrl)
    {
        // Edits the renderer's existing materials instead of building new ones, so no cache entry
        // is created; slot 0 is changed through material and the loops cover the remaining slots.
        Material CreateMaterial = gb.renderer.material;
        if (SystemConfigInfo.parseApp.isColor(sUrl))
        {
            Color colorMt = CCommon.GetHex16Color(sUrl);
            CreateMaterial.color = colorMt;

            for (int i = 1; i < gb.renderer.materials.Length; i++)
            {
                gb.renderer.materials[i].color = colorMt;
            }
        }
        else
        {
            Texture2D mt = SystemConfigInfo.loader.GetTexture2DFromLib(sUrl);
            CreateMaterial.mainTexture = mt;

            for (int i = 1; i < gb.renderer.materials.Length; i++)
            {
                gb.renderer.materials[i].mainTexture = mt;
            }
        }
    }

    /// <summary>
    /// tag serves both as the colour string and as the cache key suffix; bmp is used only when
    /// isColor is false.
    /// </summary>
    public static Material CreateColorDiffuseMaterial(string tag, Texture2D bmp, bool isColor)
    {
        Material CreateMaterial = null;
        if (isColor)
        {
            CreateMaterial = CreateDiffuseMaterial(null, null, CCommon.GetHex16Color(tag), "mt1"+ tag);
        }
        else
        {
            CreateMaterial = CreateDiffuseMaterial(bmp, null, null, "mt1" + tag);
        }
        return CreateMaterial;
    }

    //漫反射  材质
    public static Material CreateDiffuseMaterial(Texture2D diffuseImg, Material mt, object mainColor, string tag)
    {
        // On a cache hit the stored material is returned unchanged, and diffuseImg and mainColor
        // are ignored.
        mt = GetMaterialFromLib(tag);
        if (mt != null)
        {
            return mt;
        }

        // The shader follows the tag's extension: "mt1wall.png" gets opaque Diffuse, while
        // "mt1wall.jpg" or a tag with no extension gets Transparent/Diffuse.
        if (Path.GetExtension(tag).ToLower()== ".png")
        {
            mt = new Material(Shader.Find("Diffuse"));
        }
        else
        {
            mt = new Material(Shader.Find("Transparent/Diffuse"));
        }
        
        mt.mainTexture = diffuseImg;
        // mainColor is either a boxed Color or null; white leaves the texture's colours as they
        // are.
        if (mainColor != null)
        {
            mt.color = (Color)mainColor;
        }
        else
        {
            mt.color = new Color(1, 1, 1, 1);
        }
        if (diffuseImg != null)//不存储，颜色值和材质本身一样了呀！
        {
            htMaterials.Add(tag, mt);
        }
        return mt;
    }

    public static Material CreateBumpdDiffuseMaterial(Texture2D diffuseImg, Texture2D bumpImg, Material mt,
        object mainColor, string tag)
    {

        mt = GetMaterialFromLib(tag);
        if (mt != null)
        {
            return mt;
        }

        // This builder always uses Mobile/Bumped Specular, whatever the extension, unlike the
        // diffuse builder.
        mt = new Material(Shader.Find("Mobile/Bumped Specular"));


        mt.mainTexture = diffuseImg;

        if (mainColor != null)
        {
            mt.color = (Color)mainColor;
        }

        else mt.color = new Color(1, 1, 1, 1);


        // "_BumpMap" is the shader's normal map property.
        mt.SetTexture("_BumpMap", bumpImg);

        if (diffuseImg != null)
        {
            htMaterials.Add(tag, mt);
        }

        return mt;
    }

    public static Material CreateCubeReflectiveBumpedSpecularMaterial(Texture2D diffuseImg, Texture2D bumpImg, object mainColor, Texture2D FrontPZ, Texture2D BackNZ, Texture2D LeftPX, Texture2D RightNX, Texture2D UpPY, Texture2D BottomNY, string tag)
    {
        Material mt = GetMaterialFromLib(tag);
        if (mt != null)
        {
            return mt;
        }

        // The cubemap is built only on a cache miss, so a cached mt3 material keeps the cubemap it
        // was first built with.
        mt = new Material(Shader.Find("Reflective/Bumped Specular"));


        mt.mainTexture = diffuseImg;

        if (mainColor != null)
        {
            mt.color = (Color)mainColor;
        }

        else mt.color = new Color(1, 1, 1, 1);


        mt.SetTexture("_BumpMap", bumpImg);


        // A square RGBA32 cubemap without mipmaps, CubeImageSize on each edge.
        Cubemap cm = new Cubemap(CubeImageSize, TextureFormat.RGBA32, false);

        // A missing face becomes a blank 2x2 texture, then is sampled to CubeImageSize like the
        // others.
        if (FrontPZ == null)
            FrontPZ = new Texture2D(2, 2);
        if (BackNZ == null)
            BackNZ = new Texture2D(2, 2);
        if (LeftPX == null)
            LeftPX = new Texture2D(2, 2);
        if (RightNX == null)
            RightNX = new Texture2D(2, 2);
        if (UpPY == null)
            UpPY = new Texture2D(2, 2);
        if (BottomNY == null)
            BottomNY = new Texture2D(2, 2);
        // Each face is a new texture, so the shared library textures keep their size and pixels.
        TextureToCubemap(cm, CubemapFace.PositiveZ, CubeFace(FrontPZ));
        TextureToCubemap(cm, CubemapFace.NegativeZ, CubeFace(BackNZ));
        // Faces follow their name suffixes rather than left and right, so LeftPX fills +X and
        // RightNX fills -X.
        TextureToCubemap(cm, CubemapFace.PositiveX, CubeFace(LeftPX));
        TextureToCubemap(cm, CubemapFace.NegativeX, CubeFace(RightNX));
        TextureToCubemap(cm, CubemapFace.PositiveY, CubeFace(UpPY));
        TextureToCubemap(cm, CubemapFace.NegativeY, CubeFace(BottomNY));
        // Apply uploads the pixels set above; without it the cubemap would not show them.
        cm.Apply();


        // "_Cube" is the reflection cubemap property of the reflective shader.
        mt.SetTexture("_Cube", cm);

        if (diffuseImg != null)
        {
            htMaterials.Add(tag, mt);
        }

        return mt;
    }
    /// <summary>
    /// A CubeImageSize texture sampled from img.
    /// </summary>
    static Texture2D CubeFace(Texture2D img)
    {
        // Stretches a source texture of any size to one CubeImageSize square face.
        Texture2D face = new Texture2D(CubeImageSize, CubeImageSize);
        for (int y = 0; y < CubeImageSize; y++)
            for (int x = 0; x < CubeImageSize; x++)
                face.SetPixel(x, y, img.GetPixelBilinear((x + 0.5f) / CubeImageSize, (y + 0.5f) / CubeImageSize));
        return face;
    }

    static void TextureToCubemap(Cubemap textureCube, CubemapFace cubeFace, Texture2D img)
    {
        try
        {
            // Any exception from GetPixels or SetPixels is caught and dropped, so that face keeps
            // whatever pixels it already had.
            textureCube.SetPixels(img.GetPixels(), cubeFace);
        }
        catch { }
    }


    /// <summary>
    /// Makes a 2x2 texture of one colour, parsing sHexColor after removing a leading "0x".
    /// </summary>
    static Texture2D GetColorTexture(string sHexColor)
    {
        Texture2D tx = new Texture2D(2, 2);

        if (sHexColor.StartsWith("0x"))
        {
            sHexColor = sHexColor.Substring(2);
        }
        Color color = CCommon.GetHex16Color(sHexColor);
        // The four calls set every pixel of the 2x2 texture.
        tx.SetPixel(0, 0, color);
        tx.SetPixel(0, 1, color);
        tx.SetPixel(1, 0, color);
        tx.SetPixel(1, 1, color);
        return tx;
    }
}
