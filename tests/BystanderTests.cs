/*
 * Drives bystanders (NPCScript) through a shared scene and checks how they react to the player, to
 * guards and to damage. The first test covers being aimed at: the bystander panics, flees, and
 * calms once the aim moves on. The second covers choosing safe points and a guard taking over the
 * chase. The last two cover hits, partner alerts, fleeing and level failure, then death and the
 * level rules it runs. Time advances only through Host.Run, so each assertion is placed by the
 * seconds elapsed before it.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

public class BystanderTests : SceneTest
{
    [Fact]
    public void AimedAtBystanderPanicsFleesAfterTwoSecondsAndCalmsWhenAimMovesOn()
    {
        // The NPC tag reaches the weapon manager through the captive tags Arm adds, so a bystander
        // can become lastTarget even though only "Enemy" is passed here.
        WeaponManagerScript weapons = Arm(player, "Enemy");
        // The player stands at the origin with the default forward of +z, so a bystander at
        // (0,0,5) is in its aim from the first frame.
        NPCScript held = Bystander(new Vector3(0, 0, 5), Point(20, 5));
        Host.Run(0.02f);
        Assert.True(held.isTargeted);
        Assert.True(held.animator.GetBool("PanicAfraid"));
        Assert.Same(held.gameObject, weapons.lastTarget);
        // Two more seconds of aim turn panic into flight: the bystander can no longer be targeted
        // and heads for its only safe point.
        Host.Run(2);
        Assert.False(held.canBeTargeted);
        Assert.Same(held.safePoints[0], held.GetComponent<AICharacterControl>().target);
        player.SendMessage("Fire");
        // A hit takes away the gun's damage, so 100 - 25 = 75, and this works even while the
        // bystander is fleeing.
        Assert.Equal(75, held.GetComponent<HealthManager>().health);

        NPCScript released = Bystander(new Vector3(-5, 0, 0), Point(-20, 0));
        EnemyAI guard = Guard(new Vector3(0, 0, -5));
        GameObject wall = Body("Wall", "Untagged", new Vector3(5, 0, 0));
        player.transform.LookAt(released.transform);
        // One second of aim marks the second bystander as targeted before the aim moves on.
        Host.Run(1);
        Assert.True(released.isTargeted);
        player.transform.LookAt(guard.transform);
        // After 1.5 s on the guard, the released bystander's panic flag clears and it can be
        // targeted again; the weapon manager now reports the guard.
        Host.Run(1.5f);
        Assert.False(released.isTargeted);
        Assert.False(released.animator.GetBool("PanicAfraid"));
        Assert.True(released.canBeTargeted);
        Assert.True(weapons.lookingAtEnemy);
        Assert.Same(guard.gameObject, weapons.lastTarget);

        player.transform.LookAt(wall.transform);
        // A wall is neither an enemy nor a captive, so the enemy flag and lastTarget both clear
        // within a single frame.
        Host.Run(0.02f);
        Assert.False(weapons.lookingAtEnemy);
        Assert.Null(weapons.lastTarget);

        // Each aim lasts only one frame: the bystander, then an empty point, then the guard. The
        // end state should reflect only the final aim.
        foreach (Transform aim in new[] { released.transform, Point(-20, -20), guard.transform })
        {
            player.transform.LookAt(aim);
            Host.Run(0.02f);
        }
        Assert.True(weapons.lookingAtEnemy);
        Assert.Same(guard.gameObject, weapons.lastTarget);
    }

    [Fact]
    public void FleeingBystanderPicksAnotherSafePointAndHandsThePlayerToAGuard()
    {
        // Three safe points let every call to RunToSafePoint pick an index other than the current
        // one, which the loop checks ten times in a row.
        NPCScript bystander = Bystander(new Vector3(0, 0, 5), Point(10, 0), Point(-10, 0), Point(0, 10));
        NPCScript loner = Bystander(new Vector3(0, 0, -5), Point(0, -10));
        Host.Run(0.02f);
        bystander.StartPanicAfraid();
        for (int i = 0; i < 10; i++)
        {
            int previous = bystander.currentSafePoint;
            bystander.RunToSafePoint();
            Assert.NotEqual(previous, bystander.currentSafePoint);
        }
        Assert.False(bystander.isTargeted);
        // Flight speed is expected to be 1.
        Assert.Equal(1, bystander.GetComponent<NavMeshAgent>().speed);
        // With a single safe point there is no other index to choose, so two calls both leave the
        // target on point 0.
        loner.RunToSafePoint();
        loner.RunToSafePoint();
        Assert.Same(loner.safePoints[0], loner.GetComponent<AICharacterControl>().target);

        EnemyAI guard = Guard(new Vector3(10, 0, 5));
        // Once the guard itself is the only safe point, arriving there ends the flight, clears the
        // bystander's target and sets the guard chasing the player.
        bystander.safePoints = new[] { guard.transform };
        bystander.isRunToSafe = true;
        bystander.RunToSafePoint();
        Host.Run(10);
        Assert.False(bystander.isRunToSafe);
        Assert.Null(bystander.GetComponent<AICharacterControl>().target);
        Assert.True(guard.playerDetected);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);
    }

    [Fact]
    public void HitBystanderAlertsPartnersOnceAndFleesFiveSecondsAfterTheLastHit()
    {
        NPCScript bystander = Bystander(new Vector3(0, 0, 5), Point(0, 20));
        NPCScript partner = Bystander(new Vector3(5, 0, 5), Point(20, 20));
        NPCScript silent = Bystander(new Vector3(-5, 0, 5), Point(-20, 20));
        EnemyAI guard = Guard(new Vector3(0, 0, -5));
        silent.getHitAudio = new AudioClip[0];
        bystander.partners = new[] { partner.gameObject, guard.gameObject };
        Host.Run(0.02f);
        // The partner is already running the flight coroutine before any hit, so the alert's
        // effect on it is tested from that state.
        partner.StartCoroutine("runToSafe");
        bystander.SetLevelFailed(true);

        // The first hit of 30 leaves 70. It alerts both partners: the bystander partner stands
        // panicked and the guard starts chasing the player. It also plays one clip and spawns
        // blood.
        bystander.GetHit(30);
        Assert.True(partner.animator.GetBool("PanicStand"));
        Assert.True(guard.playerDetected);
        Assert.Same(player.transform, guard.GetComponent<AICharacterControl>().target);
        Assert.True(bystander.animator.GetBool("PanicStand"));
        Assert.True(bystander.animator.GetBool("GetHit"));
        Assert.Equal(70, bystander.GetComponent<HealthManager>().health);
        Assert.Single(bystander.GetComponent<AudioSource>().playedClips);
        Assert.NotNull(GameObject.Find("Blood(Clone)"));
        Host.Run(1);
        // One second after a non-fatal hit, the level has not failed.
        Assert.False(levelFailedScreen.activeSelf);

        guard.playerDetected = false;
        Host.Run(2);
        // A hit passed false does not re-alert the guard whose flag was just cleared. This hit
        // lands at about t = 3.02 s.
        bystander.GetHit(30, false);
        Assert.False(guard.playerDetected);
        // At t ≈ 7.02 s, only 4 s have passed since the last hit, so neither the bystander nor the
        // partner is fleeing yet.
        Host.Run(4);
        Assert.False(bystander.isRunToSafe);
        Assert.False(partner.isRunToSafe);
        // At 5.1 s after the last hit the bystander flees. The first hit at t ≈ 0.02 s did not
        // start the flight on its own schedule.
        Host.Run(1.1f);
        Assert.True(bystander.isRunToSafe);
        // Health went 100 → 70 → 40, and this hit of 40 brings it to 0. Since the level-failed
        // flag is set, the screen appears one second later.
        bystander.GetHit(40);
        Host.Run(1);
        Assert.True(levelFailedScreen.activeSelf);

        // The silent bystander still loses 30 health, but with no clips nothing is played.
        silent.GetHit(30);
        Assert.Equal(70, silent.GetComponent<HealthManager>().health);
        Assert.Empty(silent.GetComponent<AudioSource>().playedClips);
    }

    [Fact]
    public void DeadBystanderRunsTheLevelRulesOnceAndStops()
    {
        NPCScript bystander = Bystander(new Vector3(0, 0, 5), Point(0, 20));
        NPCScript run = Bystander(new Vector3(5, 0, 5), Point(20, 20));
        NPCScript animated = Bystander(new Vector3(-5, 0, 5), Point(-20, 20));
        // Exit is enabled when this bystander is killed. Door is disabled once all enemies are
        // killed. Pickup is instantiated when the count reaches 0.
        GameObject exit = new GameObject("Exit"), door = new GameObject("Door"), pickup = new GameObject("Pickup");
        exit.SetActive(false);
        bystander.enableObject = new[] { exit };
        bystander.enableAfter = new[] { NPCScript.EnableAfter.ThisEnemyKilled };
        bystander.disableobject = new[] { door };
        bystander.disableAfter = new[] { NPCScript.DisableAfter.AllEnemiesKilledDisableAfter };
        bystander.instantiateObject = new[] { pickup };
        bystander.instantiateAfter = new[] { NPCScript.EnableAfter.NumberOfEnemies };
        bystander.numberOfEnemies1 = new[] { 0 };
        // A radar sprite child is added so the test can check that death hides it.
        GameObject radar = Child(bystander.gameObject, "radarSprite");
        radar.AddComponent<SpriteRenderer>();
        Host.Run(0.02f);

        // The first 100 damage kills and turns Exit on. Exit is then turned off again so the
        // second hit can show the rules do not run twice.
        bystander.GetHit(100, false);
        Assert.True(exit.activeSelf);
        exit.SetActive(false);
        bystander.GetHit(100, false);

        Assert.True(bystander.isDead);
        Assert.Equal("Untagged", bystander.tag);
        Assert.False(exit.activeSelf);
        // The test expects Door to stay active after the bystander dies.
        Assert.True(door.activeSelf);
        Assert.NotNull(GameObject.Find("Pickup(Clone)"));
        Assert.Equal(0, bystander.GetComponent<HealthManager>().health);
        // Only the first, fatal hit plays a clip; the later hit on the dead body plays nothing.
        Assert.Single(bystander.GetComponent<AudioSource>().playedClips);
        Assert.True(bystander.animator.GetBool("Dead"));
        Assert.False(bystander.GetComponent<AICharacterControl>().enabled);
        Assert.False(bystander.GetComponent<NavMeshAgent>().enabled);
        Assert.False(bystander.GetComponent<CapsuleCollider>().enabled);
        Assert.False(bystander.enabled);
        Assert.True(bystander.GetComponent<Rigidbody>().isKinematic);
        Assert.False(radar.activeSelf);

        // A PlayerCar-tagged collider entering the trigger kills a bystander, and so does the
        // animator callback.
        GameObject car = Body("Car", "PlayerCar", Vector3.zero);
        run.gameObject.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
        animated.gameObject.SendMessage("CallGetHitFromAnimator");
        Assert.True(run.isDead);
        Assert.True(animated.isDead);
    }
}
