using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Patrol: walks the NavMeshAgent round the points in a loop while enabled. The agent's own
/// stopping distance is kept in nmaStoppingDistance, for the chase to restore when this is turned
/// off.
/// </summary>
public class RunCirclesNavMesh : MonoBehaviour
{
    public Transform[] points;
    public float nmaStoppingDistance;

    NavMeshAgent nma;
    int currentPoint;

    void Start()
    {
        nma = GetComponent<NavMeshAgent>();
        nmaStoppingDistance = nma.stoppingDistance;
        // Small, so the patrol walks right up to each point before turning to the next.
        nma.stoppingDistance = 0.1f;
        nma.SetDestination(points[currentPoint].position);
    }

    void Update()
    {
        if (nma.remainingDistance <= nma.stoppingDistance)
        {
            currentPoint = (currentPoint + 1) % points.Length;
            nma.SetDestination(points[currentPoint].position);
        }
    }
}
