/*
 * Follows a Character with a three-level rig: this transform, a Pivot child and a MainCamera under
 * it, which Start finds by name. While StartPlay is set, each Update moves the rig toward the
 * target. Building meshes between camera and target get TransparentMat and get their own material
 * back once they stop blocking. The target's Force picks one of six preset heights, distances and
 * pitches. The easing of pivot and camera toward the Desired values runs every frame even when
 * StartPlay is off, so setting those values from outside still moves the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

/// <summary>
/// 固定主角镜头，摇杆不能控制镜头
/// </summary>
public class FixedFollowCamera : MonoBehaviour
{
    public Material TransparentMat;

    // The target we are following
    public Character Target;

    /// <summary>
    /// Layers tested for view-blocking geometry. LayerMask.GetMask turns these names into the bit
    /// mask used by the capsule test.
    /// </summary>
    public static string[] PhysicsCastLayerNames = new string[]
    {
        "Building"
    };

    public bool StartPlay;

    /// <summary>
    /// Six presets follow, chosen by Target.Force. Higher tiers raise the pivot and pull the camera
    /// further back along local Z. Every yaw is 360, the same heading as 0.
    /// </summary>
    private float PivotPositionY_1 = 6;

    private float PivotRotationY_1 = 360;

    private float CameraPositionZ_1 = -8;

    private float CameraRotationX_1 = 35;



    private float PivotPositionY_2 = 9;

    private float PivotRotationY_2 = 360;

    private float CameraPositionZ_2 = -11;

    private float CameraRotationX_2 = 35;



    private float PivotPositionY_3 = 10;

    private float PivotRotationY_3 = 360;

    private float CameraPositionZ_3 = -13;

    private float CameraRotationX_3 = 35;



    private float PivotPositionY_4 = 15;

    private float PivotRotationY_4 = 360;

    private float CameraPositionZ_4 = -15;

    private float CameraRotationX_4 = 45;



    private float PivotPositionY_5 = 18;

    private float PivotRotationY_5 = 360;

    private float CameraPositionZ_5 = -18;

    private float CameraRotationX_5 = 45;



    private float PivotPositionY_6 = 28;

    private float PivotRotationY_6 = 360;

    private float CameraPositionZ_6 = -28;

    private float CameraRotationX_6 = 45;

    /// <summary>
    /// Goals that Update eases toward. These defaults apply until StartPlay and a Target let the
    /// Force tiers overwrite them.
    /// </summary>
    public float DesiredPivotPositionY = 5f;

    public float DesiredPivotRotationY = 315f;

    public float DesiredCameraPositionZ = -5f;

    public float DesiredCameraRotationX = 45f;

    private Transform _transform;

    private Transform _camera;

    private Transform _pivot;

    // How close the target will be to the camera when blocking sight
    private float _offsetMin = 4;

    /// <summary>
    /// Transforms currently switched to TransparentMat. Each has its previous material in
    /// _originMaterials under the same key, and entries are added to and removed from both
    /// collections together.
    /// </summary>
    private List<Transform> _obstructions = new List<Transform>();

    private Dictionary<Transform, Material> _originMaterials = new Dictionary<Transform, Material>();

    public void SetTarget(Character target)
    {
        Target = target;
    }

    public void Reset()
    {
    }

    // Use this for initialization
    void Start()
    {
        _transform = transform;

        _pivot = _transform.Find("Pivot");

        _camera = _pivot.Find("MainCamera");
    }

    private Vector3 _temp = Vector3.zero;
    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;

        if (StartPlay)
        {

            if (Target == null)
            {
                return;
            }

            // Frame-rate-dependent smoothing. At 60 fps the factor is 9/60 = 0.15, so the rig
            // covers 15% of the remaining distance per frame. Above a deltaTime of about 0.11 s
            // the factor passes 1, Lerp clamps it, and the rig snaps onto the target.
            _transform.position = Vector3.Lerp(_transform.position, Target.ThisTransform.position, 9 * deltaTime);

            Vector3 offset = Target.ThisTransform.position - _camera.position;

            // A capsule of radius 0.3 along the segment from camera to target catches every
            // Building-layer collider touching the line of sight.
            Collider[] cs = Physics.OverlapCapsule(
                _camera.position,
                Target.ThisTransform.position,
                0.3f, LayerMask.GetMask(PhysicsCastLayerNames));

            for (int i = 0; i < cs.Length; ++i)
            {
                // Only colliders on the same object as a MeshRenderer are handled. A collider
                // whose mesh sits on a parent or child object is skipped.
                MeshRenderer mr = cs[i].transform.GetComponent<MeshRenderer>();

                if (mr == null)
                {
                    continue;
                }

                bool bYet = false;

                for (int j = 0; j < _obstructions.Count; ++j)
                {
                    if (_obstructions[j] == cs[i].transform)
                    {
                        bYet = true;
                    }
                }

                if (!bYet)
                {
                    _obstructions.Add(cs[i].transform);

                    // Keeps the material in use before the swap, which is the one put back when
                    // the object stops blocking.
                    _originMaterials[cs[i].transform] = mr.material;

                    mr.material = TransparentMat;
                }
            }

            // Walks backward so RemoveAt does not shift entries still to be visited. Any stored
            // obstruction missing from this frame's hits gets its material restored and leaves
            // both collections.
            for (int i = _obstructions.Count - 1; i >= 0; --i)
            {
                bool bYet = false;

                for (int j = 0; j < cs.Length; ++j)
                {
                    if (_obstructions[i] == cs[j].transform)
                    {
                        bYet = true;
                    }
                }

                if (!bYet)
                {
                    _obstructions[i].GetComponent<MeshRenderer>().material = _originMaterials[_obstructions[i]];

                    _originMaterials.Remove(_obstructions[i]);

                    _obstructions.RemoveAt(i);
                }
            }

            // Tiers are up to 30, then (30,100], (100,300], (300,500], (500,1000] and above 1000.
            // For example, Force 250 falls in the third tier, so the pivot aims for height 10 and
            // the camera for Z -13 with a 35-degree pitch.
            if (Target.Force <= 30)
            {
                DesiredPivotPositionY = PivotPositionY_1;
                DesiredPivotRotationY = PivotRotationY_1;
                DesiredCameraPositionZ = CameraPositionZ_1;
                DesiredCameraRotationX = CameraRotationX_1;
            }
            else if (Target.Force > 30 && Target.Force <= 100)
            {
                DesiredPivotPositionY = PivotPositionY_2;
                DesiredPivotRotationY = PivotRotationY_2;
                DesiredCameraPositionZ = CameraPositionZ_2;
                DesiredCameraRotationX = CameraRotationX_2;
            }
            else if (Target.Force > 100 && Target.Force <= 300)
            {
                DesiredPivotPositionY = PivotPositionY_3;
                DesiredPivotRotationY = PivotRotationY_3;
                DesiredCameraPositionZ = CameraPositionZ_3;
                DesiredCameraRotationX = CameraRotationX_3;
            }
            else if (Target.Force > 300 && Target.Force <= 500)
            {
                DesiredPivotPositionY = PivotPositionY_4;
                DesiredPivotRotationY = PivotRotationY_4;
                DesiredCameraPositionZ = CameraPositionZ_4;
                DesiredCameraRotationX = CameraRotationX_4;
            }
            else if (Target.Force > 500 && Target.Force <= 1000)
            {
                DesiredPivotPositionY = PivotPositionY_5;
                DesiredPivotRotationY = PivotRotationY_5;
                DesiredCameraPositionZ = CameraPositionZ_5;
                DesiredCameraRotationX = CameraRotationX_5;
            }
            else if (Target.Force > 1000)
            {
                DesiredPivotPositionY = PivotPositionY_6;
                DesiredPivotRotationY = PivotRotationY_6;
                DesiredCameraPositionZ = CameraPositionZ_6;
                DesiredCameraRotationX = CameraRotationX_6;
            }
        }

        // Only pivot height, pivot yaw, camera distance and camera pitch are eased; other
        // components are copied back unchanged. With 2 * deltaTime at 60 fps, each frame closes
        // about 3.3% of the gap. For example, pivot Y easing from 6 toward 9 reaches about 6.1
        // after the first frame.
        _temp.x = _pivot.localPosition.x;
        _temp.y = Mathf.Lerp(_pivot.localPosition.y, DesiredPivotPositionY, 2 * deltaTime);
        _temp.z = _pivot.localPosition.z;
        _pivot.localPosition = _temp;
        _temp.x = _pivot.localEulerAngles.x;
        _temp.y = DesiredPivotRotationY;
        _temp.z = _pivot.localEulerAngles.z;
        _pivot.localRotation = Quaternion.Slerp(_pivot.localRotation, Quaternion.Euler(_temp), 2 * Time.deltaTime);

        _temp.x = _camera.localPosition.x;
        _temp.y = _camera.localPosition.y;
        _temp.z = Mathf.Lerp(_camera.localPosition.z, DesiredCameraPositionZ, 2 * deltaTime);
        _camera.localPosition = _temp;

        _temp.x = DesiredCameraRotationX;
        _temp.y = _camera.localEulerAngles.y;
        _temp.z = _camera.localEulerAngles.z;
        _camera.localRotation = Quaternion.Slerp(_camera.localRotation, Quaternion.Euler(_temp), 2 * Time.deltaTime);
    }
    /// <summary>
    /// Draws the line of sight that the obstruction test uses. It relies on Start having run,
    /// because _camera is unset before then.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        if (Target != null)
        {
            Gizmos.DrawLine(_camera.position, Target.ThisTransform.position);
        }
    }
}
