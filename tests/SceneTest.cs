/*
 * Builds the common scene for every test class: a GameManager wired to a hidden level-failed
 * screen, a camera tagged MainCamera, and a tagged player with its controller. The constructor
 * clears Host before each test, and Dispose gives the console back. The factory helpers assemble
 * guards, bystanders, waypoints and armed weapon managers with fixed values, such as health 100,
 * forearm damage 10 and gun damage 25. The tests' arithmetic depends on these values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// The scene and the host's clock are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene holding the GameManager, a main camera and the player at
/// the origin; the helpers join the scripts as a level's scene would. The console, where the
/// stand-in writes the scripts' exceptions, goes to log for the test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// The original console writer is kept so that Dispose can restore it after the test has logged
    /// to its own writer.
    /// </summary>
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();
    protected readonly GameManager gameManager;
    protected readonly GameObject player;
    protected readonly vTopDownController playerController;
    protected readonly GameObject levelFailedScreen;
    protected readonly AudioClip clip = new AudioClip();

    protected SceneTest()
    {
        Console.SetOut(log);
        // Clearing Host first means objects from a previous test do not leak into this one.
        Host.Clear();
        levelFailedScreen = new GameObject("LevelFailed");
        levelFailedScreen.SetActive(false);
        gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.levelFailedScreen = levelFailedScreen;
        // A level of one enemy makes a single guard's death meet the all-enemies rules.
        gameManager.levelEnemies = 1;
        new GameObject("Main Camera").tag = "MainCamera";
        player = Body("Player", "Player", Vector3.zero);
        player.AddComponent<PlayerScript>();
        playerController = player.AddComponent<vTopDownController>();
        gameManager.player = player;
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    protected static GameObject Body(string name, string tag, Vector3 position)
    {
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.position = position;
        // The capsule's centre is raised to 1, so a body's collider sits above its feet on the y =
        // 0 plane.
        g.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        return g;
    }

    protected static GameObject Child(GameObject parent, string name)
    {
        GameObject g = new GameObject(name);
        // The position is copied before parenting, so a child starts exactly at its parent's
        // position.
        g.transform.position = parent.transform.position;
        g.transform.parent = parent.transform;
        return g;
    }

    protected EnemyAI Guard(Vector3 position)
    {
        GameObject g = Body("Guard", "Enemy", position);
        g.AddComponent<Animator>();
        g.AddComponent<HealthManager>().health = 100;
        g.AddComponent<NavMeshAgent>().stoppingDistance = 1.5f;
        // A guard starts idle, with its character control off and a kinematic body; the tests
        // expect chasing to change both.
        g.AddComponent<AICharacterControl>().enabled = false;
        g.AddComponent<Rigidbody>().isKinematic = true;
        g.AddComponent<AudioSource>();
        EnemyAI enemy = g.AddComponent<EnemyAI>();
        enemy.gameManager = gameManager;
        enemy.bloodParticle = new GameObject("Blood");
        enemy.getHitAudio = new[] { clip };
        enemy.forearm = Child(g, "mixamorig:RightForeArm");
        // The forearm is a trigger collider whose HitCheck hurts only Player-tagged objects, by 10
        // per hit.
        enemy.forearm.AddComponent<BoxCollider>().isTrigger = true;
        HitCheck hitCheck = enemy.forearm.AddComponent<HitCheck>();
        hitCheck.eai = enemy;
        hitCheck.HitObjectTags = new List<string> { "Player" };
        hitCheck.damage = 10;
        return enemy;
    }

    protected NPCScript Bystander(Vector3 position, params Transform[] safePoints)
    {
        GameObject g = Body("Bystander", "NPC", position);
        g.AddComponent<Animator>();
        g.AddComponent<HealthManager>().health = 100;
        // Unlike a guard, a bystander keeps its character control enabled and its body
        // non-kinematic from the start.
        g.AddComponent<NavMeshAgent>();
        g.AddComponent<AICharacterControl>();
        g.AddComponent<Rigidbody>();
        g.AddComponent<AudioSource>();
        NPCScript npc = g.AddComponent<NPCScript>();
        npc.gameManager = gameManager;
        npc.bloodParticle = new GameObject("Blood");
        npc.getHitAudio = new[] { clip };
        npc.safePoints = safePoints;
        return npc;
    }

    protected static Transform Point(float x, float z)
    {
        GameObject g = new GameObject("Point");
        // Points lie on the ground plane at y = 0 and serve as safe points, patrol points and aim
        // targets.
        g.transform.position = new Vector3(x, 0, z);
        return g.transform;
    }

    /// <summary>
    /// A WeaponManagerScript on the holder, with its gun 1 above it.
    /// </summary>
    protected WeaponManagerScript Arm(GameObject holder, params string[] enemyTags)
    {
        WeaponManagerScript weapons = holder.AddComponent<WeaponManagerScript>();
        weapons.enemyTags.AddRange(enemyTags);
        // NPC-tagged bystanders are added as captives, so aiming at one is tracked as well as
        // aiming at an enemy.
        weapons.captiveTags.Add("NPC");
        GameObject gun = Child(holder, "Gun");
        gun.transform.position += new Vector3(0, 1, 0);
        gun.AddComponent<AudioSource>();
        WeaponScript weapon = gun.AddComponent<WeaponScript>();
        weapon.damage = 25;
        weapon.fireSound = clip;
        // The muzzle flash starts hidden, so a shot can be seen turning it on.
        weapon.muzzleFlash = Child(gun, "MuzzleFlash");
        weapon.muzzleFlash.SetActive(false);
        weapons.weapons = new[] { weapon };
        return weapons;
    }
}
