/*
 * Parses a pano XML document into a flat list of node objects and draws them each frame with
 * Unity's immediate-mode GUI while the app is in pano mode. After the host calls
 * LoadPanoXMLDirectionOk, ParseXML walks the root's children recursively, recording each element
 * and, for image-bearing nodes, a file entry tagged with its top-level id. ChangePano then picks
 * the files for one pano plus those with an empty id, hands them to a batch loader and shows the
 * load bar. Update polls that loader until it finishes, which unlocks CheckSrc texture lookups and
 * Clicked, and applies the pano's ini settings. OnGUI draws cube faces and 3D items, screen images
 * and text, a thumbnail strip, and a draggable, zoomable, fading mini-map whose fields TickTween
 * animates by name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;

/// <summary>
/// 解析界面XML定义文件,并自动创建相应对象;在Hierarchy的需有1个对象带有此脚本
/// </summary>
public class GUIFromXML : MonoBehaviour
{
    private XmlDocument xdoc;
    /// <summary>
    /// Parallel arrays: FindImageFromLib matches a key at index i (case-insensitively) and returns
    /// the texture at the same index, so the value array must be at least as long as the key array.
    /// </summary>
    public string[] LibTexture2DKey; //自带图片库KEY
    public Texture2D[] LibTexture2DValue; //自带图片库值
    /// <summary>
    /// Used for the empty buttons laid over drawn textures and for the thumbnail toggle and
    /// thumbnail buttons.
    /// </summary>
    public GUIStyle ImageStyle;
    public GUIStyle TextStyle;
    /// <summary>
    /// Nodes in pre-order depth-first document order, so a parent always precedes its children;
    /// OnGUI draws in this order, so later nodes appear on top.
    /// </summary>
    private ArrayList arrNodes = new ArrayList();

    #region 小地图

    /// <summary>
    /// Null until OnGUI first meets a Map node; the map size, scale and rect all derive from this
    /// node's rect, and ClearMemoeInfo resets it so the next Map node re-initialises the map.
    /// </summary>
    private NodeInfo mapNode;
    /// <summary>
    /// Animated by name through TickTween in ShowHideMap; while it differs from 1 it becomes the
    /// GUI alpha for the whole map.
    /// </summary>
    public float MapAlpha = 1;
    private Rect _mapRect;

    /// <summary>
    /// Screen rect of the map in GUI coordinates (origin top-left, y down).
    /// </summary>
    public Rect mapRect
    {
        get { return _mapRect; }
        set { _mapRect = value; }
    }

    /// <summary>
    /// Rect is a value type, so these setters write into the backing field directly; assigning
    /// through mapRect would change only a copy. ChangeMapPosition cancels tweens under these
    /// property names.
    /// </summary>
    public float mapRectLeft
    {
        get { return mapRect.x; }
        set { _mapRect.x = value; }
    }

    public float mapRectTop
    {
        get { return mapRect.y; }
        set { _mapRect.y = value; }
    }

    private float _mapRectScale = 1;

    public float mapRectScale
    {
        get { return _mapRectScale; }
        set
        {
            // Only a changed value triggers the resize, so setting the same scale leaves the rect
            // untouched.
            if (value != _mapRectScale)
            {
                if (value < MinMapScale)
                    _mapRectScale = MinMapScale;
                else if (value > MaxMapScale)
                    _mapRectScale = MaxMapScale;
                else
                    _mapRectScale = value;
                // Size is recomputed from the map node's original rect, not the current one, so
                // repeated zooms do not compound. Example: node 200x100, rect at (10,10) 200x100,
                // new scale 1.5 gives 300x150, dx -50, dy -25, rect at (-40,-15), keeping the
                // centre at (110,60).
                float width = mapNode.rect.width*_mapRectScale;
                float height = mapNode.rect.height*_mapRectScale;
                float dx = (_mapRect.width - width)/2;
                float dy = (_mapRect.height - height)/2;
                _mapRect.width = width;
                _mapRect.height = height;
                _mapRect.x += dx;
                _mapRect.y += dy;
            }
        }
    }

    /// <summary>
    /// Bounds applied by the mapRectScale setter.
    /// </summary>
    public float MaxMapScale = 10;
    public float MinMapScale = 0.2f;

    #endregion

    #region 全景图相关

    private NodeInfo panoNode;
    /// <summary>
    /// Horizontal offset of the first thumbnail; the min and max bounds are recomputed by
    /// CreateThumbList on every frame the strip is open.
    /// </summary>
    public float LeftThumbMargin;
    public float minLeftThumbMargin;
    public float maxLeftThumbMargin;
    private string LoadPanoID = string.Empty; //当前将要加载的全景ID
    private bool bLoadPano = false;
    /// <summary>
    /// Set once a document has been received; Update only polls the loader after this.
    /// </summary>
    private bool bLoadPanoOk = false;
    /// <summary>
    /// False while one pano's files are loading; during that time CheckSrc returns false for
    /// non-library sources and Clicked ignores clicks.
    /// </summary>
    private bool bLoadOnePanoFilesOk = false;
    /// <summary>
    /// One entry per image-bearing node in the whole document, with the id of the top-level element
    /// it came from.
    /// </summary>
    private ArrayList arrFiles = new ArrayList();
    /// <summary>
    /// The subset of arrFiles for one pano, deduplicated by lower-cased source.
    /// </summary>
    private ArrayList arrCurPanoFiles = new ArrayList(); //当前pano中所有文件集合
    private string CurPanoID = string.Empty;
    private bool bShowThumbList = false;
    private LoaderBatch bLoader;
    /// <summary>
    /// Cube image sources seen while drawing, which RemoveCurPanoFiles evicts from the loader
    /// library.
    /// </summary>
    private ArrayList arrMemoCubeImage = new ArrayList();
    private static System.Collections.Generic.Dictionary<string, int> bp;
    #endregion

    void Start()
    {
        // Registers this component and a fresh parser so other code reaches them through
        // SystemConfigInfo.
        SystemConfigInfo.guiXML = this;
        SystemConfigInfo.parsePano = new ParsePano();
        SystemConfigInfo.CalcSize();
    }

    /// <summary>
    /// PANO网站动态加载完XML，需要调用此函数
    /// </summary>
    public void LoadPanoXMLDirectionOk()
    {
        // Scene objects of the previous document are cleared, and CurPanoID is emptied so
        // ChangePano treats the default id as a change even when it equals the old one.
        ClearAllPanoInfo();
        CurPanoID = string.Empty;
        bLoadPanoOk = true;
        if (SystemConfigInfo.parsePano.isPanoXML)
        {
            ParseXML();
        }
        ChangePano(SystemConfigInfo.parsePano.DefaultPanoID);
    }

    #region Pano相关
    private void LoadOnePanoFiles(string _LoadPanoID)
    {
        // Resets the done flag first so CheckSrc and Clicked block until the new batch finishes.
        LoadPanoID = _LoadPanoID;
        bLoadOnePanoFilesOk = false;
        GetCurCurPanoFiles(LoadPanoID);
        // One loader is created lazily and reused for every pano change.
        if (bLoader == null)
        {
            bLoader = new LoaderBatch();
        }
        bLoader.Load(arrCurPanoFiles);
        SystemConfigInfo.loadBar.LoadPecent = 0;
        SystemConfigInfo.loadBar.ShowLoad = true;
    }

    /// <summary>
    /// Called every frame by Update until the batch completes; because Update stops calling it once
    /// the flag is set, the pano's ini runs once per load.
    /// </summary>
    private void CheckLoadOnePanoFilesOk()
    {
        if (bLoader != null)
        {
            if (bLoader.IsLoadOk())
            {
                SystemConfigInfo.loadBar.ShowLoad = false;
                bLoadOnePanoFilesOk = true;
                if (panoNode != null && panoNode.ini.Length > 0)
                {
                    DoIni(panoNode);
                }
            }
            else
            {
                SystemConfigInfo.loadBar.LoadPecent = bLoader.GetLoadPercent();
            }
        }
    }

    /// <summary>
    /// 解析pano.xml
    /// </summary>
    private void ParseXML()
    {
        // Only the document's root element is walked, and each of its children becomes a top-level
        // node.
        XmlNode rootNode = SystemConfigInfo.parsePano.panoDoc.DocumentElement; //列出XML中的根,不然XML中的注释也得到
        // Without a root element the previous node lists stay in place.
        if (rootNode == null)
        {
            return;
        }
        // Fresh lists make a reparse replace the old nodes rather than append to them.
        arrNodes = new ArrayList();
        string sPanoID = string.Empty; //主景ID
        arrFiles = new ArrayList();
        XmlNode CurXmlNode;
        for (int i = 0; i < rootNode.ChildNodes.Count; i++)
        {
            CurXmlNode = rootNode.ChildNodes.Item(i);
            // A child without an id gets an empty id, and GetCurCurPanoFiles loads files with an
            // empty id for every pano.
            if (CurXmlNode.Attributes != null && CurXmlNode.Attributes["id"] != null)
            {
                sPanoID = CurXmlNode.Attributes["id"].Value;
            }
            else
            {
                sPanoID = string.Empty;
            }
            ParseNodes(CurXmlNode, null, sPanoID);
        }
    }

    private void ParseNodes(XmlNode CurXmlNode, NodeInfo pNode, string rootID)
    {
        // XmlNode names beginning with '#' are text, whitespace, comment and CDATA nodes, so only
        // elements become NodeInfo objects.
        if (CurXmlNode.Name.StartsWith("#")) //如果是空白换行这种情况
        {
            return;
        }
        NodeInfo n = new NodeInfo(CurXmlNode, pNode);
        arrNodes.Add(n);
        // Text nodes carry no image to fetch, so their src is not queued for loading.
        if (n.src.Length > 0 && n.Type != NodeType.Text && n.Type != NodeType.ButtonText)
        {
            IDAndSrc file = new IDAndSrc();
            file.RootID = rootID;
            file.src = n.src;
            file.node = n;
            file.LoadImage = false;
            arrFiles.Add(file);
        }
        if (pNode != null)
        {
            // Children are linked to their parent before recursing, so the tree and the flat list
            // are built in one pass.
            pNode.SubNodes.Add(n);
        }
        XmlNodeList childNodes = CurXmlNode.ChildNodes;
        if (childNodes == null || childNodes.Count == 0)
        {
            return;
        }
        for (int i = 0; i < childNodes.Count; i++)
        {
            ParseNodes(childNodes.Item(i), n, rootID);
        }
    }

    /// <summary>
    /// Forgets the parsed nodes and file lists; mapNode is cleared so the next Map node
    /// re-initialises the map rect.
    /// </summary>
    public void ClearMemoeInfo()
    {
        arrFiles = new ArrayList();
        arrCurPanoFiles = new ArrayList();
        arrNodes = new ArrayList();
        mapNode = null;
    }

    /// <summary>
    /// Each 3D subsystem is cleared only if registered, so this can run before they exist.
    /// </summary>
    public void ClearAllPanoInfo()
    {
        if (SystemConfigInfo.panoCube != null)
        {
            SystemConfigInfo.panoCube.Clear();
        }
        if (SystemConfigInfo.panoMouseCtrl != null)
        {
            SystemConfigInfo.panoMouseCtrl.Clear();
        }
        if (SystemConfigInfo.label3D != null)
        {
            SystemConfigInfo.label3D.Clear();
        }
        if (SystemConfigInfo.image3D != null)
        {
            SystemConfigInfo.image3D.Clear();
        }
        if (SystemConfigInfo.sprite3D != null)
        {
            SystemConfigInfo.sprite3D.Clear();
        }
        if (SystemConfigInfo.detailMC != null)
        {
            SystemConfigInfo.detailMC.HideWindow();
        }
    }

    /// <summary>
    /// Removes each remembered cube image from the loader library, then forgets the list.
    /// </summary>
    private void RemoveCurPanoFiles()
    {
        for (int ii = 0; ii < arrMemoCubeImage.Count; ii++)
        {
            SystemConfigInfo.loader.RemoveFromLib(arrMemoCubeImage[ii].ToString());
        }
        arrMemoCubeImage = new ArrayList();
    }

    /// <summary>
    /// Keeps files whose root id matches or is empty, deduplicated case-insensitively. Example:
    /// "A.jpg" under pano p1 and "a.jpg" with an empty id both match p1, but only the first is
    /// kept.
    /// </summary>
    public void GetCurCurPanoFiles(string sPanoID)
    {
        arrCurPanoFiles = new ArrayList();
        Hashtable ht = new Hashtable();
        for (int i = 0; i < arrFiles.Count; i++)
        {
            IDAndSrc file = (IDAndSrc)arrFiles[i];
            if (sPanoID == file.RootID || file.RootID == string.Empty)//只有相同ID才能加载进来
            {
                if (!ht.ContainsKey(file.src.ToLower()))
                {
                    arrCurPanoFiles.Add(file);
                    ht.Add(file.src.ToLower(),"1");
                }
            }
        }
        ht = null;
    }

    public void ChangePano(string newPanoID)
    {
        // Asking for the current pano again does nothing, so files are not reloaded.
        if (newPanoID != CurPanoID) //需要切换全景图	
        {
            // On the first change panoNode is still null, so the node of the outgoing pano is
            // looked up to hide it.
            if (panoNode == null)
            {
                 panoNode = GetNodeInfoFromID(CurPanoID);
            }
            if (panoNode != null)
            {
                panoNode.visible = false;
            }
            // An unknown id leaves panoNode null; its files are still requested, which then gives
            // only the empty-id files.
            panoNode = GetNodeInfoFromID(newPanoID);
            ClearAllPanoInfo();
            if (panoNode != null)
            {
                panoNode.visible = true;
            }
            LoadOnePanoFiles(newPanoID);
            // CurPanoID changes last, after the new load has started.
            CurPanoID = newPanoID;
        }
    }
    #endregion

    void Update()
    {
        if (SystemConfigInfo.appMode != ApplicationMode.Pano)
        {
            return;
        }
        if (bLoadPanoOk && !bLoadOnePanoFilesOk)
        {
            CheckLoadOnePanoFilesOk();
        }
    }

    /// <summary>
    /// Lower-cases the key and strips a "lib:" prefix before a linear search; on a miss it returns
    /// a new 2x2 texture, so callers never receive null and each miss creates another texture.
    /// </summary>
    private Texture2D FindImageFromLib(string key)
    {
        key = key.ToLower();
        if (key.StartsWith("lib:"))
        {
            key = key.Substring(4);
        }
        for (int i = 0; i < LibTexture2DKey.Length; i++)
        {
            if (LibTexture2DKey[i].ToLower() == key)
            {
                return LibTexture2DValue[i];
            }
        }
        return new Texture2D(2, 2);
    }

    /// <summary>
    /// Returns true only when the node already holds an image; the call that first assigns one
    /// returns false, so the item appears on the next frame. Library images bypass the loader, and
    /// an empty src never gets an image.
    /// </summary>
    public bool CheckSrc(NodeInfo subNode)
    {
        if (subNode.content.image == null)  //说明是第一次加载
        {
            if (subNode.src.ToLower().StartsWith("lib:"))
            {
                subNode.content.image = FindImageFromLib(subNode.src);
            }
            else if (subNode.src.Length > 0)
            {
                // Loaded images are fetched only after the current batch is complete.
                if (!bLoadOnePanoFilesOk)
                {
                    return false;
                }
                subNode.content.image = SystemConfigInfo.loader.GetTexture2DFromLib(subNode.src);
            }
        }
        else if (subNode.content != null)//已加载过了
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The incoming position is flipped against Screen.height into GUI's y-down space before
    /// testing against the map rect.
    /// </summary>
    public bool isInMapRegion(Vector2 pos)
    {
        pos.y = Screen.height - pos.y;
        return mapRect.Contains(pos);
    }

    /// <summary>
    /// Reached as the end callback "ShowHideMapImedita,0" of the fade-out; "1" shows the map and
    /// any other string hides it.
    /// </summary>
    public void ShowHideMapImedita(string s)
    {
        mapNode.visible = s == "1";
        // OnGUI skips a hidden map, so it no longer updates this.
        SystemConfigInfo.BShowMap = mapNode.visible;
    }

    /// <summary>
    /// A call during a running fade removes that tween and returns, leaving the alpha where it
    /// stopped.
    /// </summary>
    public void ShowHideMap()
    {
        if (mapNode == null)
        {
            return;
        }
        TickTweenObject o = TickTween.RemoveOneTweenObject(this, "MapAlpha");
        if (o != null)
        {
            return;
        }
        // Below the node's own alpha means hidden or fading, so it fades in over 30 frames;
        // otherwise it fades to 0 and the callback hides the map.
        if (MapAlpha < mapNode.alpha)
        {
            mapNode.visible = true;
            TickTween.AddOneTweenObject(this, "MapAlpha", mapNode.alpha, 30, -1, -1, string.Empty);
        }
        else
        {
            TickTween.AddOneTweenObject(this, "MapAlpha", 0, SystemConfigInfo.OnceTweenFrame, 1, 1, "ShowHideMapImedita,0");
        }
    }

    /// <summary>
    /// A pending position tween is cancelled and its remaining distance added, so a drag continues
    /// from where the tween was heading.
    /// </summary>
    public void ChangeMapPosition(Vector2 deltaPos)
    {
        TickTweenObject o = TickTween.RemoveOneTweenObject(this, "mapRectLeft");
        float deltaLeft = 0;
        if (o != null)
        {
            deltaLeft = o.toValue - mapRectLeft;
        }
        o = TickTween.RemoveOneTweenObject(this, "mapRectTop");
        float deltaTop = 0;
        if (o != null)
        {
            deltaTop = o.toValue - mapRectTop;
        }
        float x = mapRect.x + deltaPos.x + deltaLeft;
        // At least 50 px of the map stays on screen. Example: width 200 on an 800 px screen keeps
        // x within -150 to 750.
        if (x < -mapRect.width + 50)
        {
            x = -mapRect.width + 50;
        }
        else if (x > Screen.width - 50)
        {
            x = Screen.width - 50;
        }
        mapRectLeft = x;
        // deltaPos.y is subtracted because GUI y grows downward.
        float y = mapRect.y - deltaPos.y + deltaTop;
        if (y < -mapRect.height + 50)
        {
            y = -mapRect.height + 50;
        }
        else if (y > Screen.height - 50)
        {
            y = Screen.height - 50;
        }
        mapRectTop = y;
    }

    public void ChangeMapScale(float zoomDelta)
    {
        // Example: zoomDelta 10 adds 0.1 to the scale, then the setter clamps it.
        mapRectScale = mapRectScale + zoomDelta * 0.01f;
    }


    /// <summary>
    /// Two passes over the children: the first draws radar cones under the marker of the current
    /// pano, the second draws marker images and click buttons on top.
    /// </summary>
    public void CreateMap(NodeInfo n)
    {
        if (!n.visible)
        {
            return;
        }
        Color oldC = GUI.color;
        float colorScale = 1;
        if (MapAlpha != 1)
        {
            GUI.color = new Color(1, 1, 1, MapAlpha);
            // colorScale is the fade progress relative to the map's own alpha, so marker alphas
            // fade with the map. Example: map alpha 0.8, MapAlpha 0.4, marker alpha 0.6 gives 0.5
            // and a marker alpha of 0.3.
            if (mapNode.alpha == 0)
            {
                colorScale = 1;
            }
            else
            {
                colorScale = MapAlpha/mapNode.alpha;
            }
            if (colorScale > 1)
            {
                colorScale = 1;
            }
        }
        if (CheckSrc(n))
        {
            GUI.DrawTexture(mapRect, n.content.image);
        }
        NodeInfo subNode;
        Rect r;
        Color c;
        for (int i = 0; i < n.SubNodes.Count; i++)
        {
            subNode = (NodeInfo)n.SubNodes[i];
            c = GUI.color;
            if (subNode.alpha != 1)
            {
                GUI.color = new Color(1, 1, 1, subNode.alpha*colorScale);
            }
            if (subNode.isInOnClikToPano(CurPanoID))
            {
                r = subNode.MultipleRect(mapRectLeft, mapRectTop, mapRectScale);
                CreateRadar(subNode, r);
                GUI.color = new Color(1, 0.6f, 0.6f, GUI.color.a);
            }
            GUI.color = c;
        }
        for (int i = 0; i < n.SubNodes.Count; i++)
        {
            subNode = (NodeInfo)n.SubNodes[i];
            c = GUI.color;
            if (subNode.alpha != 1)
            {
                GUI.color = new Color(1, 1, 1, subNode.alpha * colorScale);
            }
            if (CheckSrc(subNode))
            {
                c = GUI.color;
                r = subNode.MultipleRect(mapRectLeft, mapRectTop, mapRectScale);
                GUI.DrawTexture(r, subNode.content.image, ScaleMode.ScaleToFit);
                // An empty button over the texture turns the image into a click target.
                if (GUI.Button(r, string.Empty, ImageStyle)) //如果点击的是按钮
                {
                    Clicked(subNode.id);
                }
                GUI.color = c;
            }
        }
        GUI.color = oldC;
    }

    public void ChangeThumbPosition(Vector2 deltaPos)
    {
        // A pending tween's remaining distance is kept so quick drags accumulate instead of
        // restarting.
        TickTweenObject o = TickTween.RemoveOneTweenObject(this, "LeftThumbMargin");
        float deltaLeft = 0;
        if (o != null)
        {
            deltaLeft = o.toValue - LeftThumbMargin;
        }
        float x = LeftThumbMargin + deltaPos.x + deltaLeft;
        if (x < minLeftThumbMargin)
        {
            x = minLeftThumbMargin;
        }
        else if (x > maxLeftThumbMargin)
        {
            x = maxLeftThumbMargin;
        }
        // Moves to the clamped target over OnceTweenFrame frames.
        TickTween.AddOneTweenObject(this, "LeftThumbMargin", x, SystemConfigInfo.OnceTweenFrame, -1, -1, string.Empty);
    }

    private void CreateThumbList(NodeInfo n)
    {
        Texture2D listBG = FindImageFromLib("bg");
        Texture2D btnListShow = FindImageFromLib("line3");
        // The toggle sits at the bottom edge when the strip is closed and moves up above the strip
        // when it is open.
        if (bShowThumbList)
        {
            GUI.DrawTexture(new Rect(0, Screen.height - SystemConfigInfo.TrumbListHeight,
                                     Screen.width, SystemConfigInfo.TrumbListHeight), listBG);
            bShowThumbList = GUI.Toggle(new Rect((Screen.width - listBG.width)/2, Screen.height - SystemConfigInfo.TrumbListHeight - 30, 50, 40),
                                        bShowThumbList, btnListShow,ImageStyle);
        }
        else
        {
            bShowThumbList = GUI.Toggle(new Rect((Screen.width - listBG.width)/2, Screen.height - 40, 50, 40),
                                        bShowThumbList, btnListShow,ImageStyle);
        }
        SystemConfigInfo.BShowThumb = bShowThumbList;
        NodeInfo subNode;
        Rect r;
        Color oldC = GUI.color;
        if (n.alpha != 1)
        {
            GUI.color = new Color(1, 1, 1, n.alpha);
        }
        if (bShowThumbList)
        {
            for (int i = 0; i < n.SubNodes.Count; i++)
            {
                subNode = (NodeInfo) n.SubNodes[i];
                // Thumbnail i sits at margin + space*(i+1) + width*i. Example: space 10, width 100
                // places i=0 at margin+10 and i=2 at margin+230.
                r =
                    new Rect(
                        LeftThumbMargin + SystemConfigInfo.OneTrumbListSpace*(i + 1) +
                        i*SystemConfigInfo.OneTrumbListWidth,
                        Screen.height - SystemConfigInfo.TrumbListHeight + 3,
                        SystemConfigInfo.OneTrumbListWidth,
                        SystemConfigInfo.OneTrumbListHeight);
                if (CheckSrc(subNode))
                {
                    Color oldC1 = GUI.color;
                    if (subNode.isInOnClikToPano(CurPanoID))
                    {
                        GUI.color = new Color(1, 0.6f, 0.6f, n.alpha);
                    }
                    if (GUI.Button(r, subNode.content, ImageStyle))
                    {
                        Clicked(subNode.id);
                    }
                    GUI.color = oldC1;
                }
            }
            if (n.SubNodes.Count > 0)
            {
                // The minimum margin lets the last thumbnail reach the right edge with 10 px to
                // spare. Example: 800 px screen, 10 thumbnails of 100 with space 10 gives
                // 800-1100-10 = -310; a strip that fits is capped at 0.
                minLeftThumbMargin = Screen.width - n.SubNodes.Count*
                                     (SystemConfigInfo.OneTrumbListWidth + SystemConfigInfo.OneTrumbListSpace) -
                                     10;
                if (minLeftThumbMargin > 0)
                {
                    minLeftThumbMargin = 0;
                }
                // Allows a small drag past the left edge.
                maxLeftThumbMargin = SystemConfigInfo.OneTrumbListSpace*2;
            }
            else
            {
                minLeftThumbMargin = 0;
                maxLeftThumbMargin = 0;
            }
        }
        GUI.color = oldC;
    }

    private void CreatePanoCube(NodeInfo n)
    {
        // Children are only created after the face texture is ready; subtype selects the cube
        // face.
        if (CheckSrc(n))
        {
            SystemConfigInfo.panoCube.UpdateTexture(n.subtype, n.content.image);
            NodeInfo subNode;
            for (int i = 0; i < n.SubNodes.Count; i++)
            {
                subNode = (NodeInfo)n.SubNodes[i];
                switch (subNode.Type)
                {
                    case NodeType.Text:
                        if (subNode.visible)
                        {
                            SystemConfigInfo.label3D.CreateItem(subNode);
                        }
                        break;
                    case NodeType.Sprite:
                        if (subNode.visible && CheckSrc(subNode))
                        {
                            SystemConfigInfo.sprite3D.CreateItem(subNode);
                        }
                        break;
                    case NodeType.ButtonImage:
                    case NodeType.Image:
                        if (subNode.visible && CheckSrc(subNode))
                        {
                            SystemConfigInfo.image3D.CreateItem(subNode);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Draws a view cone whose width grows with the camera's field of view, rotated by the camera
    /// yaw plus an offset taken from the node's ini.
    /// </summary>
    private void CreateRadar(NodeInfo subNode, Rect subNodeRect)
    {
        if (textureRadar == null)
        {
            textureRadar = FindImageFromLib("radar");
        }
        if (textureRadar == null)
        {
            return;
        }
        // Example: a 100 px radar texture at fov 60 gives 30+60 = 90 px wide.
        float townSize = 30 + textureRadar.width * SystemConfigInfo.mainCamera.fieldOfView / 100;
        Rect r = new Rect(subNodeRect.x + subNodeRect.width / 2 - townSize / 2,
            subNodeRect.y + subNodeRect.height / 2 - textureRadar.height, townSize, textureRadar.height);
        // The pivot is the rect's bottom centre, which sits on the marker's centre, so the cone
        // turns around the marker.
        Vector2 center = new Vector2(r.x+r.width/2,r.y+r.height);
        float f = 0;
        if (subNode.ini.Length > 0)
        {
            try
            {
                // An ini that does not parse as a number leaves the offset at 0.
                f = float.Parse(subNode.ini);
            }
            catch
            {
            }
        }
        float angle = SystemConfigInfo.mainCamera.transform.eulerAngles.y + f;
        GUIUtility.RotateAroundPivot(angle, center);
        GUI.DrawTexture(r, textureRadar);
        // The rotation is undone so later GUI drawing is not rotated.
        GUIUtility.RotateAroundPivot(-angle, center);
    }

    /// <summary>
    /// Cached after the first library lookup.
    /// </summary>
    private Texture2D textureRadar;

    void OnGUI()
    {
        if (SystemConfigInfo.appMode != ApplicationMode.Pano)
        {
            return;
        }
        if (arrNodes.Count == 0)
        {
            return;
        }
        NodeInfo n;
        Color oldC;
        for (int i = 0; i < arrNodes.Count; i++)
        {
            n = (NodeInfo) arrNodes[i];
            // Only top-level nodes and nodes whose ParentID equals the current pano are drawn, so
            // other panos' contents stay hidden.
            if (n.ParentNode == null || n.ParentID == CurPanoID) //只有跟节点或当前pano的ID才有效
            {
                if (!GetNodeVisible(n))
                {
                    continue;
                }
                switch (n.Type)
                {
                    case NodeType.CubeImage:
                        // Remembered once per source for RemoveCurPanoFiles.
                        if (!arrMemoCubeImage.Contains(n.src))
                        {
                            arrMemoCubeImage.Add(n.src);
                        }
                        CreatePanoCube(n);
                        break;
                    case NodeType.Image:
                        if (CheckSrc(n))
                        {
                            oldC = GUI.color;
                            if (n.alpha < 1)
                            {
                                GUI.color = new Color(1, 1, 1, n.alpha);
                            }
                            GUI.DrawTexture(n.rect, n.content.image);
                            if (n.OnClick.Length > 0)
                            {
                                if (GUI.Button(n.rect, string.Empty, ImageStyle))
                                {
                                    Clicked(n.id);
                                }
                            }
                            GUI.color = oldC;
                        }
                        break;
                    case NodeType.Text:
                        oldC = GUI.color;
                        if (n.alpha < 1)
                        {
                            GUI.color = new Color(1, 1, 1, n.alpha);
                        }
                        if (n.OnClick.Length == 0)
                        {
                            // A node without its own style falls back to TextStyle.
                            GUI.Label(n.rect, n.content.text, n.style != null ? n.style : TextStyle);
                        }
                        else
                        {
                            if (GUI.Button(n.rect, n.content, n.style != null ? n.style : TextStyle))
                            {
                                Clicked(n.id);
                            }
                        }
                        GUI.color = oldC;
                        break;
                    case NodeType.ButtonImage:
                        if (CheckSrc(n))
                        {
                            oldC = GUI.color;
                            if (n.alpha < 1)
                            {
                                GUI.color = new Color(1, 1, 1, n.alpha);
                            }
                            GUI.DrawTexture(n.rect, n.content.image);
                            if (GUI.Button(n.rect, string.Empty, ImageStyle)) //如果点击的是按钮
                            {
                                Clicked(n.id);
                            }
                            GUI.color = oldC;
                        }
                        break;
                    case NodeType.ButtonText:
                        oldC = GUI.color;
                        if (n.alpha < 1)
                        {
                            GUI.color = new Color(1, 1, 1, n.alpha);
                        }
                        if (GUI.Button(n.rect, n.content, n.style != null ? n.style : TextStyle)) //如果点击的是按钮
                        {
                            Clicked(n.id);
                        }
                        GUI.color = oldC;
                        break;
                    case NodeType.List:
                        CreateThumbList(n);
                        break;
                    case NodeType.Map:
                        // The map's rect, alpha and scale are set up only the first time a
                        // document's Map node is drawn.
                        if (mapNode == null)
                        {
                            // The map state is set only the first time a Map node is drawn, so
                            // drags, zoom and fades are not overwritten each frame.
                            _mapRect = new Rect(n.rect.x, n.rect.y, n.rect.width, n.rect.height);
                            mapNode = n;
                            MapAlpha = n.alpha;
                            mapRectLeft = n.rect.x;
                            mapRectTop = n.rect.y;
                            _mapRectScale = 1;
                        }
                        CreateMap(n);
                        // Mirrors visibility for other code; once the map is hidden CreateMap
                        // returns early.
                        SystemConfigInfo.BShowMap = n.visible;
                        break;
                }
            }
        }
    }
    /// <summary>
    /// 获取节点是否可见
    /// </summary>
    /// <param name="n"></param>
    /// <returns></returns>
    public bool GetNodeVisible(NodeInfo n)
    {
        // A node counts as visible only if it and every ancestor up to the root are visible.
        if (!n.visible)
        {
            return false;
        }
        while (n.ParentNode != null)
        {
            n = n.ParentNode;
            if (n == null)
            {
                break;
            }
            if (n != null)
             {
                if (!n.visible)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Linear search; with duplicate ids the first node in document order wins.
    /// </summary>
    private NodeInfo GetNodeInfoFromID(string NodeID)
    {
        NodeInfo n;
        for (int i = 0; i < arrNodes.Count; i++)
        {
            n = (NodeInfo)arrNodes[i];
            if (n.id == NodeID)
            {
                return n;
            }
        }
        return null;
    }

    public void Clicked(string NodeID)
    {
        // Clicks are dropped until the current pano's files have loaded.
        if (!bLoadOnePanoFilesOk)
        {
            return;
        }
        NodeInfo n = GetNodeInfoFromID(NodeID);
        // The node's FunctionParams are dispatched only when it has an OnClick.
        if (n.OnClick.Length > 0)
        {
            SystemConfigInfo.DoFunction(n.FunctionParams);
        }
    }

    /// <summary>
    /// Settings are separated by ';' and name from value by '`'. Example:
    /// "autorotation;rxy`30,10;fov`70" turns auto-rotation on, sets rotation (30,10) and sets fov
    /// 70. Unknown names are ignored.
    /// </summary>
    public void DoIni(NodeInfo node)
    {
        if (node.ini.Length == 0)
        {
            return;
        }
        string[] arrSetup = node.ini.Split(';');
        for (int i = 0; i < arrSetup.Length; i++)
        {
            if (arrSetup[i].Length == 0)
            {
                continue;
            }
            string[] arrParam = arrSetup[i].Split('`');
            switch (arrParam[0])
            {
                case "autorotation":
                    // A bare "autorotation" enables it; "autorotation`0" disables it.
                    SystemConfigInfo.panoMouseCtrl.AutoRotation = arrParam.Length == 1 ||  arrParam[1] == "1";
                    break;
                case "rxy":
                    string[] arr = arrParam[1].Split(',');
                    float rx = float.Parse(arr[0]);
                    // With a single number the second rotation value is 0.
                    float ry = arr.Length == 1 ? 0 : float.Parse(arr[1]);
                    SystemConfigInfo.panoMouseCtrl.UpdateRotationPosition(rx, ry);
                    break;
                case "fov":
                    SystemConfigInfo.mainCamera.fieldOfView = float.Parse(arrParam[1]);
                    break;
            }
        }
    }
}
