/*
 * Turns finger drags and pinches into the pano camera's yaw, pitch and field of view, or passes
 * them to guiXML's map and thumbnail strip. Setting MyEnabled subscribes the six FingerGestures
 * handlers or removes them. The handlers only update the angles, the gesture flags and the field
 * of view. LateUpdate then writes the rotation from the two angles, in frames where movement is
 * allowed. Only one finger owns a drag at a time, and a pinch ends it, while Clear and
 * UpdateRotationPosition let other code reset or set the angles.
 */
using UnityEngine;

namespace mirarex
{
    /// <summary>
    /// Looks around inside the pano box: drags turn the camera and pinches change its field of view.
    /// A drag or pinch that begins on the shown map moves or zooms the map, and a drag that begins
    /// on the shown thumbnail strip scrolls it. Works only in Pano mode while
    /// SystemConfigInfo.EnabledMove is set. It registers itself as SystemConfigInfo.panoMouseCtrl.
    /// </summary>
    public class PanoMouseOrbit : MonoBehaviour
    {
        /// <summary>
        /// When set, LateUpdate adds AutoRotationStep to the yaw each frame. A drag that begins off
        /// the map and thumb strip clears it, and so does Clear.
        /// </summary>
        public bool AutoRotation;
        /// <summary>
        /// Degrees turned per unit of drag delta: a delta.x of 50 at 0.2 turns the yaw by 10
        /// degrees.
        /// </summary>
        public float xSpeed = 0.2f;
        public float ySpeed = 0.2f;
        public float AutoRotationStep = 0.1f;
        /// <summary>
        /// Bounds for pinch zooming. Each unit of pinch delta moves the field of view by 0.1
        /// degrees, so a delta of 100 takes 60 to 50, and the value stops at 20 or 90.
        /// </summary>
        public float MinFieldOfView = 20f;
        public float MaxFieldOfView = 90f;

        // Yaw and pitch in degrees.
        private float x = 0.0f;
        private float y = 0.0f;

        /// <summary>
        /// True while the handlers are subscribed, so enabling twice never adds them twice.
        /// </summary>
        private bool HadEvent;
        private bool _MyEnabled;

        /// <summary>
        /// -1 means no finger owns a drag. Another finger's drag is ignored until the owner's drag
        /// ends or a pinch begins.
        /// </summary>
        private int dragFingerIndex = -1;
        private bool dragOnMap;
        private bool dragOnThumb;
        private bool OnPinch;
        private bool pinchOnMap;

        public bool MyEnabled
        {
            set
            {
                // Only a real change subscribes or unsubscribes; setting the same value again does
                // nothing.
                if (_MyEnabled != value)
                {
                    _MyEnabled = value;
                    if (_MyEnabled) { OnMyEnable(); }
                    else { OnMyDisable(); }
                }
            }
            get { return _MyEnabled; }
        }

        void Start()
        {
            SystemConfigInfo.panoMouseCtrl = this;
        }

        private void OnMyEnable()
        {
            if (!HadEvent)
            {
                HadEvent = true;
                FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
                FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
                FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
                FingerGestures.OnPinchBegin += FingerGestures_OnPinchBegin;
                FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
                FingerGestures.OnPinchEnd += FingerGestures_OnPinchEnd;
            }
        }

        private void OnMyDisable()
        {
            if (HadEvent)
            {
                FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
                FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
                FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
                FingerGestures.OnPinchBegin -= FingerGestures_OnPinchBegin;
                FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
                FingerGestures.OnPinchEnd -= FingerGestures_OnPinchEnd;
                HadEvent = false;
            }
        }

        private bool CanMove()
        {
            return SystemConfigInfo.appMode == ApplicationMode.Pano && SystemConfigInfo.EnabledMove;
        }

        public void Clear()
        {
            x = 0f;
            y = 0f;
            dragFingerIndex = -1;
            OnPinch = false;
            AutoRotation = false;
        }

        public void UpdateRotationPosition(float rx, float ry)
        {
            x = rx;
            y = ry;
        }

        private void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
        {
            // The map test wins over the thumb test, and both use the drag's start position rather
            // than where the finger is now.
            if (!CanMove() || dragFingerIndex != -1 || OnPinch) { return; }
            dragFingerIndex = fingerIndex;
            dragOnMap = SystemConfigInfo.BShowMap && SystemConfigInfo.guiXML.isInMapRegion(startPos);
            dragOnThumb = !dragOnMap && SystemConfigInfo.BShowThumb && SystemConfigInfo.IsInThumbRegion(startPos);
            if (!dragOnMap && !dragOnThumb)
            {
                AutoRotation = false;
            }
        }

        private void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
        {
            if (!CanMove() || fingerIndex != dragFingerIndex) { return; }
            if (dragOnMap)
            {
                SystemConfigInfo.guiXML.ChangeMapPosition(delta);
            }
            else if (dragOnThumb)
            {
                SystemConfigInfo.guiXML.ChangeThumbPosition(delta);
            }
            else
            {
                x += delta.x * xSpeed;
                // The pitch is held within plus and minus 90 so the view cannot turn over.
                y = Mathf.Clamp(y - delta.y * ySpeed, -90f, 90f);
            }
        }

        /// <summary>
        /// Not gated by CanMove, so a drag still ends after the mode changes or movement is
        /// disabled.
        /// </summary>
        private void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
        {
            if (fingerIndex == dragFingerIndex)
            {
                dragFingerIndex = -1;
            }
        }

        private void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
        {
            if (!CanMove()) { return; }
            OnPinch = true;
            // Pinching cancels the drag so the two gestures never move the view together.
            dragFingerIndex = -1;
            pinchOnMap = SystemConfigInfo.BShowMap && SystemConfigInfo.guiXML.isInMapRegion((fingerPos1 + fingerPos2) * 0.5f);
        }

        private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
        {
            if (!CanMove() || !OnPinch) { return; }
            if (pinchOnMap)
            {
                SystemConfigInfo.guiXML.ChangeMapScale(delta);
            }
            else
            {
                // Pinching outward narrows the field of view, which zooms in.
                SystemConfigInfo.mainCamera.fieldOfView = Mathf.Clamp(SystemConfigInfo.mainCamera.fieldOfView - delta * 0.1f, MinFieldOfView, MaxFieldOfView);
            }
        }

        /// <summary>
        /// Cleared without any check, so a pinch always ends even when movement is no longer
        /// allowed.
        /// </summary>
        private void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
        {
            OnPinch = false;
        }

        void LateUpdate()
        {
            if (!CanMove() || !MyEnabled) { return; }
            if (AutoRotation)
            {
                x += AutoRotationStep;
            }
            // Replaces the whole rotation: pitch about X, yaw about Y, never any roll. Any other
            // change to the camera's rotation is overwritten while movement is allowed.
            this.transform.rotation = Quaternion.Euler(y, x, 0);
        }
    }
}
