/*
 * Holds the six face materials of a cube renderer and swaps their main textures. Start registers
 * the component, builds a grey checker placeholder, binds the first six material slots to faces
 * and resets every face to the placeholder.
 */
using UnityEngine;

public class PanoCube : MonoBehaviour {
	private Texture2D textureEmpty;
	public Material mtLeft;
	public Material mtRight;
	public Material mtFront;
	public Material mtBack;
	public Material mtTop;
	public Material mtBottom;
	// Use this for initialization
	void Start () {
		SystemConfigInfo.panoCube = this;
		// A 2x2 texture of alternating greys shown on any face that has no image yet.
		textureEmpty = new Texture2D(2, 2);
		textureEmpty.SetPixel(0, 0, new Color(0.3f, 0.3f, 0.3f, 1f));
		textureEmpty.SetPixel(1, 0, new Color(0.4f, 0.4f, 0.4f, 1f));
		textureEmpty.SetPixel(0, 1, new Color(0.4f, 0.4f, 0.4f, 1f));
		textureEmpty.SetPixel(1, 1, new Color(0.3f, 0.3f, 0.3f, 1f));
		textureEmpty.Apply();
		// Slot order is back, bottom, right, left, top, front, so the renderer needs at least six
		// materials.
		mtBack = this.transform.gameObject.renderer.materials[0];
		mtBottom = this.transform.gameObject.renderer.materials[1];
		mtRight = this.transform.gameObject.renderer.materials[2];
		mtLeft = this.transform.gameObject.renderer.materials[3];
		mtTop = this.transform.gameObject.renderer.materials[4];
		mtFront = this.transform.gameObject.renderer.materials[5];
		Clear();
	}
	
	public void Clear() {
		mtLeft.mainTexture = textureEmpty;
		mtRight.mainTexture = textureEmpty;
		mtFront.mainTexture = textureEmpty;
		mtBack.mainTexture = textureEmpty;
		mtTop.mainTexture = textureEmpty;
		mtBottom.mainTexture = textureEmpty;
	}
	
	public void UpdateTexture(string sType, Texture bmp) {
		// Face names match case-insensitively; an unknown name changes nothing.
		switch (sType.ToLower()) {
		case "left":
			UpdateTexture(PanoDirectionType.Left, bmp);
			break;
		case "right":
			UpdateTexture(PanoDirectionType.Right, bmp);
			break;
		case "top":
			UpdateTexture(PanoDirectionType.Top, bmp);
			break;
		case "bottom":
			UpdateTexture(PanoDirectionType.Bottom, bmp);
			break;
		case "front":
			UpdateTexture(PanoDirectionType.Front, bmp);
			break;
		case "back":
			UpdateTexture(PanoDirectionType.Back, bmp);
			break;
		}
	}

	public void UpdateTexture(PanoDirectionType mType, Texture bmp) {
		// The enum's numeric value is used directly as the slot index, so it must follow the slot
		// order bound in Start.
		transform.gameObject.renderer.materials[(int)mType].mainTexture = bmp;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
