/*
 * Moves a Unity camera in one of two modes. In mode 0 it orbits the world origin: yaw x, pitch y
 * and distance are rebuilt into a rotation and a position in LateUpdate. In mode 1 it walks the
 * transform forward and back, turns it, and raises or lowers it in Update. The FingerGestures
 * handlers only set flags and deltas (OnTouch, OnPinch, dragDelta, zoomDelta), which the frame
 * methods read. Settings come from URL parameters, node parameters or a camera record, and each of
 * these ends in SetMode or ClearMotion. MoveTo sets targets that Update eases toward, one step per
 * frame, while normal input is skipped.
 */
using UnityEngine;
using System;
using System.Collections;

public class MouseOrbit : MonoBehaviour
{
    public float distance = 10.0f;

    /// <summary>
    /// Reference distance for orbit mode: pinch zoom is clamped relative to it, and GotoIniPosition
    /// restores distance from it. SetDistanceParams, SetParams and the MouseIniPosition node
    /// parameter set it.
    /// </summary>
    private float MemoDistance = 10.0f;

    /// <summary>
    /// 0 selects orbit and 1 selects walk. Callers write -1 or -2 here just before SetMode so that
    /// its same-mode check fails and the requested mode is applied again.
    /// </summary>
    public int mode= -1;
    public int iniMode;
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;

    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
    public float OneMouseWheelStep = 1f;

    public float walkSpeed = 2.0f;
    public float rotationSpeed = 2.0f;

    private Camera mainCamera;

    /// <summary>
    /// Orbit angles in degrees, always applied as Quaternion.Euler(y, x, 0): x is yaw around world
    /// up and y is pitch.
    /// </summary>
    private float x = 0.0f;
    private float y = 0.0f;

    //KeyMode 的初始视角
    private float KeyModeIniX = 0.0f;
    private float KeyModeIniY = 0.0f;
    private float KeyModeIniZ = 0.0f;

    private Vector3 moveDirection = Vector3.zero;

    private bool UseTouch = true;
    private bool OnMouseDown;
    private bool OnMouseUp;
    private bool OnMouseWheel;
    private bool OnTouchBegin;
    private bool OnTouch;
    private bool OnPinch;
    public bool AutoRotation;
    private bool isMoving;
    private bool moveUp;
    private bool moveDown;
    private bool btnMouseUp;
    private bool btnMouseDown;
    private bool keyMoveUp;
    private bool keyMoveDown;
    private bool HadEvent;
    private bool _MyEnabled;

    /// <summary>
    /// Parallel to arrValues: index i pairs a lowercase key with its default. SetParams applies the
    /// default only for iniMode and autorotation.
    /// </summary>
    string[] arrItems = new string[] { "distance", "iniMode", "xSpeed", "ySpeed", "yMinLimit", "yMaxLimit", "OneMouseWheelStep", "walkSpeed", "rotationSpeed", "autoRotation" };
    string[] arrValues = new string[] { "10", "0", "250", "120", "-20", "80", "1", "2", "2", "1" };

    /// <summary>
    /// Last pinch delta. It is only consumed while OnPinch is true, so a stale value after the
    /// pinch ends has no effect.
    /// </summary>
    private float zoomDelta;
    private CapsuleCollider cameraCollider;

    private bool MotionEnabled = true;
    private GUI2D gui;

    private string keyIniPosition = string.Empty;
    private string mouseIniPosition = string.Empty;

    private Vector3 mouseEluarVector3;
    private Vector3 keyPositionVector3;
    private Vector3 keyEluarVector3;


    /// <summary>
    /// The setter acts only on a real change. Disabling shrinks cameraCollider to 0.1 and
    /// unsubscribes the handlers; enabling subscribes them. Re-enabling does not restore the
    /// collider size; only SetDistanceParams or the KeyboardOneRate parameter set it again.
    /// cameraCollider must already be assigned by Start before this is set to false.
    /// </summary>
    public bool MyEnabled
    {
        set
        {
            if (_MyEnabled != value)
            {
                _MyEnabled = value;
                if (!_MyEnabled)
                {
                    //禁止流氓物体(其实就是沿着指针射线摄像机看去的东西) 还有就是禁止fps模式下撞到物体 有回弹效果
                    cameraCollider.radius = 0.1f;
                    cameraCollider.height = 0.1F;
                }

                if (_MyEnabled) { OnMyEnable(); }
                else { OnMyDisable(); }
            }
        }
        get { return _MyEnabled; }
    }

    private void OnMyEnable()
    {
        // HadEvent keeps the handlers from being added twice. Adding them twice would make every
        // gesture run its handler twice.
        if (UseTouch && !HadEvent)
        {
            HadEvent = true;
            FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
            FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
            FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;

            FingerGestures.OnPinchBegin += FingerGestures_OnPinchBegin;
            FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
            FingerGestures.OnPinchEnd += FingerGestures_OnPinchEnd;

            FingerGestures.OnTap += FingerGestures_OnTap;
        }
    }

    private void OnMyDisable()
    {
        if (UseTouch && HadEvent)
        {
            FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
            FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
            FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;

            FingerGestures.OnPinchBegin -= FingerGestures_OnPinchBegin;
            FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
            FingerGestures.OnPinchEnd -= FingerGestures_OnPinchEnd;

            FingerGestures.OnTap -= FingerGestures_OnTap;
            HadEvent = false;
        }
    }

    /// <summary>
    /// Casts a ray through the tapped point and looks up node info by the hit object's name. It
    /// fires the node's click unless the node's MotionType is the excluded BehaviorType value.
    /// </summary>
    private void FingerGestures_OnTap(Vector2 fingerPos, int fingerIndex)
    {
        if (!SystemConfigInfo.EnabledMove) { return; }
        if (SystemConfigInfo.appMode == ApplicationMode.DAE && !MotionEnabled) { return; }
        if (!MyEnabled) { return; }
        GameObject objHit = PickObject(fingerPos);
        if (objHit != null)
        {
            NodeInfo ni = SystemConfigInfo.parseApp.Get3DNodeInfoFromName(objHit.name);
            if (ni != null && ni.MotionType != BehaviorType.和摄像机位置无关的非运动型)
            {
                ni.DoOnClicked();
            }
        }
    }

    /// <summary>
    /// A pinch cancels any one-finger drag. Clearing dragFingerIndex lets the next drag-begin claim
    /// steering after the pinch.
    /// </summary>
    private void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        if (!SystemConfigInfo.EnabledMove) { return; }
        if (SystemConfigInfo.appMode == ApplicationMode.DAE && !MotionEnabled) { return; }
        OnPinch = true;
        OnTouch = false;
        dragFingerIndex = -1;
    }

    private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        // zoomDelta is nonzero only while a pinch was accepted. Moves from a pinch whose begin was
        // rejected by the guards zero it instead.
        if (OnPinch)
        {
            zoomDelta = delta;
        }
        else { zoomDelta = 0f; }
    }


    private void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        if (OnPinch)
        {
            OnPinch = false;
            OnTouch = false;
        }
        // Reset even when OnPinch was already false, so no finger keeps ownership of the drag
        // after a pinch.
        dragFingerIndex = -1;
    }

    #region FingerGestures_OnFingerDrag
    /// <summary>
    /// -1 means no finger owns the drag. Otherwise it holds the FingerGestures index of the finger
    /// whose deltas steer the camera.
    /// </summary>
    private int dragFingerIndex = -1;
    private int dragIndex;

    private Vector2 dragDelta = Vector2.zero;
    private Vector2 iniFingerPos;
    private Vector2 nowFingerPos;
    private Vector2 nowDragDelta;

    private void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        if (!SystemConfigInfo.EnabledMove) { return; }
        if (SystemConfigInfo.appMode == ApplicationMode.DAE && !MotionEnabled) { return; }
        // Only the first finger to start dragging steers; a second finger clears OnTouch so both
        // are ignored until the first lifts and a new drag begins.
        if (dragFingerIndex == -1)
        {
            OnTouch = true;
            dragFingerIndex = fingerIndex;
            dragDelta = new Vector2(0f, 0f);
        }
        else
        {
            //已经在接受其他手指移动了。没必要~~
            OnTouch = false;
            dragDelta = new Vector2(0f, 0f);
        }
        iniFingerPos = fingerPos;
    }

    private void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        // These two fields record moves from any finger. dragDelta is taken only from the owning
        // finger while OnTouch holds. It is not cleared on drag end, so its readers gate on
        // OnTouch.
        nowFingerPos = fingerPos;
        nowDragDelta = delta;
        if (fingerIndex == dragFingerIndex && OnTouch)
        {
            dragDelta = delta;
        }
    }

    private void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
    {
        //拖拽手指没了，结束移动，如果有其他手指继续拖拽，
        //需要重新开始该手指的拖拽状态
        if (fingerIndex == dragFingerIndex)
        {
            dragFingerIndex = -1;
            OnTouch = false;
        }
    }
    #endregion

    void Start()
    {
        // The camera is published to SystemConfigInfo because PickObject raycasts through
        // SystemConfigInfo.mainCamera, not through this instance.
        mainCamera = Camera.mainCamera;
        SystemConfigInfo.mainCamera = this.mainCamera;
        SystemConfigInfo.mouseCtrl = this;

        // The `as` cast leaves cameraCollider null unless the main camera carries a
        // CapsuleCollider. MyEnabled, ClearMotion, MoveTo and SetDistanceParams all dereference
        // it.
        cameraCollider = mainCamera.collider as CapsuleCollider;
        gui = (GUI2D)this.GetComponent("GUI2D");
    }

    /// <summary>
    /// Clears every input flag and the pinch delta so no motion carries over after the camera is
    /// repositioned. It also ends any MoveTo glide and re-enables the collider that MoveTo turned
    /// off.
    /// </summary>
    public void ClearMotion()
    {
        //清空用户页面的动作
        OnMouseDown = false;
        OnMouseWheel = false;
        moveUp = false;
        moveDown = false;
        OnTouch = false;
        OnTouchBegin = false;
        OnPinch = false;
        btnMouseUp = false;
        btnMouseDown = false;
        keyMoveUp = false;
        keyMoveDown = false;
        zoomDelta = 0F;
        OnAutoMove = false;
        cameraCollider.enabled = true;
    }


    /// <summary>
    /// True from MoveTo until the glide arrives. While set, Update runs only OnceMoveOnAutoMove and
    /// skips all user input.
    /// </summary>
    private bool OnAutoMove;
    private Vector3 locKeyPositionVector3;
    private Vector3 locKeyEluarVector3;
    private Vector3 locMouseEluarVector3;
    private float locDistance;
    /// <summary>
    /// miniNum is the arrival tolerance. OnceAutoRate is the fraction of the remaining gap closed
    /// each frame. Example: a gap of 10 shrinks to 7, then 4.9, and so on as 10·0.7ⁿ; after 20
    /// frames it is about 0.008, below 0.01, so the glide ends on frame 20.
    /// </summary>
    private float miniNum = 0.01F;
    private float OnceAutoRate = 0.3f;

    public void OnceMoveOnAutoMove()
    {
        // In walk mode, arrival is judged on position alone. Once all three axes are within
        // miniNum, the rotation is snapped to its target along with the position.
        if (mode == 1)
        {
            if (
                Mathf.Abs(this.transform.position.x - locKeyPositionVector3.x) < miniNum
                && Mathf.Abs(this.transform.position.z - locKeyPositionVector3.z) < miniNum
                && Mathf.Abs(this.transform.position.y - locKeyPositionVector3.y) < miniNum
                )
            {
                this.transform.eulerAngles = locKeyEluarVector3;
                this.transform.position = locKeyPositionVector3;
                this.OnAutoMove = false;
                cameraCollider.enabled = true;
            }
            else
            {
                float rate = OnceAutoRate;
                // Each component moves OnceAutoRate of the way to its target. Example: x = 0 with
                // target 10 gives 3 after one frame.
                this.transform.position = new Vector3(this.transform.position.x + (locKeyPositionVector3.x - this.transform.position.x) * rate, this.transform.position.y + (locKeyPositionVector3.y - this.transform.position.y) * rate, this.transform.position.z + (locKeyPositionVector3.z - this.transform.position.z) * rate);
                this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x + (locKeyEluarVector3.x - this.transform.eulerAngles.x) * rate, this.transform.eulerAngles.y + (locKeyEluarVector3.y - this.transform.eulerAngles.y) * rate, this.transform.eulerAngles.z + (locKeyEluarVector3.z - this.transform.eulerAngles.z) * rate);
            }
        }
        else
        {
            // In orbit mode only the two angles are tested. distance is set to locDistance on the
            // first frame, so only the angles ease.
            if (
                Mathf.Abs(y - locMouseEluarVector3.y) < miniNum
                && Mathf.Abs(x - locMouseEluarVector3.x) < miniNum
                )
            {
                distance = locDistance;
                y = locMouseEluarVector3.y;
                x = locMouseEluarVector3.x;
                Quaternion rotation = Quaternion.Euler(y, x, 0);
                Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance);
                OnAutoMove = false;
                cameraCollider.enabled = true;
                this.transform.rotation = rotation;
                this.transform.position = position;
            }
            else
            {
                float rate = OnceAutoRate;
                // Adding the whole difference sets distance to locDistance at once; rate is
                // applied only to x and y.
                distance += ((locDistance - distance));
                y += (locMouseEluarVector3.y - y) * rate;
                x += (locMouseEluarVector3.x - x) * rate;
                Quaternion rotation = Quaternion.Euler(y, x, 0);
                Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance);
                this.transform.rotation = rotation;
                this.transform.position = position;
            }
        }
    }

    public void MoveTo(string s)
    {
        // Expects a comma list: 0–2 position, with the second and third values swapped into z and
        // y; 3–5 walk-mode angles in radians; 6–7 orbit angles in degrees; 8 orbit distance. Walk
        // pitch gets +90 after conversion, orbit pitch +90 and orbit yaw +180. Example: arr[6] = 0
        // and arr[7] = 0 give orbit pitch 90 and yaw 180. float.Parse throws on a non-numeric
        // field, and a list shorter than the indices read throws on indexing.
        string[] arr = s.Split(new char[] { ',' });
        locKeyPositionVector3 = new Vector3(float.Parse(arr[0]), float.Parse(arr[2]), float.Parse(arr[1]));
        locKeyEluarVector3 = new Vector3(float.Parse(arr[3]) / 3.1415927f * 180 + 90, float.Parse(arr[5]) / 3.1415927f * 180, float.Parse(arr[4]) / 3.1415927f * 180);
        locMouseEluarVector3 = new Vector3(float.Parse(arr[6]) + 90, float.Parse(arr[7]) + 180, 0);
        if (mode == 1)
        {
        }
        else
        {
            locDistance = float.Parse(arr[8]);
        }
        // The collider is turned off so nothing stops the glide. ClearMotion or arrival turns it
        // back on.
        cameraCollider.enabled = false;

        OnAutoMove = true;
    }
    //对model3DNode-xn->MouseControl 节点解析
    public void SetParamsFromNodeInfo(NodeInfo node)
    {
        // Reads display, wheel, start poses, pitch limits, clipping and ambient light from
        // node.Params. An absent key leaves the current value, except the two start-pose strings,
        // which are cleared. It ends by forcing mode to -2 so SetMode reapplies the default
        // controller even if it equals the current mode.
        Color color;
        if (node.bgColor.Length > 0)
        {
            color = CCommon.GetHex16Color(node.bgColor as string);
            // The background colour keeps the parsed RGB but always gets zero alpha.
            color.a = 0f;
            SystemConfigInfo.mainCamera.backgroundColor = color;
        }
        if (node.Params.ContainsKey("KeyboardControlShow") && node.Params["KeyboardControlShow"].ToString() != "1")
        {
            this.gui.ShowKey = false;
        }
        if (node.Params.ContainsKey("MouseControlShow") && node.Params["MouseControlShow"].ToString() != "1")
        {
            this.gui.ShowMouse = false;
        }
        // A wheel step of 0 makes pinch zoom in orbit mode change nothing, because distance
        // decreases by delta/10·0. When the wheel is disabled, MouseWheelRate is ignored.
        if (node.Params.ContainsKey("MouseWheelEnabled") && node.Params["MouseWheelEnabled"].ToString() == "0")
        {
            OneMouseWheelStep = 0;
        }
        else if (node.Params.ContainsKey("MouseWheelRate"))
        {
            OneMouseWheelStep = float.Parse(node.Params["MouseWheelRate"].ToString());
        }

        //keyporintion
        if (node.Params.ContainsKey("KeyboardIniPosition"))
        {
            keyIniPosition = node.Params["KeyboardIniPosition"].ToString();
            string[] list = keyIniPosition.Split(new char[] { ',' });
            // Same index layout and conversion as the walk-mode part of MoveTo. The pose is
            // applied later by SetMode(1), and only in DAEPrj mode.
            keyPositionVector3 = new Vector3(float.Parse(list[0]), float.Parse(list[2]), float.Parse(list[1]));
            keyEluarVector3 = new Vector3(float.Parse(list[3]) / 3.1415927f * 180 + 90, float.Parse(list[5]) / 3.1415927f * 180, float.Parse(list[4]) / 3.1415927f * 180);
        }
        else
        {
            keyIniPosition = string.Empty;
        }
        if (node.Params.ContainsKey("KeyboardOneRate"))
        {
            walkSpeed = float.Parse(node.Params["KeyboardOneRate"].ToString());
            // The capsule's radius and height follow the walk speed, so a faster walk gives a
            // wider collision body.
            cameraCollider.radius = walkSpeed;
            cameraCollider.height = cameraCollider.radius;
        }

        if (node.Params.ContainsKey("MouseIniPosition"))
        {
            mouseIniPosition = node.Params["MouseIniPosition"].ToString();
            string[] list = mouseIniPosition.Split(new char[] { ',' });
            // Index 8 is the orbit distance, so the list needs at least nine entries. It also
            // becomes MemoDistance, the base for zoom clamping and for GotoIniPosition.
            MemoDistance = float.Parse(list[8]);
            distance = MemoDistance;
            // Unlike MoveTo, no 180 is added to the yaw here. SetMode(0) reads these angles in
            // DAEPrj mode.
            mouseEluarVector3 = new Vector3(float.Parse(list[6]) + 90, float.Parse(list[7]), 0);
        }
        else
        {
            mouseIniPosition = string.Empty;
        }

        if (node.Params.ContainsKey("MouseMinAngle"))
        {
            yMinLimit = float.Parse(node.Params["MouseMinAngle"].ToString());
        }
        if (node.Params.ContainsKey("MouseMaxAngle"))
        {
            // The maximum pitch is stored with 180 added; the minimum is stored as given.
            yMaxLimit = float.Parse(node.Params["MouseMaxAngle"].ToString()) + 180;
        }
        if (node.Params.ContainsKey("FarClipping"))
        {
            mainCamera.far = float.Parse(node.Params["FarClipping"].ToString());
        }

        if (node.Params.ContainsKey("AmbientLightColor"))
        {
            // Intensity scales RGB and becomes alpha. A value of exactly 0.6 is replaced by 1.
            // Example: color (1, 0.8, 0.4) with intensity 0.5 becomes (0.5, 0.4, 0.2, a = 0.5).
            color = CCommon.GetStringColorFromInt(node.Params["AmbientLightColor"].ToString());

            if (node.Params.ContainsKey("AmbientLightIntensity"))
            {
                float f = float.Parse(node.Params["AmbientLightIntensity"].ToString());
                if (f == 0.6f) { f = 1; }														//2010.5.24 0.6 => 1
                color.a = f;
                color.r *= f; color.g *= f; color.b *= f;
            }
            RenderSettings.ambientLight = color;
        }

        // DefaultController "1" selects walk mode. Any other value, or a missing key, selects
        // orbit mode.
        iniMode = 0;
        if (node.Params.ContainsKey("DefaultController") && node.Params["DefaultController"].ToString() == "1")
        {
            iniMode = 1;
        }
        mode = -2;
        this.mainCamera.fieldOfView = 60;

        SetMode(iniMode);
    }

    public void SetParamsFromFile(CameraInfo cameraInfo)
    {
        // Orbit mode circles the world origin, so the distance is the length of the camera
        // position vector.
        distance = cameraInfo.transform.position.magnitude;
        this.mainCamera.transform.position = cameraInfo.transform.position;
        this.mainCamera.transform.rotation = cameraInfo.transform.rotation;
        mainCamera.fieldOfView = cameraInfo.fov;
        mainCamera.far = cameraInfo.ZFar * 10;

        x = cameraInfo.transform.eulerAngles.y;
        // DeltaAngle maps Unity's 0–360 pitch into −180..180, so 350 becomes −10, which ClampAngle
        // can compare with yMinLimit.
        y = Mathf.DeltaAngle(0f, cameraInfo.transform.eulerAngles.x);

        SetDistanceParams();
        ClearMotion();
    }

    public void SetDistance(float fDistance)
    {
        // The camera sits 20% beyond the given size, and the far plane is five times the size.
        // Example: 50 gives distance 60 and far plane 250, and then SetDistanceParams gives wheel
        // step 3 and walk speed 6.
        distance = fDistance * 1.2f;
        mainCamera.far = fDistance * 5;
        mainCamera.fieldOfView = 60;

        x = 0f;
        y = 0f;

        SetDistanceParams();
        ClearMotion();
    }

    /// <summary>
    /// Derives every step size from the current distance, so zoom and walk speed scale with the
    /// scene. Example: distance 60 gives wheel step 3, walk speed 6, collider radius and height 6,
    /// and MemoDistance 60.
    /// </summary>
    private void SetDistanceParams()
    {
        OneMouseWheelStep = distance / 20;
        walkSpeed = distance / 10;
        cameraCollider.radius = walkSpeed;
        cameraCollider.height = cameraCollider.radius;
        MemoDistance = distance;
    }

    public void GotoIniPosition()
    {


        // With a camera record from the file, the angles are taken from it as in
        // SetParamsFromFile. Otherwise yaw and pitch return to 0.
        if (DAELoader.cameraInfo.GotFromFile)
        {
            this.mainCamera.transform.position = DAELoader.cameraInfo.transform.position;
            this.mainCamera.transform.rotation = DAELoader.cameraInfo.transform.rotation;

            x = DAELoader.cameraInfo.transform.eulerAngles.y;
            y = Mathf.DeltaAngle(0f, DAELoader.cameraInfo.transform.eulerAngles.x);
        }
        else
        {
            x = 0.0f;
            y = 0.0f;
        }
        distance = MemoDistance;
        ClearMotion();
        // -1 never equals iniMode, so the next call always reapplies the mode.
        mode = -1;
        SetMode(iniMode);
    }

    /// <summary>
    /// Keys are lowercased before lookup, so the Hashtable must hold lowercase keys: its default
    /// comparer is case-sensitive. A missing or empty value falls back to arrValues. Example: no
    /// "xspeed" keeps xSpeed, no "inimode" sets iniMode 0, and no "autorotation" turns auto
    /// rotation on outside DAEPrj mode.
    /// </summary>
    public void SetParams(Hashtable urlParams)
    {
        string key = string.Empty;
        string value = string.Empty;
        bool blnIsHas;
        for (int i = 0; i < arrItems.Length; i++)
        {
            key = arrItems[i].ToLower();
            blnIsHas = true;
            // float.Parse and int.Parse below throw on non-numeric text, which stops the remaining
            // keys from being applied.
            if (!urlParams.ContainsKey(key) || (urlParams[key].ToString().Length == 0))
            {
                value = arrValues[i].ToString();
                blnIsHas = false;
            }
            else
            {
                value = urlParams[key].ToString();
            }
            switch (key)
            {
                case "distance":
                    if (blnIsHas) { distance = float.Parse(value); MemoDistance = distance; }
                    break;
                case "inimode":
                    iniMode = int.Parse(value);
                    break;
                case "xspeed":
                    if (blnIsHas) { xSpeed = float.Parse(value); }
                    break;
                case "yspeed":
                    if (blnIsHas) { ySpeed = float.Parse(value); }
                    break;
                case "yminlimit":
                    if (blnIsHas) { yMinLimit = float.Parse(value); }
                    break;
                case "ymaxlimit":
                    if (blnIsHas) { yMaxLimit = float.Parse(value); }
                    break;
                case "onemousewheelstep":
                    if (blnIsHas) { OneMouseWheelStep = float.Parse(value); }
                    break;
                case "walkspeed":
                    if (blnIsHas) { walkSpeed = float.Parse(value); }
                    break;
                case "rotationspeed":
                    if (blnIsHas) { rotationSpeed = float.Parse(value); }
                    break;
                case "autorotation":
                    // DAE-Project header中strAutoRotation="1"为自动旋转。
                    //如果是项目文件则禁止自动旋转
                    if (SystemConfigInfo.appMode == ApplicationMode.DAEPrj)
                    {
                        AutoRotation = false;
                    }
                    else
                    {
                        AutoRotation = value == "1";
                    }
                    break;
            }
        }
        mode = -2;
        SetMode(iniMode);
    }

    /// <summary>
    /// Requesting the current mode does nothing. Mode 0 places the transform on the orbit at once.
    /// Mode 1 moves the main camera to the keyboard start pose in DAEPrj mode. Any other value
    /// changes no transform but is still passed to gui.ChangeMode.
    /// </summary>
    public void SetMode(int iMode)
    {
        if (mode == iMode)
        {
            return;
        }
        mode = iMode;
        if (mode == 0)
        {
            //0:非FPS放大缩小模式
            //必须有哦，这样每次进入这个模式
            //都会读原始参数。
            if (SystemConfigInfo.appMode == ApplicationMode.DAEPrj
                && mouseIniPosition.Length > 0)
            {
                string[] list = mouseIniPosition.Split(new char[] { ',' });
                y = mouseEluarVector3.y;
                x = mouseEluarVector3.x;
            }


            // Make the rigid body not change rotation
            Quaternion rotation = Quaternion.Euler(y, x, 0);
            // Rotating (0, 0, −distance) puts the camera distance units behind its view direction,
            // so it always faces the origin. Example: pitch 0, yaw 0 and distance 10 give (0, 0,
            // −10).
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance);

            this.transform.rotation = rotation;
            this.transform.position = position;
            // In orbit mode the rotation is written each frame, so physics must not turn the body.
            // Walk mode releases the rotation again.
            if (this.rigidbody) { this.rigidbody.freezeRotation = true; }
        }
        else if (mode == 1)
        {
            //1:FPS
            if (SystemConfigInfo.appMode == ApplicationMode.DAEPrj
                && keyIniPosition.Length > 0)
            {
                this.mainCamera.transform.position = keyPositionVector3;
                this.mainCamera.transform.eulerAngles = keyEluarVector3;
            }

            if (this.rigidbody) { this.rigidbody.freezeRotation = false; }
        }
        gui.ChangeMode(mode);

    }

    /// <summary>
    /// Held on-screen button state. UpdateSmoothedMovementDirection ORs it with the E key each
    /// frame; SetMoveDown pairs with C the same way.
    /// </summary>
    public void SetMoveUp(bool b)
    {
        btnMouseUp = b;
    }

    public void SetMoveDown(bool b)
    {
        btnMouseDown = b;
    }

    private void Update()
    {
        // Panorama mode and disabled movement leave the camera untouched. A pending MoveTo glide
        // then takes the whole frame.
        if (SystemConfigInfo.appMode == ApplicationMode.Pano) { return; }
        if (!SystemConfigInfo.EnabledMove || !MyEnabled) { return; }



        if (OnAutoMove)
        {
            OnceMoveOnAutoMove();
            return;
        }

        if (mode == 0)
        {
            //mode= 0  外观查看器

            if (OnPinch)
            {
                // Example: zoomDelta 20 with step 1 reduces distance by 2. With MemoDistance 60
                // and far 250, distance stays between 6 and 249.4.
                distance -= (zoomDelta / 10f * OneMouseWheelStep);

                if (distance < MemoDistance * 0.1f)
                {
                    distance = MemoDistance * 0.1f;
                }
                else if (distance > this.mainCamera.far)
                {
                    distance = this.mainCamera.far - this.MemoDistance / 100f;
                }
                // OnMouseWheel here marks a pinch in progress, which makes LateUpdate rebuild the
                // orbit pose this frame.
                OnMouseWheel = true;
            }
            else
            {
                OnMouseWheel = false;
            }
            isMoving = OnMouseWheel || OnTouch;
            // Any drag or pinch turns auto rotation off. Only SetParams turns it back on.
            if (isMoving) { AutoRotation = false; }
        }
        else if (mode == 1)
        {
            //mode= 1 KeyboardMove
            UpdateSmoothedMovementDirection();
        }
        // In orbit mode isMoving comes from the lines above; in walk mode it comes from
        // UpdateSmoothedMovementDirection. When idle, velocities are zeroed so the rigidbody does
        // not drift.
        if (!isMoving && this.rigidbody)
        {
            this.rigidbody.velocity = Vector3.zero;
            this.rigidbody.angularVelocity = Vector3.zero;
        }

    }

    /// <summary>
    /// Walk-mode step. Horizontal drag turns, vertical drag or a pinch moves forward or back, and
    /// E/C or the buttons move up or down. All motion uses local space, so forward follows the
    /// current facing.
    /// </summary>
    public void UpdateSmoothedMovementDirection()
    {
        //防止人物面相的方向不是世界坐标的y-axis
        Transform cameraTransform = transform;
        Vector3 cameraDirection = cameraTransform.TransformDirection(Vector3.forward);
        cameraDirection.y = 0;
        cameraDirection = cameraDirection.normalized;

        float x_Axis = 0.0f;
        float z_Axis = 0.0f;

        if (OnTouch)
        {
            // Example: dragDelta (30, −5) gives a turn of 3·rotationSpeed degrees this frame and a
            // backward move of 5·walkSpeed·deltaTime.
            z_Axis = dragDelta.x * 0.1f;
            x_Axis = dragDelta.y;
        }
        else if (OnPinch)
        {
            z_Axis = 0.0f;

            // During a pinch, scroll-wheel input scales the delta by 5; otherwise the pinch delta
            // is halved.
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                x_Axis = zoomDelta * 5;
            }
            else
            {
                x_Axis = zoomDelta / 2f;
            }
        }

        // Keys set and clear their flag on press and release, so holding E or C keeps moving
        // between those two events.
        if (Input.GetKeyDown(KeyCode.E))
        {
            keyMoveUp = true;
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            keyMoveUp = false;
        }
        moveUp = (btnMouseUp || keyMoveUp);
        if (Input.GetKeyDown(KeyCode.C))
        {
            keyMoveDown = true;
        }
        else if (Input.GetKeyUp(KeyCode.C))
        {
            keyMoveDown = false;
        }
        moveDown = (keyMoveDown || btnMouseDown);


        // Axis values within ±0.1 count as no input. Vertical moves count regardless.
        isMoving = (Mathf.Abs(z_Axis) > 0.1 || Mathf.Abs(x_Axis) > 0.1 || moveUp || moveDown);


        if (isMoving)
        {
            if (x_Axis > 0)
            {
                this.transform.Translate(Vector3.forward * Time.deltaTime * (x_Axis) * walkSpeed);
            }
            else if (x_Axis < 0)
            {
                this.transform.Translate(Vector3.back * Time.deltaTime * (Mathf.Abs(x_Axis)) * walkSpeed);
            }
            if (moveUp)
            {
                this.transform.Translate(Vector3.up * Time.deltaTime * walkSpeed);
            }
            if (moveDown)
            {
                this.transform.Translate(Vector3.down * Time.deltaTime * walkSpeed);
            }

            if (z_Axis != 0)
            {
                // The turn is applied per frame and is not scaled by deltaTime.
                this.transform.Rotate(Vector3.up * rotationSpeed * z_Axis);
            }
        }
    }


    /// <summary>
    /// Orbit-only pose update. It runs after Update, so it uses the distance changed this frame.
    /// Auto rotation wins over drag, and drag wins over mouse axes; the mouse axes are read only
    /// while a pinch holds OnMouseWheel.
    /// </summary>
    void LateUpdate()
    {
        if (SystemConfigInfo.appMode == ApplicationMode.Pano) { return; }
        if (!SystemConfigInfo.EnabledMove || !MyEnabled) { return; }

        if (mode == 1) { return; }
        if (OnMouseWheel || AutoRotation || OnTouch)
        {
            if (AutoRotation)
            {
                // Example: xSpeed 250 adds 0.25° of yaw each frame.
                x += xSpeed * 0.001f;
            }
            else if (OnTouch)
            {
                x += dragDelta.x * 0.5f;
                y -= dragDelta.y * 0.5f;
            }
            else
            {
                // Example: a Mouse X axis value of 1 with xSpeed 250 adds 5° of yaw.
                x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
                y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
            }
            y = ClampAngle(y, yMinLimit, yMaxLimit);

            Quaternion rotation = Quaternion.Euler(y, x, 0);
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance);

            this.transform.rotation = rotation;
            this.transform.position = position;
        }
    }
    /// <summary>
    /// Wraps the angle by one turn only when it is beyond ±360, then clamps it. Example: 370
    /// becomes 10 and stays 10 within [−20, 80]; 100 clamps to 80.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360f)
            angle += 360f;
        if (angle > 360f)
            angle -= 360f;

        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Casts a ray from SystemConfigInfo.mainCamera through the screen point and returns the
    /// GameObject of the nearest collider hit. Any exception is swallowed and reported as null, the
    /// same as a miss.
    /// </summary>
    public static GameObject PickObject(Vector2 screenPos)
    {
        try
        {
            Ray pickRay = SystemConfigInfo.mainCamera.ScreenPointToRay(screenPos);
            RaycastHit raycastResult;
            if (Physics.Raycast(pickRay, out raycastResult))
            {
                return raycastResult.collider.gameObject;
            }
        }
        catch (Exception) {
        }
        return null;
    }
}
