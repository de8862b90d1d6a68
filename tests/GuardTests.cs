/*
 * Checks EnemyAI guards in a shared scene: chasing the player, unarmed melee timing, forearm hits,
 * armed firing, taking hits, death, partner alerts, click targeting, losing the chase, and start
 * animations. Each test builds guards with SceneTest.Guard and advances time through Host.Run, so
 * the expected states are tied to elapsed seconds. Some paths are forced directly with
 * SendMessage, such as collisions, animator events, Fire and OnMouseDown. The empty log is the
 * check that no script threw an exception.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

public class GuardTests : SceneTest
{
    [Fact]
    public void AutoTargetingGuardClosesOnThePlayer()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        guard.autoTargetPlayer = true;

        // In four seconds the guard at x = 6 leaves its kinematic idle state, takes the player as
        // its target, and closes to within its stopping distance of 1.5.
        Host.Run(4);

        Assert.False(guard.GetComponent<Rigidbody>().isKinematic);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);
        Assert.True(Vector3.Distance(guard.transform.position, player.transform.position) <= guard.GetComponent<NavMeshAgent>().stoppingDistance);
    }

    [Fact]
    public void UnarmedGuardInReachPunchesThenHitsStickAndRepeats()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        guard.autoTargetPlayer = true;
        // With reHitTime set to 1, each attack step below is one second apart.
        guard.reHitTime = 1;
        Animator animator = guard.GetComponent<Animator>();

        // At 1.5 s the guard is in reach and in fight stance but has not punched yet.
        Host.Run(1.5f);
        Assert.True(animator.GetBool("FightStance"));
        Assert.False(animator.GetBool("Punch"));
        // At 2.5 s it punches, at 3.5 s it hits with the stick, and after the Punch trigger is
        // reset it punches again at 4.5 s, so the cycle repeats.
        Host.Run(1);
        Assert.True(animator.GetBool("Punch"));
        Assert.False(animator.GetBool("HitStick"));
        Host.Run(1);
        Assert.True(animator.GetBool("HitStick"));
        animator.ResetTrigger("Punch");
        Host.Run(1);
        Assert.True(animator.GetBool("Punch"));

        // Moving the player 20 units away drops the fight stance within 0.1 s. No punch follows
        // for 2.5 s, and after 10 s of chasing the guard is back in reach and punching again.
        player.transform.position = new Vector3(-20, 0, 0);
        Host.Run(0.1f);
        Assert.False(animator.GetBool("FightStance"));
        animator.ResetTrigger("Punch");
        Host.Run(2.5f);
        Assert.False(animator.GetBool("Punch"));
        Host.Run(10);
        Assert.True(animator.GetBool("Punch"));
    }

    [Fact]
    public void ForearmHurtsThePlayerOncePerHittingWindow()
    {
        EnemyAI guard = Guard(new Vector3(1, 0, 0));
        Collider playerCollider = player.GetComponent<Collider>();
        // The first frame runs the scripts' setup before any trigger is sent.
        Host.Run(0.02f);

        // Outside a hitting window, the forearm touching the player does no damage.
        guard.forearm.SendMessage("OnTriggerEnter", playerCollider);
        Assert.Equal(100, playerController.currentHealth);

        guard.gameObject.SendMessage("SetHittingTrue");
        // Inside one window, two touches deal the HitCheck damage of 10 only once: 100 → 90.
        guard.forearm.SendMessage("OnTriggerEnter", playerCollider);
        guard.forearm.SendMessage("OnTriggerEnter", playerCollider);
        Assert.Equal(90, playerController.currentHealth);

        guard.gameObject.SendMessage("SetHittingTrue");
        // A new window opened and then left for 1.6 s has ended, so a later touch does no damage.
        Host.Run(1.6f);
        guard.forearm.SendMessage("OnTriggerEnter", playerCollider);
        Assert.Equal(90, playerController.currentHealth);

        // Once the forearm object is renamed, its touches no longer hurt even inside a fresh
        // window.
        guard.forearm.name = "mixamorig:RightHand";
        guard.gameObject.SendMessage("SetHittingTrue");
        guard.forearm.SendMessage("OnTriggerEnter", playerCollider);
        Assert.Equal(90, playerController.currentHealth);
    }

    [Fact]
    public void ArmedGuardAimsFiresThreeShotsThenOneEveryFiveSecondsAndHurtsItsTarget()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        guard.autoTargetPlayer = true;
        // A stopping distance of 4 keeps the armed guard at range rather than closing to melee.
        guard.GetComponent<NavMeshAgent>().stoppingDistance = 4;
        WeaponManagerScript weapons = Arm(guard.gameObject, "Player");
        Animator animator = guard.GetComponent<Animator>();

        int shots = 0;
        // One hundred 0.02 s steps cover 2 s. Fire is counted and reset on each step, so every
        // trigger is seen exactly once.
        for (int step = 0; step < 100; step++)
        {
            Host.Run(0.02f);
            if (animator.GetBool("Fire")) shots++;
            animator.ResetTrigger("Fire");
        }
        Assert.True(animator.GetBool("Aim"));
        // The opening burst is three shots. The guard stays at y = 0 and faces the player to
        // within a dot product of 0.99.
        Assert.Equal(3, shots);
        Assert.Equal(0, guard.transform.position.y);
        Assert.True(Vector3.Dot(guard.transform.forward, (player.transform.position - guard.transform.position).normalized) > 0.99f);
        // About five seconds after the burst, a single follow-up shot is fired.
        Host.Run(4.8f);
        Assert.True(animator.GetBool("Fire"));

        Assert.Same(player, weapons.lastTarget);
        // Firing at the player as lastTarget applies the gun's damage of 25, leaving 75, and shows
        // the muzzle flash.
        guard.gameObject.SendMessage("Fire");
        Assert.Equal(75, playerController.currentHealth);
        Assert.True(weapons.weapons[0].muzzleFlash.activeSelf);

        // With no lastTarget a shot does no damage, but it still plays its sound, so two clips
        // have been played.
        weapons.lastTarget = null;
        guard.gameObject.SendMessage("Fire");
        Assert.Equal(75, playerController.currentHealth);
        Assert.Equal(2, weapons.weapons[0].GetComponent<AudioSource>().playedClips.Count);
    }

    [Fact]
    public void HitGuardBleedsLosesHealthTurnsAggressiveAlertsPartnersOnceAndFailsTheLevel()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        EnemyAI partner = Guard(new Vector3(-6, 0, 0));
        guard.partners = new[] { partner.gameObject };
        guard.alertPartnersAfter = EnemyAI.AlertPartnersAfter.OnHit;
        // This flag makes the guard's death fail the level.
        guard.levelFailIfKilled = true;
        Host.Run(0.02f);
        Animator animator = guard.GetComponent<Animator>();
        // StartAnim is set by hand so the test can check that a hit clears it.
        animator.SetBool("StartAnim", true);

        // The first hit of 30 leaves 70. It stops the start animation, plays the hit trigger and
        // one clip, switches the guard to chasing with its agent on, and alerts the partner
        // because alertPartnersAfter is OnHit.
        guard.GetHit(30, true);

        Assert.False(animator.GetBool("StartAnim"));
        Assert.True(animator.GetBool("GetHit"));
        Assert.True(guard.playerDetected);
        Assert.True(guard.GetComponent<NavMeshAgent>().enabled);
        Assert.Equal(70, guard.GetComponent<HealthManager>().health);
        Assert.Single(guard.GetComponent<AudioSource>().playedClips);
        // The blood is spawned at a fixed height, checked to three decimals.
        Assert.Equal(1.37f, GameObject.Find("Blood(Clone)").transform.position.y, 3);
        Assert.True(partner.playerDetected);
        Assert.Same(player.transform, partner.GetComponent<AICharacterControl>().target);

        partner.playerDetected = false;
        // The second hit, passed false, leaves the reset partner undetected and brings health down
        // to 40.
        guard.GetHit(30, false);
        Assert.False(partner.playerDetected);
        Assert.Equal(40, guard.GetComponent<HealthManager>().health);
        Host.Run(1);
        Assert.False(levelFailedScreen.activeSelf);
        // 40 more brings health to 0, and with levelFailIfKilled the level fails one second later.
        guard.GetHit(40, false);
        Host.Run(1);
        Assert.True(levelFailedScreen.activeSelf);
    }

    [Fact]
    public void DeadGuardCountsOnceRunsTheLevelRulesAndStops()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        GameObject exit = new GameObject("Exit"), later = new GameObject("Later"), door = new GameObject("Door"), pickup = new GameObject("Pickup");
        exit.SetActive(false);
        later.SetActive(false);
        // The enable rules: Exit is on once all enemies are killed, with levelEnemies = 1. Later
        // needs 2 kills, per index 1 of numberOfEnemies2, so it stays off.
        guard.enableObject = new[] { exit, later };
        guard.enableAfter = new[] { EnemyAI.EnableAfter.AllEnemiesKilled, EnemyAI.EnableAfter.NumberOfEnemies };
        guard.numberOfEnemies2 = new[] { 0, 2 };
        guard.disableobject = new[] { door };
        // Door is disabled at 1 kill, per numberOfEnemies4.
        guard.disableAfter = new[] { EnemyAI.DisableAfter.NumberOfEnemiesDisableAfter };
        guard.numberOfEnemies4 = new[] { 1 };
        guard.instantiateObject = new[] { pickup };
        guard.instantiateAfter = new[] { EnemyAI.EnableAfter.ThisEnemyKilled };
        guard.gameObject.AddComponent<RunCirclesNavMesh>().points = new[] { Point(6, 5) };
        GameObject radar = Child(guard.gameObject, "radarSprite");
        radar.AddComponent<SpriteRenderer>();
        Host.Run(0.02f);

        // 150 damage clamps health to 0 rather than going negative. The further hit of 10 must not
        // count the death a second time, so enemiesDefeated stays at 1.
        guard.GetHit(150, false);
        guard.GetHit(10);

        Assert.True(guard.isDead);
        Assert.Equal(0, guard.GetComponent<HealthManager>().health);
        Assert.Equal("Untagged", guard.tag);
        Assert.Equal(1, gameManager.enemiesDefeated);
        Assert.True(exit.activeSelf);
        Assert.False(later.activeSelf);
        Assert.False(door.activeSelf);
        // The pickup is instantiated at a fixed height.
        Assert.Equal(0.1f, GameObject.Find("Pickup(Clone)").transform.position.y, 3);
        Assert.False(guard.forearm.GetComponent<BoxCollider>().enabled);
        Assert.False(guard.forearm.GetComponent<HitCheck>().enabled);
        Assert.False(guard.GetComponent<RunCirclesNavMesh>().enabled);
        Assert.False(guard.GetComponent<AICharacterControl>().enabled);
        Assert.False(guard.GetComponent<CapsuleCollider>().enabled);
        Assert.False(guard.enabled);
        Assert.False(guard.GetComponent<NavMeshAgent>().enabled);
        Assert.True(guard.GetComponent<Rigidbody>().isKinematic);
        Assert.True(guard.GetComponent<Animator>().GetBool("Dead"));
        Assert.False(radar.activeSelf);

        EnemyAI second = Guard(new Vector3(0, 0, 6));
        EnemyAI third = Guard(new Vector3(0, 0, -6));
        Host.Run(0.02f);
        // The animator callback kills the second guard.
        second.gameObject.SendMessage("CallGetHitFromAnimator");
        // A collision with an NPC-tagged object leaves the guard alive, but one with a
        // MorphineTruck-tagged object kills it.
        third.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = new GameObject("Bus") { tag = "NPC" } });
        Assert.False(third.isDead);
        third.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = new GameObject("Truck") { tag = "MorphineTruck" } });
        Assert.True(second.isDead);
        Assert.True(third.isDead);
        // None of these three deaths spawned blood.
        Assert.Null(GameObject.Find("Blood(Clone)"));
    }

    [Fact]
    public void AlertedPartnersPanicAndFleeOrChaseWhileTheDeadStayStill()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        EnemyAI partner = Guard(new Vector3(-6, 0, 0));
        NPCScript bystander = Bystander(new Vector3(0, 0, 6), Point(0, 20));
        NPCScript dead = Bystander(new Vector3(0, 0, -6), Point(0, -20));
        guard.partners = new[] { partner.gameObject, bystander.gameObject, dead.gameObject };
        Host.Run(0.02f);
        // The dead bystander is marked dead after setup so the alert can be seen to skip it.
        dead.isDead = true;

        // The default alertPartnersAfter value does not alert when AlertPartners is called.
        guard.AlertPartners();
        Assert.False(partner.playerDetected);

        guard.alertPartnersAfter = EnemyAI.AlertPartnersAfter.PlayerDetected;
        // Under PlayerDetected, the call sets the partner guard chasing with a non-kinematic body,
        // and makes the live bystander stand in panic.
        guard.AlertPartners();
        Assert.True(partner.playerDetected);
        Assert.False(partner.GetComponent<Rigidbody>().isKinematic);
        Assert.Same(player.transform, partner.GetComponent<AICharacterControl>().target);
        Assert.True(bystander.animator.GetBool("PanicStand"));
        // The bystander starts fleeing between 4.9 and 5.1 s after the alert, at speed 1.
        Host.Run(4.9f);
        Assert.False(bystander.isRunToSafe);
        Host.Run(0.2f);
        Assert.True(bystander.isRunToSafe);
        Assert.Equal(1, bystander.GetComponent<NavMeshAgent>().speed);
        Assert.False(dead.animator.GetBool("PanicStand"));
        Assert.False(dead.isRunToSafe);
        // Over those 5.1 s the partner guard, starting 6 units away, has moved closer to the
        // player.
        Assert.True(Vector3.Distance(partner.transform.position, player.transform.position) < 6);
    }

    [Fact]
    public void ClickedGuardIsFacedByThePlayerAndItsWeaponHitsIt()
    {
        EnemyAI guard = Guard(new Vector3(3, 0, 3));
        WeaponManagerScript weapons = Arm(player, "Enemy");
        Host.Run(0.02f);
        Assert.Null(weapons.lastTarget);

        // Clicking a guard turns the player toward it within a frame. The guard at (3,0,3) lies
        // along the normalised (3,0,3) direction, so the player's weapon now sees an enemy and a
        // shot takes 100 → 75.
        guard.gameObject.SendMessage("OnMouseDown");
        Host.Run(0.02f);

        Assert.True(Vector3.Dot(player.transform.forward, new Vector3(3, 0, 3).normalized) > 0.99f);
        Assert.True(weapons.lookingAtEnemy);
        player.SendMessage("Fire");
        Assert.Equal(75, guard.GetComponent<HealthManager>().health);
    }

    [Fact]
    public void ChaseEndsOnlyWhenThePlayerIsOnAnotherLevel()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        guard.autoTargetPlayer = true;
        Host.Run(0.02f);
        // The reachability check is started by hand after the first frame.
        guard.StartCoroutine(guard.CheckTargetReachable());

        // After 2.1 s on the same level, the guard is still chasing.
        Host.Run(2.1f);
        Assert.True(guard.playerDetected);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);

        // Lifting the player 3 units ends the chase within 2 s and clears the target. Four more
        // seconds show no exception reaching the log.
        player.transform.position = new Vector3(0, 3, 0);
        Host.Run(2);
        Assert.False(guard.playerDetected);
        Assert.Null(guard.GetComponent<AICharacterControl>().target);
        Host.Run(4);
        Assert.Equal("", log.ToString());
    }

    [Fact]
    public void StartAnimationPlaysAtStartAndWhenReEnabled()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        // The start animation names are set before the first frame, so the setup code plays them.
        guard.startAnim = "Sitting";
        NPCScript bystander = Bystander(new Vector3(-6, 0, 0));
        bystander.startAnim = "Talking";
        Animator animator = guard.GetComponent<Animator>();

        Host.Run(0.02f);
        Assert.Equal("", log.ToString());
        Assert.True(animator.GetBool("StartAnim"));
        Assert.Equal("Sitting", animator.playedState);
        Assert.True(bystander.animator.GetBool("StartAnim"));
        Assert.Equal("Talking", bystander.animator.playedState);

        // The flag and the played state are cleared, then the guard is disabled and re-enabled
        // across frames. This shows that enabling alone replays "Sitting".
        animator.SetBool("StartAnim", false);
        animator.playedState = null;
        guard.enabled = false;
        Host.Run(0.02f);
        guard.enabled = true;
        Host.Run(0.02f);
        Assert.True(animator.GetBool("StartAnim"));
        Assert.Equal("Sitting", animator.playedState);
    }
}
