/*
 * Places textured sprite objects from node data under this object, keyed by node id, and registers
 * itself in Start.
 */
using UnityEngine;

public class Sprite3D : MonoBehaviour {
	
	public GameObject PrefabSprite;

	// Use this for initialization
	void Start () {
		SystemConfigInfo.sprite3D = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void CreateItem(NodeInfo n) {
		// An existing child named "sprite" plus the id makes the call a no-op; the node's
		// position, scale and texture are applied, but not its rotation.
		if(GameObjectUtils.GetSubGameObject(gameObject, "sprite"+n.id)) {
			return;
		}
		
		GameObject mark = (GameObject)Instantiate(PrefabSprite, n.position, Quaternion.identity);
		mark.name = "sprite"+n.id;
		mark.transform.parent = this.transform;
		mark.transform.position = n.position;
		mark.transform.localScale = n.scale;
		mark.renderer.material.mainTexture = n.content.image;
	}
	
	public void Clear() {
		GameObjectUtils.ClearAllSub(gameObject);
	}
	
}
