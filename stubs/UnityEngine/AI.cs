// Stand-in for the Unity engine: NavMeshAgent (straight-line moves, no navmesh).
using System;

namespace UnityEngine.AI
{
    // SetDestination moves the object straight there at speed (scaled time, once a frame), facing the way it goes.
    public class NavMeshAgent : Behaviour
    {
        private bool hasPath;
        private Vector3 target;

        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }

        // Distance left to the destination; 0 when there is none.
        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, target) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }

        internal void Move(float deltaTime)
        {
            if (!hasPath || isStopped) return;
            Vector3 from = transform.position;
            Vector3 to = Vector3.MoveTowards(from, target, speed * deltaTime);
            Vector3 flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (flat.sqrMagnitude > 1E-10f) transform.rotation = Quaternion.LookRotation(flat);
            transform.position = to;
        }
    }
}
