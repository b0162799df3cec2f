using UnityEngine;
using System.Collections;

namespace mirarex
{
	/// <summary>
	/// Reads the document that the user picked and hands its text to AndroidInterface.LoadXMLEnd.
	/// It registers itself as SystemConfigInfo.xmlFile; FileBasePath is the folder that the
	/// document's relative paths resolve against.
	/// </summary>
	public class LoadXmlFile : MonoBehaviour {
		public string FileBasePath = string.Empty;

		void Start () {
			SystemConfigInfo.xmlFile = this;
		}

		public void StartLoad(string url) {
			FileBasePath = CCommon.GetBasePath(url);
			StartCoroutine(Load(CCommon.FormatPath(url)));
		}

		private IEnumerator Load(string url) {
			WWW www = new WWW(url);
			yield return www;
			if (www.error != null) {
				Debug.Log("Load Xml File Error: " + www.error);
				yield break;
			}
			SystemConfigInfo.CurXML = DecodeDAE.DecodeOpenBytes(www.bytes);
			SystemConfigInfo.androidCtrl.LoadXMLEnd(SystemConfigInfo.CurXML);
		}
	}
}
