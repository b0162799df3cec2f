/*
 * Places text labels from node data under this object, one for each node id, and registers itself
 * in Start for global access.
 */
using UnityEngine;

public class Label3D : MonoBehaviour {
	
	public GameObject PrefabLabel;

	// Use this for initialization
	void Start () {
		SystemConfigInfo.label3D = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void CreateItem(NodeInfo n) {
		if(GameObjectUtils.GetSubGameObject(gameObject, "label"+n.id)) {
			return;
		}
		
		GameObject mark = (GameObject)Instantiate(PrefabLabel, n.position, Quaternion.identity);
		mark.name = "label"+n.id;
		mark.transform.position = n.position;
		mark.transform.parent = this.transform;		
		// The label shows the node's src string; unlike the image items, it takes no scale or
		// rotation from the node.
		TextMesh txt = (TextMesh)mark.GetComponent("TextMesh");
		txt.text = n.src;
	}
	
	public void Clear() {
		GameObjectUtils.ClearAllSub(gameObject);
	}
	
}
