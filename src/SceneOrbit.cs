/*
 * Drives an orbit camera rig. Each frame the camera eases toward the pose of the selected DP
 * camera, RotXObj tilts and RotYObj turns toward target angles, and PivotObj slides along the
 * selected camera's stored direction to a zoom distance. Update then reads the Mouse X, Mouse Y
 * and Mouse ScrollWheel axes from CrossPlatformInputManager into RInput. The _desired fields hold
 * the targets that input changes and that the transforms approach by a fixed fraction per frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneOrbit : MonoBehaviour
{
    public Transform PivotObj;
    public Transform RotXObj;

    public Transform RotYObj;
    public Transform CameraObj;
    public Transform[] DP_Cameras;

    public int CameraIndex;
    /// <summary>
    /// One unit direction from the pivot to each DP camera, measured once in Start; HandleZoom uses
    /// the entry at CameraIndex.
    /// </summary>
    private Vector3[] _pivot2CameraDirs;

    public class RigInput
    {
        public float Zoom = 0;
        public Vector2 Rotation = Vector2.zero;

        public void Reset()
        {
            Rotation = Vector2.zero;
            Zoom = 0;
        }
    }
    public RigInput RInput = new RigInput();

    public float RotXTurnSpeed = 0.5f;
    public float RotYTurnSpeed = 1.0f;
    public float TiltMax = 20;
    public float TiltMin = -5;
    public float ZoomSpeed = 0.1f;
    public float ZoomMin = 0;
    public float ZoomMax = 1.7f;
    /// <summary>
    /// Fraction of the remaining gap closed each frame, not per second.
    /// </summary>
    [Range(0, 1)]
    public float Delay = 0.3f;

    private float _desiredPivotYDeg;
    private float _desiredPivotLocalXDeg;
    private float _desiredSceneLocalYDeg;
    private float _desiredZoom;
    private Vector3 _desiredCameraPosition;
    private Quaternion _desiredCameraRotation;
    private float _currentZoom;

    /// <summary>
    /// Ignores indices outside DP_Cameras. It re-reads the current angles into the targets and
    /// clears pending input, so the rig does not swing back toward old targets while the camera
    /// eases to the new pose.
    /// </summary>
    public void SwitchDPCamera(int index)
    {
        if (index >= 0 && index < DP_Cameras.Length)
        {
            _desiredCameraPosition = DP_Cameras[index].position;
            _desiredCameraRotation = DP_Cameras[index].rotation;
            _desiredPivotYDeg = RotXObj.rotation.eulerAngles.y;
            _desiredPivotLocalXDeg = RotXObj.localRotation.eulerAngles.x;
            _desiredSceneLocalYDeg = RotYObj.localRotation.eulerAngles.y;
            RInput.Reset();

            CameraIndex = index;
        }
    }

    void Start()
    {
        _desiredPivotYDeg = RotXObj.rotation.eulerAngles.y;
        _desiredPivotLocalXDeg = PivotObj.localRotation.eulerAngles.x;
        _desiredSceneLocalYDeg = RotYObj.localRotation.eulerAngles.y;
        _desiredZoom = PivotObj.localPosition.z;

        _pivot2CameraDirs = new Vector3[DP_Cameras.Length];
        for (int i = 0; i < DP_Cameras.Length; ++i)
        {
            _pivot2CameraDirs[i] = (DP_Cameras[i].position - PivotObj.position).normalized;
        }

        // Must come after _pivot2CameraDirs is filled, since HandleZoom indexes it by the
        // CameraIndex set here.
        SwitchDPCamera(0);
    }

    // Update is called once per frame
    void Update()
    {
        // These use the RInput values stored by the previous frame's Update.
        CameraMovement();
        HandleRotation();
        HandleZoom();

        if (Input.touchCount > 0)
        {
            // A first touch over a UI element zeroes all input, so UI gestures neither turn nor
            // zoom the rig.
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                RInput.Rotation.x = 0;
                RInput.Rotation.y = 0;
                RInput.Zoom = 0;
                return;
            }
        }

        RInput.Rotation.x = 0;
        RInput.Rotation.y = 0;
        RInput.Rotation.x = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse X");
        RInput.Rotation.y = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse Y");
        // Clamp input x and y between -1 and 1 for protection.
        RInput.Rotation.x = Mathf.Clamp(RInput.Rotation.x, -1, 1);
        RInput.Rotation.y = Mathf.Clamp(RInput.Rotation.y, -1, 1);
        RInput.Zoom = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse ScrollWheel");
    }

    private void CameraMovement()
    {
        var pos = CameraObj.position;
        var rot = CameraObj.rotation;
        // With Delay 0.3, a camera 10 units away is 7 away after one frame and 4.9 after two.
        CameraObj.position = Vector3.Lerp(pos, _desiredCameraPosition, Delay);
        CameraObj.rotation = Quaternion.Lerp(rot, _desiredCameraRotation, Delay);
    }

    private void HandleRotation()
    {
        var dt = Delay;
        // ax
        _desiredPivotLocalXDeg -= RInput.Rotation.y * RotYTurnSpeed;
        // Euler x reads back in 0 to 360, so a tilt of 355 becomes -5 here before clamping against
        // TiltMin and TiltMax.
        if (_desiredPivotLocalXDeg > 180)
        {
            _desiredPivotLocalXDeg = _desiredPivotLocalXDeg - 360f;
        }

        _desiredPivotLocalXDeg = ClampAngle(_desiredPivotLocalXDeg, TiltMin, TiltMax);

        var ax = RotXObj.localRotation.eulerAngles.x;
        // LerpAngle takes the shorter way round, so easing from 350 toward 10 passes through 0.
        var nax = Mathf.LerpAngle(ax, _desiredPivotLocalXDeg, dt);
        RotXObj.localRotation = Quaternion.Euler(nax, RotXObj.localRotation.eulerAngles.y, RotXObj.localRotation.eulerAngles.z);

        // ay
        _desiredSceneLocalYDeg -= RInput.Rotation.x * RotXTurnSpeed;
        var ay = RotYObj.localRotation.eulerAngles.y;
        var nay = Mathf.LerpAngle(ay, _desiredSceneLocalYDeg, dt);
        RotYObj.localRotation = Quaternion.Euler(0, nay, 0);
    }

    private void HandleZoom()
    {
        // Zoom eases at a fifth of Delay, 0.06 per frame by default.
        var dt = Delay * 0.2f;
        _desiredZoom += RInput.Zoom * ZoomSpeed;
        _desiredZoom = Mathf.Clamp(_desiredZoom, ZoomMin, ZoomMax);

        var cz = Mathf.Lerp(_currentZoom, _desiredZoom, dt);
        // The target is the stored direction scaled by the eased zoom, used as a world position.
        var nz = _pivot2CameraDirs[CameraIndex] * cz;
        PivotObj.position = Vector3.Lerp(PivotObj.position, nz, dt);

        _currentZoom = cz;
    }

    private float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360) { angle += 360; }
        if (angle > 360) { angle -= 360; }
        return Mathf.Clamp(angle, min, max);
    }
}
