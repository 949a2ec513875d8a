// Stand-in for UnityEngine.AI: NavMeshAgent on an open flat NavMesh (straight moves toward the destination), NavMesh queries.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // Open flat ground at height 0 everywhere.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Unity searches the baked NavMesh for the nearest point; this stub drops the point to
            // height 0, succeeds when its height is within maxDistance and ignores areaMask.
            var p = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
            hit = new NavMeshHit { position = p };
            return Mathf.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
        Vector3 dest;
        public float speed = 3.5f;
        public float acceleration = 8f;
        public float radius = 0.5f;
        public float stoppingDistance;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        [System.NonSerialized] bool hasPath;

        public NavMeshAgent() { agents.Add(this); }

        public Vector3 destination { get { return hasPath ? dest : transform.position; } set { SetDestination(value); } }
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("SetDestination can only be called on an active agent"); return false; }
            dest = target;
            hasPath = true;
            return true;
        }
        public void Move(Vector3 offset)
        {
            if (!isActiveAndEnabled) { Debug.LogError("Move can only be called on an active agent"); return; }
            transform.position += offset;
        }

        internal static void StepAll(float dt)
        {
            agents.RemoveAll(a => a.destroyed);
            foreach (NavMeshAgent a in agents.ToArray())
                if (a.gameObject != null && a.gameObject.inScene && a.isActiveAndEnabled) a.Step(dt);
        }

        void Step(float dt)
        {
            if (!hasPath) return;
            Vector3 to = dest - transform.position;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 1e-4f)) return;
            // Constant speed straight at the target; unlike Unity's agent, acceleration, radius
            // and avoidance are ignored.
            transform.position += to / dist * Mathf.Min(speed * dt, dist);
            if ((to.x * to.x + to.z * to.z) > 1e-8f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        }
    }
}
