// Stand-in for UnityStandardAssets.Cameras.AbstractTargetFollower: a rig that follows m_Target, calling
// FollowTarget(deltaTime) in FixedUpdate or LateUpdate, or when code calls ManualUpdate, per its update type.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class AbstractTargetFollower : MonoBehaviour
    {
        public enum UpdateType { FixedUpdate, LateUpdate, ManualUpdate }

        [SerializeField] protected Transform m_Target;
        [SerializeField] UpdateType m_UpdateType;

        public Transform Target { get { return m_Target; } }
        public virtual void SetTarget(Transform newTransform) { m_Target = newTransform; }

        protected abstract void FollowTarget(float deltaTime);

        protected virtual void FixedUpdate() { if (m_UpdateType == UpdateType.FixedUpdate) Follow(Time.deltaTime); }
        protected virtual void LateUpdate() { if (m_UpdateType == UpdateType.LateUpdate) Follow(Time.deltaTime); }
        public void ManualUpdate() { if (m_UpdateType == UpdateType.ManualUpdate) Follow(Time.deltaTime); }

        void Follow(float deltaTime) { if (m_Target != null) FollowTarget(deltaTime); }
    }
}
