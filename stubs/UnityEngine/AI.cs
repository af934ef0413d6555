// Stand-in for the Unity engine's navigation (UnityEngine.AI): NavMeshAgent as state. There is no
// nav mesh and no path finding: the whole ground counts as nav mesh and an agent never has a path.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float radius = 0.5f;
        public bool isStopped;

        /// <summary>True while the agent is enabled on an active object.</summary>
        public bool isOnNavMesh
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        /// <summary>Drops the agent's path; it has none here.</summary>
        public void ResetPath()
        {
        }
    }
}
