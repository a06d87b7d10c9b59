/*
 * Keeps an orthographic main camera and a virtual camera over the player's tank, with zoom set
 * from a UI slider. DoStart sizes the background and the maximum zoom from the maze grid, so it
 * needs Virtual.Generator to be set. After that, LateUpdate maps the slider to the zoom each frame
 * and eases toward the tank, or toward the maze center when fully zoomed out. GetPositionMouse
 * casts from the virtual camera through the cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraPosition : MonoBehaviour
{
    public Transform tr;
    public Transform DefaultPoint;
    Transform Target;
    /// <summary>
    /// Falls back to DefaultPoint while no tank transform is registered.
    /// </summary>
    Transform TargetPoint
    {
        get
        {
            Target = Virtual.TankTransform;
            return Target == null ? DefaultPoint : Target;
        }
    }
    public Transform FonObject;
    Vector3 position;
    Grid Generator;
    bool enablePosition;
    public Camera cam;
    public Camera VirtualCam;
    public Transform VirtualCamTransform;
    public PositionByMaze[] BlueFlag;
    public Transform CenterPosition;
    public Slider ZoomScroll;
    Vector3 CenterPoint;
    private float yPosition = 3f;

    public float MaxZoom = 20f;
    public float minZoom = 2f;
    public float CurZoom = 7f;
    /// <summary>
    /// With camera lock enabled, the lower bound becomes the larger grid dimension, so the whole
    /// maze fits in view.
    /// </summary>
    private float MinZoom
    {
        get
        {
            if (Virtual.Save.Data.CameraLock)
            {
                float x = Virtual.Generator.GridSize.x;
                float z = Virtual.Generator.GridSize.y;
                if(x>z)
                {
                    return x;
                }
                return z;
            }
            return minZoom;
        }
    }

    void Awake()
    {
        Virtual.CameraPosition = this;
    }

    public void DoStart()
    {
        Generator = Virtual.Generator;
        FonObject.localScale = new Vector3(Generator.GridSize.x*1.5f, Generator.GridSize.y*1.5f,1);
        // The maximum zoom is 1.2 times the larger grid dimension. For example, a 10 by 8 grid
        // gives 12.
        MaxZoom = Mathf.Max(Generator.GridSize.x, Generator.GridSize.y)*1.2f;
        CenterPoint = CenterPosition.position;
        CenterPoint.y = yPosition;
        // Calling LateUpdate directly places and zooms the camera before the first frame.
        // CenterPoint is set just before, so this call can read it.
        LateUpdate();
        foreach (var flag in BlueFlag)
        {
            flag.DoStart();
        }

        CurZoom = Mathf.Clamp(CurZoom, MinZoom, MaxZoom);
        cam.orthographicSize = CurZoom;
        VirtualCam.orthographicSize = CurZoom;
    }

    private void LateUpdate()
    {
        // Maps the 0..1 slider value linearly onto MinZoom..MaxZoom, for example 0.5 with 2..12
        // gives 7.
        float zoom = ZoomScroll.value * (MaxZoom - MinZoom) + MinZoom;
        CurZoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);
        cam.orthographicSize = CurZoom;
        VirtualCam.orthographicSize = CurZoom;

        // The slider at 1 gives exactly MaxZoom, which switches from following the tank to easing
        // toward the fixed maze center.
        if (CurZoom != MaxZoom)
        {
            position = TargetPoint.position;
            position.y = yPosition;

            
            // The lerp factor of 15·dt gives a quick smoothed follow. Above 15 fps it stays
            // below 1.
            tr.position = Vector3.Lerp(tr.position, position, Time.deltaTime*15f);
            VirtualCamTransform.position = tr.position;
        }
        else
        {
            tr.position = Vector3.Lerp(tr.position, CenterPoint, Time.deltaTime * 15f);
            VirtualCamTransform.position = tr.position;
        }
    }

    /// <summary>
    /// On a miss, this returns a default RaycastHit whose collider is null.
    /// </summary>
    public RaycastHit GetPositionMouse()
    {
        RaycastHit hit;
        Physics.Raycast(VirtualCam.ScreenPointToRay(Input.mousePosition), out hit);
        return hit;
    }


}
