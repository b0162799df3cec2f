/*
 * Loads an XML string, classifies it by its root element and, for panorama documents, reads the
 * app size and scale mode and picks the default panorama. GetPanoXML then looks up panorama
 * elements by id in that same loaded document. isPanoXML records whether the last load produced a
 * usable panorama document.
 */
using UnityEngine;
using System;
using System.Xml;
using mirarex;

public class ParsePano
{
	public string DefaultPanoID=string.Empty;
	public XmlDocument panoDoc;
	public bool isPanoXML=false;
	public XmlNode rootNode;
	public float appWidth=1.0f;
	public float appHeight=1.0f;
	public int scaleMode=1;
	public ApplicationMode xmlMode=ApplicationMode.DAE;
	public	ParsePano()
	{
	
	}
	
	public void ParsePanoString(string str)
	{

		// The mode is reset before loading, so a string that fails to parse leaves the mode
		// Unknown and isPanoXML false.
		xmlMode=ApplicationMode.Unknown;
		isPanoXML = true;
		panoDoc = new XmlDocument();
		try
		{
			panoDoc.LoadXml(str);
		}
		catch
		{
			Debug.Log("Xml File is Error..");
			isPanoXML = false;
		}		
		
		if (isPanoXML == false) return;
		// The mode is chosen from the root element, past a leading XML declaration or comment.
		switch(panoDoc.DocumentElement.Name.ToLower())
		{
			case "mirarexpano":
				xmlMode=ApplicationMode.Pano;
				break;
			case "appmirarex":
				xmlMode=ApplicationMode.DAEPrj;
				break;
			case "collada":
				xmlMode=ApplicationMode.DAE;
				break;
			default:
				xmlMode=ApplicationMode.DAE;
				break;
		}
		
		// isPanoXML is cleared again and set to true only for a panorama root that has children
		// and whose attributes all parse.
		isPanoXML=false;
		if (xmlMode==ApplicationMode.Pano && panoDoc.DocumentElement.ChildNodes.Count > 0)
		{
			isPanoXML = true;
			try
			{
				rootNode = panoDoc.DocumentElement;
				appWidth = float.Parse(rootNode.Attributes["width"].Value);
				appHeight = float.Parse(rootNode.Attributes["height"].Value);
				scaleMode = int.Parse(rootNode.Attributes["scalemode"].Value);
				SystemConfigInfo.CalcAppMatrixSize(scaleMode,appWidth,appHeight);
				// Scaling is applied before this loop, so a failure inside the loop still leaves
				// the new scale in place. The last pano with visible="1" sets DefaultPanoID, and a
				// pano without a visible attribute throws into the catch.
				for(int i=0;i<panoDoc.DocumentElement.ChildNodes.Count;i++)
				{
					if (panoDoc.DocumentElement.ChildNodes[i].Name.ToLower()=="pano" && panoDoc.DocumentElement.ChildNodes[i].Attributes["visible"].Value=="1")
					{
						DefaultPanoID = panoDoc.DocumentElement.ChildNodes[i].Attributes["id"].Value; 

					}
				}
			
				
			}
			catch
			{
				Debug.Log("Can not Found Pano ID ..");
				isPanoXML = false;
			}		
		
		}
		
	}
	
	public XmlNode GetPanoXML(string PanoID)
	{
		if (isPanoXML == false || panoDoc == null) return null;
		for (int i=0; i< panoDoc.DocumentElement.ChildNodes.Count; i++)
		{
			// Comments and children without an id are passed over; returns the first match only.
			XmlElement child = panoDoc.DocumentElement.ChildNodes[i] as XmlElement;
			if (child != null && child.HasAttribute("id") && child.GetAttribute("id") == PanoID)
			{
				return child;
			}
		}
		return null;
	}
	
}
