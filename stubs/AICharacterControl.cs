// Stand-in for AICharacterControl from Unity's Standard Assets (no registry serves it): while
// enabled, it sends its NavMeshAgent to the target's position each frame.
using UnityEngine;
using UnityEngine.AI;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class AICharacterControl : MonoBehaviour
    {
        public Transform target;

        void Update()
        {
            if (target != null)
            {
                GetComponent<NavMeshAgent>().SetDestination(target.position);
            }
        }

        public void SetTarget(Transform target)
        {
            this.target = target;
        }
    }
}
