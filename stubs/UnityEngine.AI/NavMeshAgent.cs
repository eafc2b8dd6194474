// Stands in for UnityEngine.AI.NavMeshAgent: walks straight to its destination at its speed each frame, facing where it goes.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public bool isStopped;

        Vector3 destination;
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        // The turn is made at once rather than at angularSpeed.
        void Update()
        {
            if (!hasPath || isStopped)
                return;
            Vector3 way = destination - transform.position;
            float step = speed * Time.deltaTime;
            if (way.magnitude <= step)
            {
                transform.position = destination;
                hasPath = false;
                return;
            }
            transform.position += way.normalized * step;
            Vector3 flat = new Vector3(way.x, 0f, way.z);
            if (flat != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(flat);
        }

        // A disabled agent loses its path, as in Unity.
        void OnDisable()
        {
            hasPath = false;
        }
    }
}
