using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Reads a COLLADA document into child objects of OBJ: one object per scene node, placed from its
/// matrix, with a mesh, renderer and collider for its geometry, and the file's camera in
/// cameraInfo. It registers itself as SystemConfigInfo.daeLoader. With AutoMapMaterial the
/// document's own textures and colours make the materials; otherwise the project's materials are
/// applied by GUIFromApp.UpdateMeshMaterial.
/// </summary>
public class DAELoader : MonoBehaviour {
	public static CameraInfo cameraInfo = new CameraInfo();
	public static float MaxDistance = 0;
	public static bool AutoMapMaterial = true;

	private XmlDocument doc;
	private bool isZUp = false;
	private string basePath = string.Empty;
	
	// One entry per material slot: the renderer, the slot and its texture path or colour.
	private ArrayList arrSlots = new ArrayList();
	private LoaderBatch bLoader;
	private bool bLoadTextures = false;
	
	private class MaterialSlot {
		public Renderer renderer;
		public int index;
		public string texture = string.Empty;
		public object color;
	}

	void Start () {
		SystemConfigInfo.daeLoader = this;
	}
	
	void Update () {
		// Polled as GUIFromApp polls its files: the materials are made once every texture is in.
		if (!bLoadTextures) {
			return;
		}
		if (bLoader.IsLoadOk()) {
			bLoadTextures = false;
			SystemConfigInfo.loadBar.ShowLoad = false;
			foreach (MaterialSlot slot in arrSlots) {
				// The renderer hands out a copy of its materials, so the changed copy is set back.
				Material[] materials = slot.renderer.materials;
				if (slot.texture.Length > 0) {
					materials[slot.index] = CreateMaterial.CreateDiffuseMaterial(SystemConfigInfo.loader.GetTexture2DFromLib(slot.texture), null, null, "mt1" + slot.texture);
				} else if (slot.color != null) {
					materials[slot.index] = CreateMaterial.CreateDiffuseMaterial(null, null, slot.color, "mt1");
				}
				slot.renderer.materials = materials;
			}
			SystemConfigInfo.androidCtrl.LoadFileOK();
		} else {
			SystemConfigInfo.loadBar.LoadPecent = bLoader.GetLoadPercent();
		}
	}
	
	public void Load(string url, string text) {
		doc = new XmlDocument();
		try {
			doc.LoadXml(text);
		} catch (XmlException e) {
			Debug.Log("Load DAE Error: " + url + " " + e.Message);
			return;
		}
		basePath = CCommon.GetBasePath(url);
		arrSlots = new ArrayList();
		XmlNode root = doc.DocumentElement;
		XmlNode upAxis = Child(Child(root, "asset"), "up_axis");
		isZUp = upAxis != null && upAxis.InnerText.Trim() == "Z_UP";
		
		XmlNode scene = Child(Child(root, "library_visual_scenes"), "visual_scene");
		if (scene != null) {
			foreach (XmlNode node in Children(scene, "node")) {
				CreateNode(node, transform);
			}
		}
		
		// The diagonal of the box around every mesh.
		bool hasBounds = false;
		Bounds bounds = new Bounds();
		foreach (MeshRenderer r in gameObject.GetComponentsInChildren<MeshRenderer>(true)) {
			if (!hasBounds) {
				bounds = r.bounds;
				hasBounds = true;
			} else {
				bounds.Encapsulate(r.bounds);
			}
		}
		MaxDistance = bounds.size.magnitude;
		
		if (!AutoMapMaterial) {
			SystemConfigInfo.guiApp.UpdateMeshMaterial();
			return;
		}
		ArrayList arrFiles = new ArrayList();
		Hashtable ht = new Hashtable();
		foreach (MaterialSlot slot in arrSlots) {
			if (slot.texture.Length > 0 && !ht.ContainsKey(slot.texture)) {
				ht.Add(slot.texture, "1");
				IDAndSrc file = new IDAndSrc();
				file.src = slot.texture;
				arrFiles.Add(file);
			}
		}
		bLoader = new LoaderBatch();
		bLoadTextures = true;
		bLoader.Load(arrFiles);
		SystemConfigInfo.loadBar.LoadPecent = 0;
		SystemConfigInfo.loadBar.ShowLoad = true;
	}
	
	private void CreateNode(XmlNode node, Transform parent) {
		string name = Attr(node, "name");
		if (name.Length == 0) {
			name = Attr(node, "id");
		}
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		XmlNode matrix = Child(node, "matrix");
		if (matrix != null) {
			// The readers split on single spaces.
			string s = string.Join(" ", Words(matrix.InnerText));
			if (isZUp) {
				go.transform.FromMatrix4x4(CCommon.StringArray2Matrix4_ZUp(s), false);
			} else {
				go.transform.FromMatrix4x4(CCommon.StringArray2Matrix4_YUp(s), true);
			}
		}
		foreach (XmlNode instance in Children(node, "instance_geometry")) {
			CreateMesh(go, instance);
		}
		XmlNode camera = Child(node, "instance_camera");
		if (camera != null) {
			ReadCamera(go, Find("library_cameras", "camera", Attr(camera, "url")));
		}
		foreach (XmlNode child in Children(node, "node")) {
			CreateNode(child, go.transform);
		}
	}
	
	private void ReadCamera(GameObject go, XmlNode camera) {
		XmlNode perspective = Child(Child(Child(camera, "optics"), "technique_common"), "perspective");
		cameraInfo = new CameraInfo();
		cameraInfo.GotFromFile = true;
		if (perspective != null) {
			cameraInfo.fov = Number(Child(perspective, "yfov"), cameraInfo.fov);
			cameraInfo.aspectRatio = Number(Child(perspective, "aspect_ratio"), cameraInfo.aspectRatio);
			cameraInfo.ZNear = Number(Child(perspective, "znear"), cameraInfo.ZNear);
			cameraInfo.ZFar = Number(Child(perspective, "zfar"), cameraInfo.ZFar);
		}
		// The file's camera looks down its own -Z, up its Y; the engine's down +Z. After the
		// axis conversion that is a half turn about Y for Y_UP, a quarter turn about X for Z_UP.
		// The view then moves under OBJ with the same world placement, so that a project that
		// deletes the camera's node keeps it.
		GameObject view = new GameObject(go.name + "_view");
		view.transform.parent = go.transform;
		view.transform.localPosition = Vector3.zero;
		view.transform.localRotation = isZUp ? Quaternion.Euler(90, 0, 0) : Quaternion.Euler(0, 180, 0);
		view.transform.parent = transform;
		cameraInfo.transform = view.transform;
	}
	
	private void CreateMesh(GameObject go, XmlNode instance) {
		XmlNode mesh = Child(Find("library_geometries", "geometry", Attr(instance, "url")), "mesh");
		if (mesh == null) {
			return;
		}
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int[]> groups = new List<int[]>();
		List<string> symbols = new List<string>();
		foreach (XmlNode group in mesh.ChildNodes) {
			if (group.LocalName != "triangles" && group.LocalName != "polylist" && group.LocalName != "polygons") {
				continue;
			}
			groups.Add(ReadGroup(mesh, group, vertices, uvs));
			symbols.Add(Attr(group, "material"));
		}
		Mesh m = new Mesh();
		m.name = go.name;
		m.vertices = vertices.ToArray();
		m.uv = uvs.ToArray();
		m.subMeshCount = groups.Count;
		for (int i = 0; i < groups.Count; i++) {
			m.SetTriangles(groups[i], i);
		}
		m.RecalculateBounds();
		go.AddComponent<MeshFilter>().mesh = m;
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		Material[] materials = new Material[groups.Count];
		for (int i = 0; i < groups.Count; i++) {
			materials[i] = new Material(Shader.Find("Diffuse"));
			if (AutoMapMaterial) {
				MaterialSlot slot = ReadMaterial(instance, symbols[i]);
				slot.renderer = renderer;
				slot.index = i;
				arrSlots.Add(slot);
			}
		}
		renderer.materials = materials;
		go.AddComponent<MeshCollider>().sharedMesh = m;
	}
	
	/// <summary>
	/// Each corner becomes a vertex of its own; a face of more than three corners is cut into
	/// triangles by TriPoly.
	/// </summary>
	private int[] ReadGroup(XmlNode mesh, XmlNode group, List<Vector3> vertices, List<Vector2> uvs) {
		float[] positions = null, texcoords = null;
		int posStride = 3, uvStride = 2, posOffset = 0, uvOffset = -1, stride = 1;
		foreach (XmlNode input in Children(group, "input")) {
			int offset = int.Parse(Attr(input, "offset"));
			stride = Math.Max(stride, offset + 1);
			string semantic = Attr(input, "semantic");
			if (semantic == "VERTEX") {
				posOffset = offset;
				foreach (XmlNode vin in Children(Find(mesh, "vertices", Attr(input, "source")), "input")) {
					if (Attr(vin, "semantic") == "POSITION") {
						positions = ReadSource(mesh, Attr(vin, "source"), out posStride);
					}
				}
			} else if (semantic == "TEXCOORD" && uvOffset < 0) {
				uvOffset = offset;
				texcoords = ReadSource(mesh, Attr(input, "source"), out uvStride);
			}
		}
		List<int[]> faces = new List<int[]>();
		XmlNode vcount = Child(group, "vcount");
		if (group.LocalName == "polygons") {
			foreach (XmlNode p in Children(group, "p")) {
				faces.Add(Ints(p.InnerText));
			}
		} else if (Child(group, "p") != null) {
			int[] all = Ints(Child(group, "p").InnerText);
			int[] counts = vcount != null ? Ints(vcount.InnerText) : null;
			int pos = 0;
			for (int f = 0; pos < all.Length; f++) {
				int n = (counts != null ? counts[f] : 3) * stride;
				int[] face = new int[n];
				Array.Copy(all, pos, face, 0, n);
				faces.Add(face);
				pos += n;
			}
		}
		
		List<int> triangles = new List<int>();
		foreach (int[] face in faces) {
			int corners = face.Length / stride;
			int first = vertices.Count;
			Vector3[] points = new Vector3[corners];
			for (int c = 0; c < corners; c++) {
				int pi = face[c * stride + posOffset] * posStride;
				points[c] = Convert(new Vector3(positions[pi], positions[pi + 1], positions[pi + 2]));
				vertices.Add(points[c]);
				if (texcoords != null) {
					int ti = face[c * stride + uvOffset] * uvStride;
					uvs.Add(new Vector2(texcoords[ti], texcoords[ti + 1]));
				} else {
					uvs.Add(Vector2.zero);
				}
			}
			int[] indices = corners == 3 ? new int[] { 0, 2, 1 } : new TriPoly().Patch(points);
			if (indices == null || indices[0] == -1) {
				continue;
			}
			foreach (int i in indices) {
				triangles.Add(first + i);
			}
		}
		return triangles.ToArray();
	}
	
	// The file's axes to the engine's: (-x, y, z) for Y_UP, (x, z, y) for Z_UP.
	private Vector3 Convert(Vector3 v) {
		return isZUp ? new Vector3(v.x, v.z, v.y) : new Vector3(-v.x, v.y, v.z);
	}
	
	/// <summary>
	/// bind_material, then library_materials, then library_effects, to a diffuse texture or colour.
	/// </summary>
	private MaterialSlot ReadMaterial(XmlNode instance, string symbol) {
		MaterialSlot slot = new MaterialSlot();
		string target = string.Empty;
		foreach (XmlNode im in instance.SelectNodes(".//*[local-name()='instance_material']")) {
			if (Attr(im, "symbol") == symbol) {
				target = Attr(im, "target");
			}
		}
		XmlNode effectRef = Child(Find("library_materials", "material", target), "instance_effect");
		XmlNode effect = effectRef == null ? null : Find("library_effects", "effect", Attr(effectRef, "url"));
		if (effect == null) {
			return slot;
		}
		XmlNode diffuse = effect.SelectSingleNode(".//*[local-name()='diffuse']");
		XmlNode texture = Child(diffuse, "texture");
		XmlNode color = Child(diffuse, "color");
		if (texture != null) {
			// A sampler names its surface, and the surface its image; some files name the image
			// straight away.
			string image = Attr(texture, "texture");
			XmlNode sampler = NewParam(effect, image, "sampler2D");
			if (sampler != null) {
				XmlNode surface = NewParam(effect, Child(sampler, "source").InnerText.Trim(), "surface");
				image = Child(surface, "init_from").InnerText.Trim();
			}
			XmlNode initFrom = Child(Find("library_images", "image", image), "init_from");
			if (initFrom != null) {
				slot.texture = CCommon.ResolvePath(WWW.UnEscapeURL(initFrom.InnerText.Trim()), basePath);
			}
		} else if (color != null) {
			string[] rgb = Words(color.InnerText);
			slot.color = (Color)CCommon.GetString3Color(rgb[0], rgb[1], rgb[2]);
		}
		return slot;
	}
	
	private XmlNode NewParam(XmlNode effect, string sid, string kind) {
		foreach (XmlNode param in effect.SelectNodes(".//*[local-name()='newparam']")) {
			if (Attr(param, "sid") == sid && Child(param, kind) != null) {
				return Child(param, kind);
			}
		}
		return null;
	}
	
	private float[] ReadSource(XmlNode mesh, string url, out int stride) {
		XmlNode source = Find(mesh, "source", url);
		XmlNode accessor = source.SelectSingleNode(".//*[local-name()='accessor']");
		stride = accessor != null && Attr(accessor, "stride").Length > 0 ? int.Parse(Attr(accessor, "stride")) : 1;
		string[] parts = Words(Child(source, "float_array").InnerText);
		float[] values = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++) {
			values[i] = float.Parse(parts[i]);
		}
		return values;
	}
	
	private static int[] Ints(string s) {
		string[] parts = Words(s);
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++) {
			values[i] = int.Parse(parts[i]);
		}
		return values;
	}
	
	// The text's numbers, however they are spaced.
	private static string[] Words(string s) {
		return s.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
	}
	
	private static float Number(XmlNode node, float value) {
		return node == null ? value : float.Parse(node.InnerText.Trim());
	}
	
	private XmlNode Find(string library, string name, string url) {
		return Find(Child(doc.DocumentElement, library), name, url);
	}
	
	// The child element of that name whose id is the url without its '#'.
	private static XmlNode Find(XmlNode parent, string name, string url) {
		string id = url.TrimStart('#');
		foreach (XmlNode n in Children(parent, name)) {
			if (Attr(n, "id") == id) {
				return n;
			}
		}
		return null;
	}
	
	private static XmlNode Child(XmlNode parent, string name) {
		foreach (XmlNode n in Children(parent, name)) {
			return n;
		}
		return null;
	}
	
	private static List<XmlNode> Children(XmlNode parent, string name) {
		List<XmlNode> list = new List<XmlNode>();
		if (parent != null) {
			foreach (XmlNode n in parent.ChildNodes) {
				if (n.LocalName == name) {
					list.Add(n);
				}
			}
		}
		return list;
	}
	
	private static string Attr(XmlNode node, string name) {
		return node.Attributes[name] != null ? node.Attributes[name].Value : string.Empty;
	}
	
	public void ClearAllSub() {
		GameObjectUtils.ClearAllSub(gameObject);
	}
	
	public void ClearAll() {
		ClearAllSub();
		cameraInfo = new CameraInfo();
		MaxDistance = 0;
		bLoadTextures = false;
		bLoader = null;
		arrSlots = new ArrayList();
	}
}
