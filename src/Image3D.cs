/*
 * Places textured 3D image objects from node data under this object, one for each node id, and
 * registers itself for global access in Start.
 */
using UnityEngine;

public class Image3D : MonoBehaviour {
	
	public GameObject PrefabImage;

	// Use this for initialization
	void Start () {
		SystemConfigInfo.image3D = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void CreateItem(NodeInfo n) {
		// A child named "image" plus the node id marks the item as already made, so repeated calls
		// for that node do nothing.
		if(GameObjectUtils.GetSubGameObject(gameObject, "image"+n.id)) {
			return;
		}
		
		GameObject mark = (GameObject)Instantiate(PrefabImage, n.position, Quaternion.identity);
		mark.name = "image"+n.id;
		mark.transform.parent = this.transform;
		mark.transform.position = n.position;
		mark.transform.localScale = n.scale;
		mark.transform.eulerAngles = n.rotation;
		mark.renderer.material.mainTexture = n.content.image;
	}
	
	public void Clear() {
		GameObjectUtils.ClearAllSub(gameObject);
	}
	
}
