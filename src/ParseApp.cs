/*
 * Reads an application XML document into a tree of NodeInfo records plus a flat list of the
 * resource files the app refers to. ParseApp.ParseString requires integer width and height on the
 * root element, then walks the children of that element's first child through ParseNodes.
 * ParseNodes builds a NodeInfo for each element whose type is in its accepted list, links it under
 * its parent and hands it to ParseNodesPic. NodeInfo.XMLToInfo fills fields from attributes: known
 * names by hand, "Params…" names into a hashtable, and any other name onto a same-named public
 * field by reflection. ParseNodesPic rewrites picture, map and link paths, records them as
 * IDAndSrc entries in arrFiles and stores mesh pictures in htMeshPic, while NodeInfo ids come from
 * one static counter.
 */
using System.Xml;  
using System;
using System.Collections;
using UnityEngine;
using System.IO;

/// <summary>
/// One parsed XML element. Most fields keep their initial values unless an attribute of the same
/// name, or a case in XMLToInfo, sets them.
/// </summary>
public class NodeInfo {
	public Vector2 position2D;				//   左上角
	/// <summary>
	/// In the "p" form of matrix this holds the two values after the point: the parent width and
	/// height in Pano mode, or the rect size in other modes.
	/// </summary>
	public Vector2 position2DParent;			//=> Local Size
	/// <summary>
	/// Backtick-separated pieces of OnClick, filled by ParseClickEvent; stays null for nodes
	/// without a non-empty onclick attribute.
	/// </summary>
	public string[] FunctionParams;
	public GUIContent content;
	public GUIStyle style;
	/// <summary>
	/// Set only by the XML constructor, and only when a parent is given.
	/// </summary>
	public NodeInfo ParentNode = null;
	/// <summary>
	/// Integer value of the subtype attribute; int.TryParse leaves it 0 when subtype is not a
	/// number.
	/// </summary>
	public int SubType = 0;
	
	/// <summary>
	/// Filled only from an attribute spelled exactly "ID"; other spellings of id fill the string id
	/// instead. GetNodeInfoFromIDOrGuid compares against this value.
	/// </summary>
	public int ID = 0;
	public int  Align = 0;
	public int AlignLeftMargin = 0;					//0~100
	public int AlignRightMargin=0;					//0~100
	public int AlignTopMargin = 0;					//0~100
	public int AlignBottomMargin = 0;				//0~100
    public int MotionType = 0;
	
	public float TotalXDistanceRate = 0;
	public float TotalYDistanceRate = 0;
    public bool Looked = false;
    public bool FromXML = false;					//是否单个node从XML里，FALSE的就是从XML以外ADD进来的
    public int MouseOverMotionType = 0;
	public int InDelay = 0;
	public int OutDelay = 0;
	
	public bool ExcludeLight = false;
	public int LightType = 0;
	public int MaterialType = 0;
	
	public bool isCreateFromNode = false;
	public bool IsDeleted = false;
	
	public bool IsCopyFrom = false;
	public int CopyFromType = 0;				//0:全部 1:Mesh/Material 2: Script
	
	/// <summary>
	/// Chooses LinkTo2 over LinkTo and Pic1 over Pic0 in DoOnClicked; nothing in this class flips
	/// it.
	/// </summary>
	public bool onClickToggle = false;
	
	/// <summary>
	/// String id: taken from the counter in the default constructor, from an "id" attribute, or
	/// from GetNewID when the element has none.
	/// </summary>
	public string id = string.Empty;
	public string ParentID = string.Empty;
	/// <summary>
	/// Taken from the parentid attribute; ParseApp uses it as the first part of the htMeshPic key.
	/// </summary>
	public string ParentXMLID = string.Empty;	
							
	/// <summary>
	/// NodeType.None marks a node that ParseNodes leaves out of arrNodes, as happens for deleted
	/// nodes and type numbers of 15 or more.
	/// </summary>
	public NodeType Type = NodeType.Text;
	public string subtype = string.Empty;		//子类型：res file .dae/ pano         json file .xml

	public string src = string.Empty;
	public string OnClick = string.Empty;
	public string matrix = string.Empty;
	public bool visible = true;             

	/// <summary>
	/// Screen rectangle set by the 4- and 8-part matrix forms and by the non-Pano "p" form.
	/// </summary>
	public Rect rect = new Rect(0, 0, 1, 1);
	public Vector3 position = new Vector3();
	public Vector3 scale = new Vector3(1,1,1);
	public Vector3 rotation = new Vector3(0,0,0);

	public string FunctionName = string.Empty;	
	public string ini = string.Empty;			
	public float alpha = 1.0f;						
	public string StyleText = string.Empty;
	public string TagName = string.Empty;
	
	/// <summary>
	/// NodeInfo children added by ParseNodes; a deleted child is added here too, though it never
	/// enters arrNodes.
	/// </summary>
	public ArrayList SubNodes = new ArrayList();
	public string Label = string.Empty;
	public string Name = string.Empty;
	public int SeqID = 9999;

	public string Title = string.Empty;
	public string Title2 = string.Empty;
	public string Title3 = string.Empty;
	public string Desc = string.Empty;
	public string Pic0 = string.Empty;
	public string Pic1 = string.Empty;
	public string Pic2 = string.Empty;
	public string Snd = string.Empty;
	public string bgColor = string.Empty;    		//0000/FFFFFFFF ARGB color string
	public int  bgAlpha =1;          				//0: invisible 1: visible -1:swap    Suggest you use the fourth character of bgColor replace this   
	public string LinkTo = string.Empty;
	public string LinkTo2 = string.Empty;
	public string LinkToSnd = string.Empty;
	public string LinkToIni = string.Empty;

	/// <summary>
	/// XMLToInfo sets these only through its reflection fallback, as it does every field that has
	/// no case of its own.
	/// </summary>
	public int width = -1;
	public int height = -1;
	public string XYZ = ",,";
	public string RXYZ = ",,";
	public string SXYZ = ",,";
	public string TitleXY = "0,0";
	public string PicXY = "0,0";      //偏移量
	
	public int TitleAlign = 8;     		
	public string OverMotion = string.Empty;
	public bool MouseEnabled = true;

	/// <summary>
	/// Keyed by the attribute name minus its "Params" prefix, so ParamsSurface="2" is stored under
	/// "Surface"; ParseNodesPic reads that key for mesh pictures.
	/// </summary>
	public Hashtable Params = new Hashtable();	

	public int MouseOutMotionType = -1;
	public bool AutoPlay = true;
	public bool AutoLoop = true;
	
	public string diffuseMap = string.Empty;
	public string normalMap = string.Empty;
	public string specularMap = string.Empty;
	public string glossinessMap = string.Empty;
	public string opacityMap = string.Empty;
	public string environmentMap = string.Empty;
	public string reflectionMap = string.Empty;
	public string lightMap = string.Empty;
    public int Surface = -1;
    
	public string GUID = string.Empty; //same with xml id

	public int ParentLayerID = (int)eLayer.Layer_GUI;
	public int LevelID = 1;											//在GUI image中判断加入到哪个layer的ID （及node的子层次）

	public string CopyFromGUID = string.Empty;

	/// <summary>
	/// Shared by all NodeInfo instances. The default constructor hands out its value directly,
	/// GetNewID hands out the value plus 100000, and UpdateGlobalID pushes it past an id already in
	/// use.
	/// </summary>
	public static int GlobalID = 0;
	/// <summary>
	/// The parent link is set before XMLToInfo runs, because the Pano matrix branch reads
	/// ParentNode.Type and ParentNode.subtype to place the node on a cube face.
	/// </summary>
	public NodeInfo(XmlNode xmlNode, NodeInfo _parent)
	{
		if(_parent != null)
		{
			ParentNode = _parent;
			ParentID = ParentNode.id;
		}		
		XMLToInfo(xmlNode);
	}
	/// <summary>
	/// Gives sequential ids "0", "1", … ; the XML constructor does not run this and advances
	/// GlobalID only when the element has no id.
	/// </summary>
	public NodeInfo()
	{
		id = GlobalID.ToString();
		GlobalID ++;
	}

    public string GetNewID()
    {
        // With GlobalID at 7 this returns "100007" and leaves GlobalID at 8, so the result stays
        // apart from the plain counter values while GlobalID is below 100000.
        string newID = (GlobalID + 100000).ToString();
        GlobalID++;
        return newID;
    }

    public void UpdateGlobalID(string sID)
    {
        // int.Parse throws on a non-numeric id. With GlobalID 10, "42" sets it to 43, while "5"
        // leaves it unchanged, so later ids never repeat the given one.
        int newID = int.Parse(sID);
        if (newID >= GlobalID)
        {
            GlobalID = newID + 1;
        }
    }

	/// <summary>
	/// Type is resolved before the attribute loop because the src case needs the final Type.
	/// Attributes are then applied in document order, so when pic0 and src are both present, the
	/// later one decides src.
	/// </summary>
	public void XMLToInfo(XmlNode xmlNode)
	{
		TagName = xmlNode.Name;
		if(xmlNode.Attributes["type"] != null)
		{
			int typei = 0;
			// A numeric type is used directly; a name goes through GetTypeFromString, where an
			// unknown name gives 0.
			if(int.TryParse(xmlNode.Attributes["type"].Value, out typei))
			{
			
			}
			else
			{
				typei = GetTypeFromString(xmlNode.Attributes["type"].Value);				
			}
            // Values of 15 and above become None, so ParseNodes leaves those nodes out of
            // arrNodes.
            if (typei < 15)
            {
                Type = (NodeType)typei;
            }else
            {
                Type = NodeType.None;
            }
			
		}
        else if (SystemConfigInfo.appMode == ApplicationMode.DAEPrj)
        {
            // In DAEPrj mode an element without a type reads no attributes at all and never
            // creates content, so content stays null.
            return;
        }
		content = new GUIContent();
		string[] splits;
		for(int i=0; i<xmlNode.Attributes.Count; i++)
		{
			// Names are matched here without regard to case, but the default branch uses the name
			// as written, both for the "Params" prefix and for the field lookup.
			switch(xmlNode.Attributes[i].Name.ToLower())
			{
			case "id":
                // Only the exact spelling "ID" goes to the int field; "id", "Id" and "iD" go to
                // the string id. A non-numeric "ID" value throws out of this method.
                if (xmlNode.Attributes[i].Name == "ID")
                {
                    ID = int.Parse(xmlNode.Attributes[i].Value);
                }
                else
                {
                    id = xmlNode.Attributes[i].Value;
                }
				break;
			case "parentid":
				ParentXMLID = xmlNode.Attributes[i].Value;
				break;
			case "isdeleted":
				// A value of "1" stops at once. Attributes later in the element are never read, no
				// id is generated, no style is built, and the None type keeps ParseNodes from
				// listing the node.
				if(xmlNode.Attributes[i].Value == "1")
				{
					IsDeleted = true;
					Type = NodeType.None;
				    return;
				}
				break;
			case "type":
				break;
			case "subtype":
				subtype = xmlNode.Attributes[i].Value;				// image 里有 姿态控制用 0：

                int.TryParse(subtype, out SubType);
				break;
			case "src":
					string src2 = WWW.UnEscapeURL(xmlNode.Attributes[i].Value, System.Text.Encoding.UTF8);
					// Text and ButtonText keep src exactly as written, because in Pano mode it
					// becomes their displayed text. Any other non-empty value is resolved against
					// the XML file's base path.
					if(src2.Length > 0  && Type != NodeType.Text && Type != NodeType.ButtonText)
					{
						src = CCommon.ResolvePath(src2, SystemConfigInfo.xmlFile.FileBasePath);
					}else
					{
						src = src2;
					}
				break;
			
			case "onclick":		
				OnClick = xmlNode.Attributes[i].Value;		
				// An empty onclick never reaches ParseClickEvent, so FunctionParams stays null.
				if(OnClick.Length > 0)
                {			
					ParseClickEvent(OnClick);					
				}
				break;
			case "matrix":	
				matrix = xmlNode.Attributes[i].Value;			
				// The number of comma-separated parts chooses the form: 4 gives a scaled rect, 8
				// gives a rect from the first four parts unscaled, 3 gives position, 2 gives
				// position2D, and 5 or 7 gives the "p" form. Any other count changes nothing, and
				// a part that is not a number throws out of XMLToInfo.
				splits = matrix.Split(',');
                if (splits.Length == 4)//   x,y,w,h
                {
                    // Example: "10,20,100,50" with widthScale 2 and heightScale 1.5 gives Rect(20,
                    // 30, 200, 75).
                    rect = new Rect(float.Parse(splits[0]) * SystemConfigInfo.widthScale,
                        float.Parse(splits[1]) * SystemConfigInfo.heightScale,
                        float.Parse(splits[2]) * SystemConfigInfo.widthScale,
                        float.Parse(splits[3]) * SystemConfigInfo.heightScale); 	
			    }else if(splits.Length == 8){
                    rect = new Rect(float.Parse(splits[0]), float.Parse(splits[1]), float.Parse(splits[2]), float.Parse(splits[3]));
                }else if (splits.Length == 3)//x,y,z
                {
                    position =
                        new Vector3(float.Parse(splits[0]), float.Parse(splits[1]), float.Parse(splits[2]));
                }
                else if (splits.Length == 2)//  x,y
                {
                    position2D = new Vector2(float.Parse(splits[0]), float.Parse(splits[1]));           
                }
                else if (splits.Length == 5 || splits.Length==7)              //p`773`418`986`679`1231`726  x点,y点,父的w,父的h,父的screen.w,父的screen.h  
                {
                    if (SystemConfigInfo.appMode == ApplicationMode.Pano)
                    {
                        // Only a first part of "p" in any case is handled; with anything else,
                        // Pano mode stores nothing.
                        if (splits[0].ToLower() == "p")
                        {

                            position2D = new Vector2(float.Parse(splits[1]), float.Parse(splits[2]));
                            position2DParent = new Vector2(float.Parse(splits[3]), float.Parse(splits[4]));


                            // Only a node whose parent is a CubeImage is placed in 3D; under any
                            // other parent only the two 2D vectors are kept.
                            if (ParentNode != null && ParentNode.Type == NodeType.CubeImage)
                            {
                                float r = 8.4f;
                                float ppq = 8.3f;
                                if (Type == NodeType.Sprite)
                                {
                                    ppq = 7.5f;
                                }
                                float x1 = 0;
                                float y1 = 0;

                                // The point is mapped into the range -1..1 across the parent. For
                                // a parent 1000 wide and x = 750: half_w = 500, so x1 = (750 -
                                // 500) / 500 = 0.5.
                                float half_w = position2DParent.x / 2f;
                                float half_h = position2DParent.y / 2f;

                                x1 = (position2D.x - half_w) / half_w;      //父为两倍
                                y1 = (position2D.y - half_h) / half_h;      //父为两倍

                                // The parent's subtype picks the face: the node sits ppq out along
                                // that face's axis and r times x1 and y1 across it, and the
                                // rotation turns it to match. For "front" with x1 0.5 and y1 -0.2,
                                // position is (4.2, 1.68, 8.3) and rotation is zero. A subtype
                                // matching none of these leaves position and rotation unchanged.
                                if (ParentNode.subtype.ToLower() == "top")
                                {
                                    position = new Vector3(r * x1, ppq, r * y1);
                                    rotation = new Vector3(-90, 0, 0);
                                }
                                else if (ParentNode.subtype.ToLower() == "bottom")
                                {
                                    position = new Vector3(r * x1, -ppq, -r * y1);
                                    rotation = new Vector3(90, 0, 0);
                                }
                                else if (ParentNode.subtype.ToLower() == "left")
                                {
                                    position = new Vector3(-ppq, -r * y1, r * x1);
                                    rotation = new Vector3(0, -90, 0);
                                }
                                else if (ParentNode.subtype.ToLower() == "right")
                                {
                                    position = new Vector3(ppq, -r * y1, -r * x1);
                                    rotation = new Vector3(0, 90, 0);
                                }
                                else if (ParentNode.subtype.ToLower() == "front")
                                {
                                    position = new Vector3(r * x1, -r * y1, ppq);
                                    rotation = new Vector3(0, 0, 0);
                                }
                                else if (ParentNode.subtype.ToLower() == "back")
                                {
                                    position = new Vector3(-r * x1, -r * y1, -ppq);
                                    rotation = new Vector3(0, 180, 0);
                                }

                                // Scale is set only in the 7-part form, as a fraction of the
                                // parent size times 16.7. For example, a width of 250 in a parent
                                // 1000 wide gives 0.25 × 16.7 = 4.175. Sprites are then shrunk by
                                // 0.9 on every axis, z included.
                                float needp = 16.7f;

                                if (splits.Length == 7)
                                {
                                    scale = new Vector3(float.Parse(splits[5]) / position2DParent.x * needp, float.Parse(splits[6]) / position2DParent.y * needp,1);
                                    if (Type == NodeType.Sprite)
                                    {
                                        scale.x = scale.x * 0.9f;
                                        scale.y = scale.y * 0.9f;
                                        scale.z = scale.z * 0.9f;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {

                        // The first part is not checked here. With 7 parts, the point and size are
                        // scaled by the current screen size over the recorded one: point (100,
                        // 50), size (200, 100), recorded screen 1000×500 and Screen 2000×1000 give
                        // Rect(200, 100, 400, 200).
                        position2D = new Vector2(float.Parse(splits[1]), float.Parse(splits[2]));
                        position2DParent = new Vector2(float.Parse(splits[3]), float.Parse(splits[4]));

                        float screenWidth = 1.0f;
                        float screenHeight = 1.0f;

                        if (splits.Length == 7)             
                        {
                            screenWidth = 1.0f * Screen.width / float.Parse(splits[5]);
                            screenHeight = 1.0f * Screen.height / float.Parse(splits[6]);
                        }                     
                        rect = new Rect(position2D.x * screenWidth, position2D.y * screenHeight, position2DParent.x * screenWidth, position2DParent.y * screenHeight);
                    }
                 }
                break;
			case "visible":
					// True for "true" in any case or for "1"; any other value, including an empty
					// one, makes the node invisible.
					visible = (xmlNode.Attributes[i].Value.ToLower() == "true" || xmlNode.Attributes[i].Value == "1");
                 break;
			case "style":
					StyleText = xmlNode.Attributes[i].Value;
					break;
			case "title":
					// The text is URL-unescaped, then each literal backslash-n pair becomes a real
					// newline; title2, title3 and desc are treated the same way.
					Title= WWW.UnEscapeURL(xmlNode.Attributes[i].Value, System.Text.Encoding.UTF8).Replace("\\n", "\n");
					break;
			case "title2":
					Title2 = WWW.UnEscapeURL(xmlNode.Attributes[i].Value, System.Text.Encoding.UTF8).Replace("\\n", "\n");
					break;
			case "title3":
					Title3 = WWW.UnEscapeURL(xmlNode.Attributes[i].Value, System.Text.Encoding.UTF8).Replace("\\n", "\n");
					break;
			case "pic0":
					// A non-empty pic0 replaces src without resolving its path here; ParseNodesPic
					// resolves Pic0 later and copies it into src again when its extension is
					// accepted.
					Pic0 = WWW.UnEscapeURL(xmlNode.Attributes[i].Value, System.Text.Encoding.UTF8);
                    if (Pic0.Length > 0)
                    {
						src = Pic0;
					}
					break;
			case "desc":
					Desc = WWW.UnEscapeURL(xmlNode.Attributes[i].Value, System.Text.Encoding.UTF8).Replace("\\n", "\n");
					break;
                default:
                    // The "Params" prefix is matched with case; an attribute named exactly
                    // "Params" is stored under the empty key.
                    if(xmlNode.Attributes[i].Name.StartsWith("Params"))
                    {
                        Params.Add(xmlNode.Attributes[i].Name.Substring(6), xmlNode.Attributes[i].Value);
                    }
                    else {
                        // Fallback: Type.GetField finds a public field whose name matches the
                        // attribute exactly. Only int, string (URL-unescaped), float and double
                        // fields are set; bool and other field types are ignored, and a value that
                        // fails to parse leaves the field unchanged.
                        System.Reflection.FieldInfo fi = this.GetType().GetField(xmlNode.Attributes[i].Name);
                        string sV = xmlNode.Attributes[i].Value;
                        if (fi != null)
                        {
                            try
                            {
                                if (fi.FieldType == typeof(int))
                                {
                                    fi.SetValue(this, int.Parse(sV));
                                }
                                else if (fi.FieldType == typeof(string))
                                {
                                    fi.SetValue(this, WWW.UnEscapeURL(sV, System.Text.Encoding.UTF8));
                                }
                                else if (fi.FieldType == typeof(float))
                                {
                                    fi.SetValue(this, float.Parse(sV));
                                }
                                else if (fi.FieldType == typeof(double))
                                {
                                    fi.SetValue(this, double.Parse(sV));
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    break;
			}
		}
        // A node with no id attribute gets a generated one, so after this line id is never empty.
        if (id.Length == 0)
        {
            id = GetNewID();
        }
		//==============================
        if (SystemConfigInfo.appMode == ApplicationMode.Pano)
        {
            if (Type == NodeType.Text || Type == NodeType.ButtonText)
            {
                content.text = src;
            }
        }
        else if (Type == NodeType.Text || Type == NodeType.ButtonText)
        {
			content.text = Title;
		}
		// Without a style attribute, style stays null.
		if(StyleText.Length > 0)
		{
			ParseStyle();
		}
	}

	/// <summary>
	/// StyleText is a comma list of key:value pairs. A pair without a colon or with an empty value
	/// is skipped, keys are matched with case, and unknown keys are ignored. For "size:14,bold" the
	/// font size becomes 14 and "bold" is dropped; a size that is not an integer throws.
	/// </summary>
	void ParseStyle()
	{
		string[] styleSplits = StyleText.Split(',');
		style = new GUIStyle();
		string[] a;

		for(int i=0; i<styleSplits.Length; i++)
		{
			a = styleSplits[i].Split(':');
			if(a.Length == 1 || a[1].Length == 0)
			{
				continue;	
			}
			switch(a[0])
			{
			case "color":
				style.normal.textColor = CCommon.GetHex16Color(a[1]);
				break;
			case  "size":
				style.fontSize = int.Parse(a[1]);
				break;
			}
		}
	}

    /// <summary>
    /// All four values are scaled and the offset is then added to the position only. For rect (10,
    /// 20, 100, 50), offset (5, 5) and scale 2, the result is (25, 45, 200, 100).
    /// </summary>
    public Rect MultipleRect(float offX, float offY,float fScale)
    {
        return new Rect(rect.x * fScale + offX, rect.y * fScale + offY , rect.width * fScale, rect.height * fScale);
    }

	public bool isInOnClikToPano(string sPanoID)
	{
		// OnClick is lowered before the comparison but sPanoID is not, so for "pano`12" only the
		// exact id "12" matches.
		return OnClick.ToLower() == ("pano`" + sPanoID);
	}

	/// <summary>
	/// Once-only flag for LoadImage; DoOnClicked clears it so that a swapped picture can load
	/// again.
	/// </summary>
	bool isStartLoadImage = false;
    /// <summary>
    /// Uses the loader shared through SystemConfigInfo. Nothing starts while that loader does not
    /// report IsLoadedOk, and a call made then leaves the flag unset, so a later call can try
    /// again. Both handlers stay subscribed until a callback finds the loader in the loaded state.
    /// </summary>
    public void LoadImage()
    {
        if (isStartLoadImage)
        {
            return;
        }

		if(!SystemConfigInfo.loader.IsLoadedOk())
        {
            return;
        }
        isStartLoadImage = true;
        SystemConfigInfo.loader.OnLoadOk += LoadImageOK;
        SystemConfigInfo.loader.OnLoadError += LoadImageError;
        SystemConfigInfo.loader.Load(src, true, false);
        
    }
    /// <summary>
    /// Ignores callbacks made while the loader does not report IsLoadedOk, keeping its
    /// subscriptions; otherwise it unsubscribes both handlers and takes the loader's image as this
    /// node's picture. content must already exist, which XMLToInfo ensures except in its early
    /// returns.
    /// </summary>
    private void LoadImageOK(MyLoader curLoader)
    {
        if(!SystemConfigInfo.loader.IsLoadedOk())
        {
            return;
        }
        SystemConfigInfo.loader.OnLoadOk -= LoadImageOK;
        SystemConfigInfo.loader.OnLoadError -= LoadImageError;
        content.image = SystemConfigInfo.loader.image;
    }
    /// <summary>
    /// Unsubscribes without setting an image. isStartLoadImage stays true, so LoadImage does not
    /// retry until DoOnClicked clears the flag.
    /// </summary>
    private void LoadImageError(MyLoader curLoader)
    {
        if (!SystemConfigInfo.loader.IsLoadedOk())
        {
            return;
        }
        SystemConfigInfo.loader.OnLoadOk -= LoadImageOK;
        SystemConfigInfo.loader.OnLoadError -= LoadImageError;
    }

	#region  Click me Event
	/// <summary>
	/// The MotionType decides the link action: 5 runs LinkTo, or LinkTo2 when it is set and the
	/// toggle is on, as a script; 1 opens the detail window with LinkTo resolved as a path; 2 opens
	/// LinkTo as a URL. Other values do nothing with the link. The Pic1 swap below happens for
	/// every MotionType.
	/// </summary>
	public void DoOnClicked()
	{
        if (MotionType == 5)
        {
            if (LinkTo2.Length > 0)
            {
                if (onClickToggle)
                {
                    SystemConfigInfo.guiApp.DoScript(LinkTo2,this);
                }
                else
                {
                    SystemConfigInfo.guiApp.DoScript(LinkTo,this);
                }
            }
            else
            {
                SystemConfigInfo.guiApp.DoScript(LinkTo,this);
            }
        }else if(MotionType == 1)
        {
            string sHtmlPath = CCommon.ResolvePath(LinkTo, SystemConfigInfo.xmlFile.FileBasePath);
            SystemConfigInfo.detailMC.ShowWindow(new string[] { string.Empty, Title, sHtmlPath, Desc });
        }
        else if (MotionType == 2)
        {
            Application.OpenURL(LinkTo);
        }

        // Clearing content.image and the once-only flag lets the swapped picture load again.
        if (Pic1.Length > 0)
        {
            if (onClickToggle)
            {
                src = Pic1;
            }
            else
            {
                src = Pic0;
            }
            content.image = null;
            isStartLoadImage = false;
        }
    }
	#endregion  

    #region info to html info to xml

    /// <summary>
    /// Writes only the id attribute, nothing else from the node.
    /// </summary>
    public string InfoToXMLString()
    {
        string result = "<node id=\""+id+"\"/>";
        
        return result;
    }
    #endregion

	//—————— on parse info from node or from xml ————————
    public void ParseClickEvent(string strOnClick)
    {
        // "pano`12" gives FunctionParams {"pano", "12"} and FunctionName "pano".
        FunctionParams = strOnClick.Split('`');
		FunctionName = FunctionParams[0];		
    } 

	public bool HasMaterialSrc()
	{
		// Only these four maps count; a node with only specular, glossiness, reflection or light
		// maps returns false.
		return ( diffuseMap.Length > 0  || normalMap.Length > 0  ||  opacityMap.Length > 0 || environmentMap.Length > 0);
	}

	/// <summary>
	/// Matching is case-sensitive, and any unlisted string gives 0. Several codes share numbers:
	/// "b4" and "b12" both give 12, "b10000" gives the same as "image", and "b800" the same as
	/// "text". "b301" passes isValidType but is not listed here, so it gives 0.
	/// </summary>
	public int GetTypeFromString(string str)
	{
		int type = 0;
		switch(str)
		{
		case "panoimage":
				type = 5;
				break;
		case "text":
				type = 1;//text
				break;
		case "image":
				type = 2;//image
				break;
		case "button":
				type = 4;
				break;
		case "list":
				type=6;
				break;
		case "map":
				type=7;
				break;
		case "sprite":
				type=8;
				break;
		case "b302":
				type=9;
				break;
		case "b303":
				type=10;
				break;
		case "b1":
				type=11;
				break;
		case "b4":
				type=12;
				break;
		case "b12":
				type=12;
				break;
		case "b5":
				type=13;
				break;
		case "b10000":
				type=2;
				break;
		case "b800":
				type=1;				
				break;
		}
		return type;
	}
	
}


/// <summary>
/// Holds one parse result: arrNodes lists accepted nodes in depth-first document order, arrFiles
/// lists the resources they refer to, and the stage fields hold the last node seen of each special
/// type.
/// </summary>
public class ParseApp
{
    public XmlDocument appDoc = null;

    public bool isAppDoc = false;       //解析成功, 标志是APP. XML文件.

    public ArrayList arrNodes = null;   //各种InCube Image and Text node类
    public ArrayList arrFiles = null;   //记录APP中所有引用的资源
	
    public XmlDocument xmlDoc = null;       //原始XML 文件 XMLDocument对象

    public int appWidth = 1;        //当前APP的宽度
    public int appHeight = 1;       //当前APP的高度

	/// <summary>
	/// Each of these three holds the last node of its type met during the walk, so a later node of
	/// the same type replaces an earlier one.
	/// </summary>
	public NodeInfo Node3DFile = null;
	public NodeInfo NodeStage3D = null;
	public NodeInfo NodeStage2D = null;
	
	/// <summary>
	/// Maps "ParentXMLID_Name_Surface_SubType" to a picture path. For example, parentid "m1", name
	/// "body", ParamsSurface "2" and subtype 0 give the key "m1_body_2_0".
	/// </summary>
	public Hashtable htMeshPic = new Hashtable();

	public ParseApp()
	{
	}

	/// <summary>
	/// Resets the collections and stage nodes but leaves xmlDoc, appDoc, isAppDoc and the app size
	/// unchanged.
	/// </summary>
	public void Clear()
	{
		htMeshPic = new Hashtable();
        arrNodes = new ArrayList();
        arrFiles = new ArrayList();
		Node3DFile = null;
		NodeStage3D = null;
		NodeStage2D = null;		
	}
    /// <summary>
    /// The node lists and htMeshPic are reset before validation, so a rejected document leaves them
    /// empty. The three stage fields are not reset here and keep any earlier values unless this
    /// parse replaces them; Clear resets them.
    /// </summary>
    public void ParseString(XmlDocument _xmlDoc)
    {
        xmlDoc = _xmlDoc;
		htMeshPic = new Hashtable();
        bool IsValidAppFile = false;
        isAppDoc = false;

        appDoc = xmlDoc;
        
        // The root is the first child of the root element, while the width and height come from the
        // root element itself. A missing or non-integer size marks the document as not an app and
        // stops the parse.
        XmlNode rootnode = appDoc.DocumentElement.FirstChild;     //Root App file
       
        arrNodes = new ArrayList();      //各种InCube Image and Text node类
        arrFiles = new ArrayList();      //记录APP中所有引用的资源
      
        try
        {
            XmlNode tNode = xmlDoc.DocumentElement;             //Root element

            // A missing attribute throws a null reference and a non-integer value a format error;
            // both land in the catch below.
            appWidth = int.Parse(tNode.Attributes["width"].Value);
            appHeight = int.Parse(tNode.Attributes["height"].Value);
            
            IsValidAppFile = true;                           //IS InCube APP
            isAppDoc = true;
        }
        catch
        {
            IsValidAppFile = false;
            isAppDoc = false;
        }
        if (!IsValidAppFile)
        {
            return;
        }

        XmlNode curNode;
        // Top-level nodes are parsed with no parent; each one recurses into its own children.
        for (int idx = 0; idx < rootnode.ChildNodes.Count; idx++)
        {
            curNode = rootnode.ChildNodes.Item(idx);

            ParseNodes(curNode, null);
        }
    }
     
    

    /// <summary>
    /// Recursive, depth-first. Names starting with "#" are text, comment or whitespace nodes and
    /// are skipped. Every other child must carry a type attribute, or the read below throws. When
    /// the type is not accepted, no NodeInfo is made and n stays null, so the element's children
    /// are parsed as if they had no parent.
    /// </summary>
    public void ParseNodes(XmlNode CurXmlNode, NodeInfo pNode)           // CurNode == xml.Stages[0]
    {
        if(CurXmlNode.Name.StartsWith("#"))
        {
            return;
        }
        string sType = CurXmlNode.Attributes["type"].Value;
        NodeInfo n = null;
        if (isValidType(sType))            //必须是合法的类型才要
        {
            n = new NodeInfo(CurXmlNode, pNode);
			// A node whose Type came out as None but is not deleted is neither listed nor attached
			// to its parent, yet its children are still parsed with it as their parent.
			if(n.Type != NodeType.None)
			{
	            arrNodes.Add(n);                                //把合法的节点,加入列表
	            // Paths are rewritten only after the node is listed, so arrNodes and arrFiles are
	            // built in the same order.
	            ParseNodesPic(n);

                if (pNode != null)
                {
                    pNode.SubNodes.Add(n);
                }

			    if (n.Type == NodeType.DaeFile)
                {
                    Node3DFile = n;
                }

                else if (n.Type == NodeType.Stage2D)
                {
                    NodeStage2D = n;
                }
                else if (n.Type == NodeType.Stage3D)
                {
                    NodeStage3D = n;
                }
			}
			else if (n.IsDeleted && pNode != null)
			{
				// Listed under its parent all the same, so that UpdateMeshMaterial removes its mesh.
				pNode.SubNodes.Add(n);
			}
            // The children of a deleted node are not parsed at all.
            if (n.IsDeleted)
            {
                return;
            }
        }else
        {
			//不是合法类型的
			Debug.Log("not in type:" + sType);			
        }

        XmlNodeList n2 = CurXmlNode.ChildNodes;         //下一级
        if (n2 == null || n2.Count == 0)
        {
            return;
        }

        for (int i = 0; i < n2.Count; i++)
        {
            ParseNodes(n2.Item(i), n);
        }
    }

    /// <summary>
    /// Each picture or map path with an accepted extension is replaced by its resolved path and
    /// recorded in arrFiles together with this node; a path with any other extension is left as
    /// written and not recorded. Pic0 is also copied into src, and a Pic0 on a DaeFile node is
    /// recorded as a text resource rather than an image.
    /// </summary>
    public void ParseNodesPic(NodeInfo n)         // CurNode == xml.Stages[0] -- n.Stages[0].pc
    {
        //图片引用数据
      //以下是检查，图片文件是不是合法文件类型，bmp,jpg,png
        string strTypePic = string.Empty;
        IDAndSrc ExistingResource;
        if (n.Pic0.Length > 0)
        {
            if (isValidFileType(n.Pic0))
            {
                    strTypePic = GetAfterPackagePath(n.Pic0);
                    n.Pic0 = strTypePic;
                    n.src = n.Pic0;
                    ExistingResource = new IDAndSrc();
                    if (n.Type == NodeType.DaeFile)
                    {
                        //assetbundle res
                        ExistingResource.IsImage = false;
                        ExistingResource.IsText = true;
                    }
                    else
                    {
                        //image res
                        ExistingResource.IsImage = true;
                        ExistingResource.IsText = false;
                    }
                    ExistingResource.src = strTypePic;
                    ExistingResource.node = n;
                    arrFiles.Add(ExistingResource);
            }
            
        }

        // A MeshPicType node with a Pic0 must carry a ParamsSurface attribute holding an integer.
        // Only surfaces of 0 or more are stored, and a repeated key keeps the last path.
        if (n.Pic0.Length > 0 && n.Type == NodeType.MeshPicType && int.Parse (n.Params["Surface"].ToString()) >-1)
        {
            //mesh pic type
            if (isValidFileType(n.Pic0))
            {
                strTypePic = GetAfterPackagePath(n.Pic0);
            }
            else
            {
                strTypePic = n.Pic0;
            }
            htMeshPic[n.ParentXMLID + "_" + n.Name + "_" + n.Params["Surface"].ToString() + "_"+n.SubType.ToString()] = strTypePic;
        }

        // A Pic1 ending in a slash or backslash names a folder and is skipped.
        if (n.Pic1.Length > 0 && !n.Pic1.EndsWith("/") && !n.Pic1.EndsWith("\\"))
        {
            if (isValidFileType(n.Pic1))
            {
                strTypePic = GetAfterPackagePath(n.Pic1);
                n.Pic1 = strTypePic;
                ExistingResource = new IDAndSrc();
                ExistingResource.IsImage = true;
                ExistingResource.IsText = false;
                ExistingResource.src = strTypePic;
                ExistingResource.node = n;
                arrFiles.Add(ExistingResource);
            }
        }
        
        if (n.Pic2.Length > 0)
        {
            if (isValidFileType(n.Pic2))
            {
                    strTypePic = GetAfterPackagePath(n.Pic2);
                    n.Pic2 = strTypePic;
                    ExistingResource = new IDAndSrc();
                    ExistingResource.IsImage = true;
                    ExistingResource.IsText = false;
                    ExistingResource.src = strTypePic;
                    ExistingResource.node = n;
                    arrFiles.Add(ExistingResource);
            }
            
        }

        if (n.diffuseMap.Length > 0)
        {
            if (isValidFileType(n.diffuseMap))
            {
                strTypePic = GetAfterPackagePath(n.diffuseMap);
                n.diffuseMap = strTypePic;
                ExistingResource = new IDAndSrc();
                ExistingResource.IsImage = true;
                ExistingResource.IsText = false;
                ExistingResource.src = strTypePic;
                ExistingResource.node = n;
                arrFiles.Add(ExistingResource);
            }
        }
        if (n.normalMap.Length > 0)
        {
            if (isValidFileType(n.normalMap))
            {
                strTypePic = GetAfterPackagePath(n.normalMap);
                n.normalMap = strTypePic;
                ExistingResource = new IDAndSrc();
                ExistingResource.IsImage = true;
                ExistingResource.IsText = false;
                ExistingResource.src = strTypePic;
                ExistingResource.node = n;
                arrFiles.Add(ExistingResource);
            }
        }
        if (n.specularMap.Length > 0)
        {
            if (isValidFileType(n.specularMap))
            {
                strTypePic = GetAfterPackagePath(n.specularMap);
                n.specularMap = strTypePic;
                ExistingResource = new IDAndSrc();
                ExistingResource.IsImage = true;
                ExistingResource.IsText = false;
                ExistingResource.src = strTypePic;
                ExistingResource.node = n;
                arrFiles.Add(ExistingResource);
            }
        }


        if (n.opacityMap.Length > 0)
        {
            if (isValidFileType(n.opacityMap))
            {
                strTypePic = GetAfterPackagePath(n.opacityMap);
                n.opacityMap = strTypePic;
                ExistingResource = new IDAndSrc();
                ExistingResource.IsImage = true;
                ExistingResource.IsText = false;
                ExistingResource.src = strTypePic;
                ExistingResource.node = n;
                arrFiles.Add(ExistingResource);
            }
        }

        if (n.environmentMap.Length > 0)
        {          
            // The environment map may be a comma list of faces, each resolved and recorded on its
            // own.
            n.environmentMap = GetSix6File(n.environmentMap, arrFiles);
        }

        // Link strings can hold picture paths, so they are rewritten by the same rules.
        if (n.LinkTo.Length > 0)
        {
            n.LinkTo = ChangeLinkUrlForPackage(n.LinkTo);
        }
        if (n.LinkTo2.Length > 0)
        {
            n.LinkTo2 = ChangeLinkUrlForPackage(n.LinkTo2);
        }

        if (n.LinkToIni.Length > 0)
        {
            n.LinkToIni = ChangeLinkUrlForPackage(n.LinkToIni);
        }
    }

    /// <summary>
    /// Entries are separated by "|" and their parts by backticks. Where the second part is
    /// "picchange", the third part is resolved; a single-part entry is resolved when it looks like
    /// a path: longer than 3 characters, with a dot after index 1, and a drive colon at index 1 or
    /// a slash. For "a`picchange`img/x.png|other" only "img/x.png" is replaced. Entries with
    /// exactly two parts are never changed, and files recorded here have no node.
    /// </summary>
    private string ChangeLinkUrlForPackage(string propValue)
    {
        string[] linkSplits = propValue.Split('|');                 //LinkTo="..`627`213`800`800|btna`ZhenduanShuju`OpenLinkUser`500`400|btnb`ZhenduanShuju`JumpToImg1`500`400"
        string[] splits;
        string srcPath = String.Empty;
        bool isPic = false;
        string srcPath2 = String.Empty;
        for (int i = 0; i < linkSplits.Length; i++)                   
        {
            splits = linkSplits[i].Split('`');

            if (splits.Length > 2)
            {
                if (splits[1].ToLower() == "picchange" && splits[2].Length > 0)
                {
                    if (isValidFileType(splits[2]))
                    {
                        srcPath = GetAfterPackagePath(splits[2]);
                        splits[2] = srcPath;
                        IDAndSrc ExistingResource = new IDAndSrc();
                        ExistingResource.IsImage = true;
                        ExistingResource.IsText = false;
                        ExistingResource.src = srcPath;
                        arrFiles.Add(ExistingResource);
                        isPic = true;
                    }
                }
            }
            else if (splits.Length == 1)
            {
                srcPath2 = splits[0];
                if (srcPath2.Length > 3 && srcPath2.IndexOf(".") > 1)
                {
                    if (srcPath2.Substring(1, 1) == ":" || srcPath2.IndexOf("/") > -1 || srcPath2.IndexOf("\\") > -1)
                    {
                        if (isValidFileType(srcPath2))
                        {
                            srcPath2 = GetAfterPackagePath(srcPath2);
                            splits[0] = srcPath2;
                            IDAndSrc ExistingResource = new IDAndSrc();
                            ExistingResource.IsImage = true;
                            ExistingResource.IsText = false;
                            ExistingResource.src = srcPath2;
                            arrFiles.Add(ExistingResource);
                            isPic = true;
                        }
                    }
                }
            }
          

            // Once any entry has been changed, every later entry is joined again too; an unchanged
            // entry rejoins to the same text.
            if(isPic)
            {
                linkSplits[i] = CCommon.StringConcat(splits, "`");
            }
        }

        if (isPic)
        {
            return CCommon.StringConcat(linkSplits, "|");
        }else
        {
            return propValue;
        }
    }

    #region 从APP ．XML 里读写IDandsrc所需的资源

    /// <summary>
    /// Keeps only the file name after the last slash or backslash and resolves it against the XML
    /// file's base path. "C:\pics\a.png" becomes "a.png" resolved, and a name with no separator is
    /// used whole, since Max(-1, -1) + 1 = 0. http and https paths are returned unchanged once a
    /// leading "/" has been stripped.
    /// </summary>
    private string GetAfterPackagePath(string inXMLPath)           //----XML 取得的是文件名， 真正的文件必须是绝对路径的规则
    {
        if (inXMLPath.Length == 0)
        {
            return string.Empty;
        }
        if (inXMLPath.StartsWith("/"))
        {
            inXMLPath = inXMLPath.Substring(1);
        }
        if (inXMLPath.StartsWith("http:") || inXMLPath.StartsWith("https:"))
        {
            return inXMLPath;
        }
        int i = 0; int j = 0;
        i = inXMLPath.LastIndexOf("\\");
        j = inXMLPath.LastIndexOf("/");
        return CCommon.ResolvePath(inXMLPath.Substring(Mathf.Max(i, j) + 1), SystemConfigInfo.xmlFile.FileBasePath);
    }

	//在DAE 里按名称MESH的名字找NodeInfo
	public NodeInfo Get3DNodeInfoFromName(string s)
	{
		// With no project parsed there is no node to find.
		if(Node3DFile == null)
		{
			return null;
		}
		// Searches only the direct children of the DAE node, then the node itself; the first name
		// that matches wins.
		for(int i=0; i<Node3DFile.SubNodes.Count; i++)
		{
			if(((NodeInfo)Node3DFile.SubNodes[i]).Name == s)
			{
				return (NodeInfo)Node3DFile.SubNodes[i];
			}
		}
		if(Node3DFile.Name == s)
		{
			return Node3DFile;
		}
		return null;
	}

    //按照ID和GUID找NodeInfo,输入的var name="ID[GUID]"
    public NodeInfo GetNodeInfoFromIDOrGuid(string s)
    {
        // "12[abc]" splits into ID "12" and GUID "abc", and "12[]" gives an empty GUID. Without a
        // bracket both parts stay empty, so the test matches the first node whose GUID is empty.
        int i = s.IndexOf("[");

        string sID = string.Empty;
        string sGuid = string.Empty;

        if (i > -1)
        {
            sID = s.Substring(0, i);

            sGuid = s.Substring(i + 1);

            if (sGuid.Length > 1)
            {
                sGuid = sGuid.Substring(0, sGuid.Length - 1);
            }else
            {
                sGuid = string.Empty;
            }
        }


        NodeInfo n;
        // Either match is enough, and the first node in arrNodes order wins.
        for(int j=0; j<arrNodes.Count; j++)
        {
            n = (NodeInfo)arrNodes[j];
            if (n.ID.ToString() == sID || n.GUID == sGuid)
            {
                return n;
            }
        }
        return null;
    }
 
    /// <summary>
    /// Each comma-separated part is resolved and recorded in arrFiles when its extension is
    /// accepted, or kept as written otherwise; the parts are then joined again with commas. For
    /// "a.jpg,b.tga", "a.jpg" is resolved and "b.tga" is left as is.
    /// </summary>
    private string GetSix6File(string strFiles, ArrayList arr)
    {
        string[] arrStr = strFiles.Split(',');
        string result = string.Empty;            //用于返回六面体CubeMap 相对路径，这样在TXT和MAT 里AWEMaterialUnifiedAdv才会工作.因为是由CCommon去取,
        string tNew = string.Empty;
        for (int i = 0; i < arrStr.Length; i++)
        {
            if (isValidFileType(arrStr[i]))
            {
                tNew = GetAfterPackagePath(arrStr[i]);
                IDAndSrc IDSrc = new IDAndSrc();
                IDSrc.IsImage = true;
                IDSrc.IsText = false;
                IDSrc.src = tNew;
                arrFiles.Add(IDSrc);
            }
            else
            {
                tNew = arrStr[i];
            }
            result += (result.Length > 0 ? "," : string.Empty) + tNew;
        }
        return result;
    }
    #endregion
    public bool isColor(string s)
    {
        // True for a string such as "0xFF00FF" that starts with "0x" and contains no dot.
        return (s.StartsWith("0x") && s.IndexOf(".") < 0);
    }

    public bool isValidFileType(string filePath)
    {
        //合法的文件类型才需要
        string t = Path.GetExtension(filePath).ToLower();
        // The extension is lowered first, so "Photo.JPG" is accepted. XML and DAE files pass here
        // as well as the three image types.
        return t.Length > 0 &&  (t == ".jpg" || t == ".png" || t == ".bmp" || t==".dae" || t == ".xml");
    }

    //合法的类型才需要
    string[] arrValidTypes = new string[] { "b301", "b302", "b303","b10000","b800","b1", "b4", "b12","b5" };
    /// <summary>
    /// Matching is exact and case-sensitive, so names such as "image" that GetTypeFromString
    /// understands are rejected here; only these codes produce a NodeInfo.
    /// </summary>
    private bool isValidType(string sType)              //节点类型  b0xxx  -::Params: LinkTo(Name.jpg` link_url OR . );Title;Page<<===b1 text  
    {
        bool bValid = false;
        for (int i = 0; i < arrValidTypes.Length; i++)
        {
            if (sType == arrValidTypes[i])
            {
                return true;       //has contains the arr
            }
        }
        return bValid;
    }
}
