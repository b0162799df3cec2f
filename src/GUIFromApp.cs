/*
 * Runs one project load cycle. PaserAppXml parses the document in SystemConfigInfo.parsePano into
 * parseApp and starts a LoaderBatch on its file list. Update then polls that batch each frame and
 * feeds the shared load bar until the batch reports done, which sets bLoadAllOk. Once that flag is
 * set and the mode is DAEPrj, OnGUI draws text and image nodes and starts the DAE load once.
 * UpdateMeshMaterial applies textures, colours, visibility and deletions to children of the "OBJ"
 * object, and DoScript runs command strings against nodes; both share state through
 * SystemConfigInfo static fields.
 */
using UnityEngine;
using System.Collections;

public class GUIFromApp : MonoBehaviour {
	public ParseApp parseApp;
	public GUIStyle ImageStyle;
	public GUIStyle TextStyle;
	
	/// <summary>
	/// Set only by CheckLoadFilesOk when the batch finishes, and cleared by PaserAppXml and
	/// ClearAll; it gates OnGUI and lets CheckSrc and CheckSrcPic0 fetch images.
	/// </summary>
	private bool bLoadAllOk = false;
	private LoaderBatch bLoader;
	
	private DAELoader daeLoader;
	/// <summary>
	/// OnGUI can run several times a frame, so this flag keeps the DAE file from being loaded more
	/// than once per cycle.
	/// </summary>
	private bool bLoadDae = false;

	private GameObject OBJ;
	private ArrayList arrMaterials;
	
	// Use this for initialization
	void Start () {
		parseApp = new ParseApp();
		SystemConfigInfo.parseApp = parseApp;
		SystemConfigInfo.guiApp = this;
		// Start needs a scene object named "OBJ" carrying a DAELoader component; mesh lookups all
		// search beneath it.
		OBJ = GameObject.Find("OBJ");
		daeLoader = (DAELoader)OBJ.GetComponent("DAELoader");
	}
	
	public void PaserAppXml() {
		// The flags are cleared first so Update resumes polling; the LoaderBatch is created once
		// and reused across loads.
		bLoadAllOk = false;
		bLoadDae = false;
		arrMaterials = new ArrayList();
		parseApp.ParseString(SystemConfigInfo.parsePano.panoDoc);
		if (bLoader == null) {
			bLoader = new LoaderBatch();
		}
		bLoader.Load(parseApp.arrFiles);
		SystemConfigInfo.loadBar.LoadPecent = 0;
		SystemConfigInfo.loadBar.ShowLoad = true;
	}
	
	public void UpdateMeshMaterial() {
		string sName, sNewValue;
		string pID = string.Empty;
		GameObject obj;
		Texture2D bmp;
		string[] arrkey;
		int iPos = 0;
		//处理MESH
		bool hasColor = false;
		foreach (DictionaryEntry de in SystemConfigInfo.parseApp.htMeshPic) {
			sName = de.Key.ToString();
			sNewValue = de.Value.ToString();
			// Keys split on '_': the second part names the object and the third is the material
			// slot, so "x_Box01_2" targets slot 2 of Box01; a non-numeric slot becomes -1 and the
			// entry is skipped.
			arrkey = sName.Split('_');
			if (!int.TryParse(arrkey[2], out iPos)) {
				iPos = -1;
			}
			if (iPos > -1) {
				pID = arrkey[1];
				obj = GetDoGameObject(pID);
				if (obj != null) {
					bmp = null;
					hasColor = false;
					// A value that isColor accepts is used as a colour; any other value is looked
					// up as a library texture, and if none is found the entry changes nothing.
					if (!SystemConfigInfo.parseApp.isColor(sNewValue)) {
						bmp = SystemConfigInfo.loader.GetTexture2DFromLib(sNewValue);
					} else {
						hasColor = true;
					}
					
					if (obj.renderer == null || obj.renderer.material == null || obj.renderer.materials.Length == 0) {
						continue;
					}
					if (hasColor || bmp != null) {
						// The first branch needs more than one material and an in-range slot. A
						// single-material renderer is handled only for slot 0. The renderer hands
						// out a copy of its materials, so the changed copy is set back.
						if (iPos < obj.renderer.materials.Length && obj.renderer.materials.Length > 1) {
							Material[] materials = obj.renderer.materials;
							materials[iPos] = CreateMaterial.CreateColorDiffuseMaterial(sNewValue, bmp, hasColor);
							obj.renderer.materials = materials;
						} else if (iPos == 0) {
							obj.renderer.material = CreateMaterial.CreateColorDiffuseMaterial(sNewValue, bmp, hasColor);
						}
					}
				}
			}
		}
		// Deleted nodes are deactivated and destroyed, hidden ones only deactivated, and surviving
		// nodes with a material source get a node material.
		foreach (NodeInfo n in SystemConfigInfo.parseApp.Node3DFile.SubNodes) {
			obj = GetDoGameObject(n.Name);
			if (n.IsDeleted) {
				if (obj != null) {
					obj.active = false;
					GameObject.Destroy(obj);
				}
			} else {
				if (!n.visible && obj != null) {
					obj.active = false;
				}
				if (obj != null && obj.renderer != null && n.HasMaterialSrc()) {
					CreateMaterial.CreateNodeInfoMaterial(obj, n);
				}
			}			

		}
		if (!SystemConfigInfo.parseApp.Node3DFile.visible) {
			OBJ.active = false;
		}
		// Called after every mesh and node update above has been applied.
		SystemConfigInfo.androidCtrl.LoadFileOK();
	}
	
	public void ClearAll() {
		bLoadAllOk = false;
		daeLoader.ClearAll();
		OBJ.active = true;
		bLoadDae = false;
		CreateMaterial.htMaterials = new Hashtable();
		parseApp.Clear();
	}
	
	private void CheckLoadFilesOk() {
		if (bLoader != null) {
			if (bLoader.IsLoadOk()) {
				SystemConfigInfo.loadBar.ShowLoad = false;
				bLoadAllOk = true;
			} else {
				SystemConfigInfo.loadBar.LoadPecent = bLoader.GetLoadPercent();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!bLoadAllOk) {
			CheckLoadFilesOk();
		}
	}
	
	void OnGUI() {
		// Nothing is drawn until every file has loaded, and only in DAEPrj mode.
		if (!bLoadAllOk || SystemConfigInfo.appMode != ApplicationMode.DAEPrj) {
			return;
		}
		foreach (NodeInfo subNode in parseApp.arrNodes) {
			switch (subNode.Type) {
			case NodeType.Text:
				if (!SystemConfigInfo.guiXML.GetNodeVisible(subNode)) {
					break;
				}
				// GUI.color is global, so it is saved and restored to keep one node's alpha from
				// tinting later controls.
				Color oldC = GUI.color;
				if (subNode.alpha < 1) {
					GUI.color = new Color(1, 1, 1, subNode.alpha);
				}
				GUI.Label(subNode.rect, subNode.content, subNode.style != null ? subNode.style : TextStyle);
				GUI.color = oldC;
				break;
			case NodeType.Image:
				if (SystemConfigInfo.guiXML.GetNodeVisible(subNode) && CheckSrc(subNode)) {
					oldC = GUI.color;
					if (subNode.alpha < 1) {
						GUI.color = new Color(1, 1, 1, subNode.alpha);
					}
					// MotionType 0 draws a plain image; any other value also lays a text-less
					// button over the same rect that runs the node's click handler.
					if (subNode.MotionType == 0) {
						GUI.DrawTexture(subNode.rect, subNode.content.image);
					} else {
						GUI.DrawTexture(subNode.rect, subNode.content.image, ScaleMode.StretchToFill);
						if (GUI.Button(subNode.rect, string.Empty, subNode.style != null ? subNode.style : ImageStyle)) {
							subNode.DoOnClicked();
						}
					}
					GUI.color = oldC;
				}
				break;
			case NodeType.DaeFile:
				if (!bLoadDae && subNode.Pic0.Length > 0) {
					daeLoader.Load(subNode.Pic0, SystemConfigInfo.loader.GetStringFromLib(subNode.Pic0));
					bLoadDae = true;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns true only if the node already holds an image. With no image, a non-empty src and
	/// loading finished, it fetches and stores the texture yet returns false; the next OnGUI pass
	/// then returns true. An empty src always gives false.
	/// </summary>
	public bool CheckSrc(NodeInfo subNode) {
		if (subNode.content.image == null) {
			if (subNode.src.Length > 0) {
				if (!bLoadAllOk) {
					return false;
				}
				subNode.content.image = SystemConfigInfo.loader.GetTexture2DFromLib(subNode.src);
			}
		} else if (subNode.content.image != null) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same pattern as CheckSrc, but keyed on Pic0 and loading through the node's LoadImage.
	/// </summary>
	public bool CheckSrcPic0(NodeInfo subNode) {
		if (subNode.content.image == null) {
			if (subNode.Pic0.Length > 0) {
				if (!bLoadAllOk) {
					return false;
				}
				subNode.LoadImage();
			}
		} else if (subNode.content.image != null) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Commands are split on '|' and fields on '`' as target, action, argument, where the target is
	/// a node id or guid or "camera"; "camera`autoz`1" turns auto rotation on. Unknown targets are
	/// skipped and unknown actions do nothing. The clicked node's toggle flips once after all
	/// commands.
	/// </summary>
	public void DoScript(string s, NodeInfo clkNode) {
		string[] scripts = s.Split('|');
		string[] args;
		int iCount = 0;
		foreach (string script in scripts) {
			iCount++;
			args = script.Split('`');
			NodeInfo tmpPano;
			if (args[0] != "camera") {
				tmpPano	= SystemConfigInfo.parseApp.GetNodeInfoFromIDOrGuid(args[0]);
				if (tmpPano == null) {
					continue;
				}
				Debug.Log("   Found N " + tmpPano.Name);
			} else {
				tmpPano = null;
			}
			switch (args[1]) {
			case "autoz":
				if (tmpPano == SystemConfigInfo.parseApp.NodeStage3D || args[0] == "camera") {
					SystemConfigInfo.mouseCtrl.AutoRotation = (args[2] == "1");
				}
				break;
			case "picchange":
				if (tmpPano.Type == NodeType.ButtonImage || tmpPano.Type == NodeType.Image) {
					tmpPano.src = args[2];
					// CheckSrc keeps the image it found, so it is cleared for the new picture.
					tmpPano.content.image = null;
				} else if (tmpPano.Type == NodeType.MeshObject) {
					GameObject obj;
					obj = GetDoGameObject(tmpPano.Name);
					if (obj != null) {
						CreateMaterial.CreateColorDiffuseMaterialToGameObject(obj, args[2]);
					}
				}
				break;
			case "diffuseMap":
				if (tmpPano.Type == NodeType.MeshObject) {
					GameObject obj;
					obj = GetDoGameObject(tmpPano.Name);
					if (obj != null) {
						CreateMaterial.ChangeColorDiffuseMaterialToGameObject(obj, args[2]);
					}
				}
				break;
			case "move2d":
				break;
			case "move3d":
			case "move3dto":
				if (args[0] == "camera") {
					SystemConfigInfo.mouseCtrl.MoveTo(args[2]);
				} else {
					GameObject obj;
					obj = GetDoGameObject(tmpPano.Name);
					if (obj != null) {
						// Nine numbers give position, rotation in radians and scale, each with its
						// second and third values swapped, so "1,2,3,..." places the object at
						// (1,3,2); a rotation of 3.14159 becomes about 180 degrees. Any other
						// count is ignored.
						string[] arr = args[2].Split(',');
						
						if (arr.Length == 9) {
							Vector3 v3Pos = new Vector3(float.Parse(arr[0]), float.Parse(arr[2]), float.Parse(arr[1]));
							Vector3 v3Rot = new Vector3(float.Parse(arr[3]) / Mathf.PI * 180, float.Parse(arr[5]) / Mathf.PI * 180, float.Parse(arr[4]) / Mathf.PI * 180);
							Vector3 v3Sca = new Vector3(float.Parse(arr[6]), float.Parse(arr[8]), float.Parse(arr[7]));
							obj.transform.localPosition = v3Pos;
							obj.transform.localEulerAngles = v3Rot;
							obj.transform.localScale = v3Sca;
						}
					}
				}
				break;
			case "alpha":
				tmpPano.alpha = float.Parse(args[2]);
				break;
			case "enabled":
			case "visible":
				// Both actions set visibility; for a mesh node the GameObject is activated or
				// deactivated to match.
				tmpPano.visible = (args[2] == "1");
				if (tmpPano.Type == NodeType.MeshObject) {
					GameObject obj;
					obj = GetDoGameObject(tmpPano.Name);
					if (obj != null) {
						obj.active = tmpPano.visible;
					}
				}
				break;
			}
		}

		if (clkNode != null) {
			clkNode.onClickToggle = !(clkNode.onClickToggle);
		}
	}
	/// <summary>
	/// Searches beneath OBJ by name; if nothing matches and the 3D file has exactly one sub-node,
	/// OBJ itself is returned.
	/// </summary>
	private GameObject GetDoGameObject(string objName) {
		GameObject obj = GameObjectUtils.GetSubGameObject(OBJ, objName);
		if (obj == null && SystemConfigInfo.parseApp.Node3DFile.SubNodes.Count == 1) {
			obj = OBJ;
		}
		return obj;
	}
	
	public void Clicked(string NodeID) {
		
	}
}
