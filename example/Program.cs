// The example plays the host's part: it builds one small level in code with the real scripts, as a
// scene would join them, steps the stand-in's loop and delivers the engine's events with SendMessage.
using System;
using System.Collections.Generic;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

// Places the object at (x, 0, z) before parenting it. The parent setter keeps the world position,
// so Make("Weapon", 0, 0, player) stays at world (0, 0, 0) and gets the matching local offset.
GameObject Make(string name, float x, float z, GameObject parent = null)
{
    GameObject g = new GameObject(name);
    g.transform.position = new Vector3(x, 0, z);
    if (parent != null) g.transform.parent = parent.transform;
    return g;
}

// One clip with no data, used for every sound; AudioSource here only records what PlayOneShot
// receives.
AudioClip silence = new AudioClip();
new GameObject("Main Camera").tag = "MainCamera";

// 1. The GameManager, and the player with a weapon.
GameObject levelFailedScreen = Make("LevelFailedScreen", 0, 0);
// Hidden from the start; GameManager.LevelFailed turns it on after its delay, and the last line
// reports whether that happened.
levelFailedScreen.SetActive(false);
GameManager gameManager = Make("GameManager", 0, 0).AddComponent<GameManager>();
// One, for the single guard; EnemyKilled counts enemiesDefeated up toward it.
gameManager.levelEnemies = 1;
gameManager.levelFailedScreen = levelFailedScreen;

GameObject player = Make("Player", 0, 0);
// This tag matches the forearm's HitObjectTags set below.
player.tag = "Player";
// PlayerScript reads the controller in Start, which Host sends on the first step, so the
// controller added after it is already there by then.
player.AddComponent<PlayerScript>();
vTopDownController controller = player.AddComponent<vTopDownController>();
// A collider is a sphere of radius 0.5 around position plus center, so raising the center to 1
// puts the player at the weapon's height.
player.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
gameManager.player = player;
GameObject weaponObject = Make("Weapon", 0, 0, player);
weaponObject.transform.position = new Vector3(0, 1, 0);
WeaponManagerScript weaponManager = weaponObject.AddComponent<WeaponManagerScript>();
weaponManager.enemyTags = new List<string> { "Enemy" };
weaponManager.captiveTags = new List<string> { "NPC" };
GameObject pistol = Make("Pistol", 0, 0, weaponObject);
// Make left the pistol at world (0, 0, 0), one unit under the weapon; this moves it onto the
// weapon at height 1.
pistol.transform.position = weaponObject.transform.position;
pistol.AddComponent<AudioSource>();
WeaponScript weapon = pistol.AddComponent<WeaponScript>();
weapon.damage = 25;
weapon.fireSound = silence;
weapon.muzzleFlash = Make("MuzzleFlash", 0, 0, pistol);
weapon.muzzleFlash.SetActive(false);
// Replaces the empty array that AddComponent gave the field.
weaponManager.weapons = new[] { weapon };

// 2. A patrolling guard with its forearm, vision and health bar; a bystander as its partner; an exit.
GameObject guardObject = Make("Guard", 8, -4);
guardObject.tag = "Enemy";
guardObject.AddComponent<HealthManager>().health = 100;
guardObject.AddComponent<Animator>();
// RunCirclesNavMesh.Start keeps this 1.5 in nmaStoppingDistance and lowers the agent's own value
// to 0.1 for the patrol.
guardObject.AddComponent<NavMeshAgent>().stoppingDistance = 1.5f;
// Host sends Start and Update only to active and enabled behaviours, so this one stays idle until
// it is enabled.
guardObject.AddComponent<AICharacterControl>().enabled = false;
guardObject.AddComponent<Rigidbody>().isKinematic = true;
guardObject.AddComponent<AudioSource>();
guardObject.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
// The guard starts on PatrolB and walks to PatrolA first. At a speed of 3.5, the agent's default,
// the 8 units take about 2.3 s before it turns back.
guardObject.AddComponent<RunCirclesNavMesh>().points = new[] { Make("PatrolA", 8, 4).transform, Make("PatrolB", 8, -4).transform };
EnemyAI guard = guardObject.AddComponent<EnemyAI>();
guard.gameManager = gameManager;
guard.getHitAudio = new[] { silence };
guard.bloodParticle = Make("Blood", 0, -50);
// A trigger child at the guard's own position; the punch later reaches it by hand with
// SendMessage.
guard.forearm = Make("mixamorig:RightForeArm", 8, -4, guardObject);
guard.forearm.AddComponent<BoxCollider>().isTrigger = true;
HitCheck hitCheck = guard.forearm.AddComponent<HitCheck>();
hitCheck.eai = guard;
hitCheck.HitObjectTags = new List<string> { "Player" };
hitCheck.damage = 10;
GameObject vision = Make("FrontVision", 8, -4, guardObject);
vision.AddComponent<BoxCollider>().isTrigger = true;
PlayerDetected playerDetected = vision.AddComponent<PlayerDetected>();
playerDetected.parentEnemyObject = guardObject;
playerDetected.visionType = PlayerDetected.VisionType.FrontVision;
GameObject healthBar = Make("HealthBar", 8, -4, Make("Canvas", 8, -4, guardObject));
healthBar.AddComponent<EnemyHealthBarScript>();

GameObject bystanderObject = Make("Bystander", -5, -5);
// Matches the weapon manager's captiveTags.
bystanderObject.tag = "NPC";
bystanderObject.AddComponent<HealthManager>().health = 100;
bystanderObject.AddComponent<Animator>();
bystanderObject.AddComponent<NavMeshAgent>();
bystanderObject.AddComponent<AICharacterControl>();
bystanderObject.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
NPCScript bystander = bystanderObject.AddComponent<NPCScript>();
bystander.gameManager = gameManager;
bystander.safePoints = new[] { Make("SafePoint1", -15, -5).transform, Make("SafePoint2", -5, -15).transform };
guard.partners = new[] { bystanderObject };
guard.alertPartnersAfter = EnemyAI.AlertPartnersAfter.Both;

GameObject exit = Make("Exit", 20, 0);
// Hidden until the guard's enableAfter condition, AllEnemiesKilled, holds; the closing lines print
// whether it came on.
exit.SetActive(false);
guard.enableObject = new[] { exit };
guard.enableAfter = new[] { EnemyAI.EnableAfter.AllEnemiesKilled };

// 3. The story.
for (int second = 1; second <= 3; second++)
{
    // One second is 50 steps of 0.02 s.
    Host.Run(1);
    Console.WriteLine($"t={Time.time:0.0}s guard patrols, at {guardObject.transform.position}");
}
player.transform.position = new Vector3(4, 0, 0);
// The physics here computes no contacts. Walking into the trigger is therefore delivered by hand,
// after the move, to every script on the vision object.
vision.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
Console.WriteLine($"t={Time.time:0.0}s player walks to {player.transform.position}, into the guard's vision trigger");
// Five steps, so the scripts' Update can react to the detection before the state is printed.
Host.Run(0.1f);
Console.WriteLine($"t={Time.time:0.0}s guard sees the player: detected {guard.playerDetected}, patrol on {guardObject.GetComponent<RunCirclesNavMesh>().enabled}, " +
    $"speed {guardObject.GetComponent<NavMeshAgent>().speed}, vision on {vision.activeSelf}, bystander in panic {bystander.animator.GetBool("PanicStand")}");
Host.Run(5);
Console.WriteLine($"t={Time.time:0.0}s bystander flees: running {bystander.isRunToSafe}, to safe point {bystander.currentSafePoint + 1} " +
    $"at {bystanderObject.GetComponent<AICharacterControl>().target.position}, from {bystanderObject.transform.position}");
Host.Run(2);
Console.WriteLine($"t={Time.time:0.0}s guard reaches the player: distance {Vector3.Distance(guardObject.transform.position, player.transform.position):0.00}, " +
    $"fight stance {guardObject.GetComponent<Animator>().GetBool("FightStance")}");
float healthBefore = controller.currentHealth;
// Sent to the guard ahead of the forearm's contact. The printed health shows whether the punch
// took the controller's health down by the damage of 10.
guardObject.SendMessage("SetHittingTrue");
guard.forearm.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
Console.WriteLine($"t={Time.time:0.0}s guard punches: player health {healthBefore} -> {controller.currentHealth}");

// Stands for a click on the guard. One 0.02 s step follows before lookingAtEnemy and lastTarget
// are read.
guardObject.SendMessage("OnMouseDown");
Host.Run(0.02f);
Console.WriteLine($"t={Time.time:0.0}s player clicks the guard and faces it: weapon looking at an enemy {weaponManager.lookingAtEnemy}, target {weaponManager.lastTarget?.name}");
// If every Fire lands once, 25 damage against 100 health ends the loop after four shots. Each shot
// is followed by 0.5 s, which is 25 steps.
while (!guard.isDead)
{
    weaponObject.SendMessage("Fire");
    Console.WriteLine($"t={Time.time:0.0}s Fire: guard health {guardObject.GetComponent<HealthManager>().health}, muzzle flash on {weapon.muzzleFlash.activeSelf}");
    Host.Run(0.5f);
}
Console.WriteLine($"t={Time.time:0.0}s guard dead: tag {guardObject.tag}, enemies defeated {gameManager.enemiesDefeated} of {gameManager.levelEnemies}, exit active {exit.activeSelf}");
Console.WriteLine($"t={Time.time:0.0}s health bar gone: {!healthBar}, level failed screen shown: {levelFailedScreen.activeSelf}");
