using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

public class GuardTests : SceneTest
{
    [Fact]
    public void J1_AutoTargetingGuardClosesOnThePlayer()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        guard.autoTargetPlayer = true;

        Host.Run(4);

        Assert.False(guard.GetComponent<Rigidbody>().isKinematic);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);
        Assert.True(Vector3.Distance(guard.transform.position, player.transform.position) <= guard.GetComponent<NavMeshAgent>().stoppingDistance);
    }
}
