/*
 * Plain holder for a camera's field of view, aspect ratio, clip planes and transform.
 */
using UnityEngine;

public class CameraInfo
{

    public bool GotFromFile = false;
    public float fov = 60.0f;
    public float aspectRatio = 1.0f;
    public float ZNear = 1.0f;
    public float ZFar =10000.0f;

    public Transform transform;
}
