/*
 * Abstract target-following rig: on Awake it finds the camera among its children and takes that
 * camera's direct parent as the pivot.
 */
using UnityEngine;
using DG.Tweening;

namespace UnityStandardAssets.Cameras
{
    public abstract class PivotBasedCameraRig : AbstractTargetFollower
    {
        // A reference to the object that will be the parent of the camera
        public Transform PivotObj;

        // A reference to the actual camera in the scene
        public Transform CamraObj;

        protected Vector3 m_LastTargetPosition;

        protected virtual void Awake ()
        {
            // find the actual camera object in the scene
            CamraObj = GetComponentInChildren<Camera>().transform;
            // PivotObj is overwritten with the camera's parent, replacing any value assigned
            // beforehand.
            PivotObj = CamraObj.parent;
        }
    }
}
