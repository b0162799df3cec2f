/*
 * Looks up the AndroidInterface on its own object at start; Apply always returns an empty string.
 */
using UnityEngine;

public class OpenFile : MonoBehaviour {
	private  AndroidInterface andriod;
	void Start () 
	{
		andriod = (AndroidInterface)this.GetComponent("AndroidInterface");
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
 void OnGUI () {
		string atestString 	= string.Empty;
	}
	
	public static string Apply()
	{
		string atestString = string.Empty;
		return atestString;
	}
	
}
