/*
 * Tests PlayerDetected vision triggers of each kind, front, rear, camera and run-on-sight, and the
 * RunCirclesNavMesh patrol. The Vision helper attaches a trigger child to a parent together with a
 * hidden caught text. PatrollingGuard adds a two-point patrol so the tests can check that
 * detection stops patrolling. Trigger events are sent by hand, and Host.Run lets the reactions
 * play out.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

public class VisionTests : SceneTest
{
    PlayerDetected Vision(GameObject parent, PlayerDetected.VisionType visionType)
    {
        // The vision is a trigger child placed on its parent, and parentEnemyObject ties the
        // sighting back to that parent.
        GameObject g = Child(parent, "Vision");
        g.AddComponent<BoxCollider>().isTrigger = true;
        PlayerDetected vision = g.AddComponent<PlayerDetected>();
        vision.parentEnemyObject = parent;
        vision.visionType = visionType;
        vision.caughtText = new GameObject("CaughtText");
        vision.caughtText.AddComponent<Text>();
        vision.caughtText.SetActive(false);
        return vision;
    }

    EnemyAI PatrollingGuard(Vector3 position)
    {
        EnemyAI guard = Guard(position);
        // The two patrol points lie 10 units either side of the guard along z.
        guard.gameObject.AddComponent<RunCirclesNavMesh>().points = new[] { Point(position.x, 10), Point(position.x, -10) };
        return guard;
    }

    [Fact]
    public void FrontVisionSeesThePlayerOnlyInItsTriggerAndPastNoWall()
    {
        EnemyAI guard = PatrollingGuard(new Vector3(6, 0, 0));
        NPCScript partner = Bystander(new Vector3(-6, 0, 0), Point(-20, 0));
        guard.partners = new[] { partner.gameObject };
        guard.alertPartnersAfter = EnemyAI.AlertPartnersAfter.PlayerDetected;
        PlayerDetected vision = Vision(guard.gameObject, PlayerDetected.VisionType.FrontVision);
        // A wall of radius 2 at x = 3 lies on the line between the guard at x = 6 and the player
        // at the origin.
        GameObject wall = Body("Wall", "Untagged", new Vector3(3, 0, 0));
        wall.GetComponent<Collider>().radius = 2;
        Host.Run(0.02f);
        // While patrolling, the guard's stopping distance is 0.1.
        Assert.Equal(0.1f, guard.GetComponent<NavMeshAgent>().stoppingDistance);

        // With the wall in the way, half a second inside the trigger does not detect the player.
        // After the player exits and the wall is hidden, there is still nothing to detect without
        // a new entry.
        vision.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Host.Run(0.5f);
        Assert.False(guard.playerDetected);
        vision.gameObject.SendMessage("OnTriggerExit", player.GetComponent<Collider>());
        wall.SetActive(false);
        Host.Run(0.5f);
        Assert.False(guard.playerDetected);

        // Entering again with a clear line detects within one frame. Patrolling stops, the
        // stopping distance returns to 1.5, the speed becomes 0.8, and the bystander partner
        // panics. The vision object then switches itself off.
        vision.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Host.Run(0.02f);
        Assert.True(guard.playerDetected);
        Assert.False(guard.GetComponent<RunCirclesNavMesh>().enabled);
        Assert.Equal(1.5f, guard.GetComponent<NavMeshAgent>().stoppingDistance);
        Assert.Equal(0.8f, guard.GetComponent<NavMeshAgent>().speed);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);
        Assert.True(partner.animator.GetBool("PanicStand"));
        Assert.False(vision.gameObject.activeSelf);
        Host.Run(10);
        Assert.True(Vector3.Distance(guard.transform.position, player.transform.position) <= 1.5f);
    }

    [Fact]
    public void CameraSightingShowsTheCaughtTextFailsTheLevelAndSetsItsGuardChasing()
    {
        // The stand-alone camera has no guard, so its sighting shows the caught text and fails the
        // level a second later. The camera on the guard sets that guard chasing instead.
        PlayerDetected camera = Vision(Body("CCTV", "Untagged", new Vector3(0, 2, 6)), PlayerDetected.VisionType.Camera);
        EnemyAI guard = PatrollingGuard(new Vector3(6, 0, 0));
        PlayerDetected guardCamera = Vision(guard.gameObject, PlayerDetected.VisionType.Camera);
        Host.Run(0.02f);

        camera.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        guardCamera.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Host.Run(0.02f);
        Assert.True(camera.caughtText.activeSelf);
        Assert.False(camera.gameObject.activeSelf);
        Assert.True(guard.playerDetected);
        Assert.False(guard.GetComponent<RunCirclesNavMesh>().enabled);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);
        Assert.False(levelFailedScreen.activeSelf);
        Host.Run(1);
        Assert.True(levelFailedScreen.activeSelf);
    }

    [Fact]
    public void RunOnSightSendsTheParentAwayAndFailsTheLevelTwoSecondsLater()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        guard.GetComponent<AICharacterControl>().enabled = true;
        PlayerDetected vision = Vision(guard.gameObject, PlayerDetected.VisionType.RunOnSight);
        // The parent is sent toward (20,0), away from its start at x = 6.
        vision.runOnSightTarget = Point(20, 0);
        Host.Run(0.02f);

        vision.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        // After 1.5 s the caught text reads the seen message, and the guard is moving at speed 1
        // past x = 7. The level fails in the next 0.6 s, about two seconds after the sighting.
        Host.Run(1.5f);
        Assert.Equal("You were seen !", vision.caughtText.GetComponent<Text>().text);
        Assert.True(vision.caughtText.activeSelf);
        Assert.Equal(1, guard.GetComponent<NavMeshAgent>().speed);
        Assert.True(guard.transform.position.x > 7);
        Assert.False(levelFailedScreen.activeSelf);
        Host.Run(0.6f);
        Assert.True(levelFailedScreen.activeSelf);
    }

    [Fact]
    public void RearVisionCatchesAStandingPlayerWithoutSightButNotACrouchingOne()
    {
        EnemyAI guard = PatrollingGuard(new Vector3(6, 0, 0));
        PlayerDetected vision = Vision(guard.gameObject, PlayerDetected.VisionType.RearVision);
        // The wall blocks the line from guard to player, so any detection here happens without
        // line of sight.
        Body("Wall", "Untagged", new Vector3(3, 0, 0)).GetComponent<Collider>().radius = 2;
        GameObject disguise = Body("PoliceDisguise", "Player", Vector3.zero);
        Host.Run(0.02f);

        // A crouching player and a Player-tagged disguise object both stay inside the rear trigger
        // without being detected.
        playerController.crouch = true;
        vision.gameObject.SendMessage("OnTriggerStay", player.GetComponent<Collider>());
        playerController.crouch = false;
        vision.gameObject.SendMessage("OnTriggerStay", disguise.GetComponent<Collider>());
        Assert.False(guard.playerDetected);

        // A standing player is caught at once: patrolling stops, the target is set, and the vision
        // switches off.
        vision.gameObject.SendMessage("OnTriggerStay", player.GetComponent<Collider>());
        Assert.True(guard.playerDetected);
        Assert.False(guard.GetComponent<RunCirclesNavMesh>().enabled);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);
        Assert.False(vision.gameObject.activeSelf);
    }

    [Fact]
    public void PatrolWalksRoundItsPointsInALoop()
    {
        EnemyAI guard = Guard(new Vector3(0, 0, 5));
        Transform[] points = { Point(5, 5), Point(5, 10), Point(0, 10) };
        guard.gameObject.AddComponent<RunCirclesNavMesh>().points = points;

        string visits = "";
        // 800 steps of 0.02 s give 16 s of patrol. An index is appended only when the guard is
        // within 0.15 of that point and the index differs from the last one recorded.
        for (int step = 0; step < 800; step++)
        {
            Host.Run(0.02f);
            for (int i = 0; i < points.Length; i++)
            {
                if (Vector3.Distance(guard.transform.position, points[i].position) < 0.15f && !visits.EndsWith(i.ToString()))
                {
                    visits += i;
                }
            }
        }
        // The prefix "0120120" shows the guard visits the three points in order and wraps back to
        // point 0, rather than stopping at the last one.
        Assert.StartsWith("0120120", visits);
    }
}
