/*
 * Drives an NPC that panics when aimed at, runs off to a safe point after being hit, and on death
 * runs level rules that spawn, enable or disable other objects. WeaponManagerScript calls
 * StartPanicAfraid, OutOfAim and RunToSafePoint as aim changes, and calls GetHit when firing. Each
 * GetHit restarts a 5-second runToSafe coroutine. That coroutine sets isRunToSafe, which lets
 * FixedUpdate watch for arrival within 1 unit of the AICharacterControl target. The first hit also
 * alerts partners once, and a lethal hit turns off movement, collision and this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine.AI;

public class NPCScript : MonoBehaviour
{
    public GameManager gameManager;
    /// <summary>
    /// isTargeted follows the aim panic state; canBeTargeted is cleared by RunToSafePoint, so
    /// WeaponManagerScript stops starting panic on an NPC that is running.
    /// </summary>
    public bool isTargeted, canBeTargeted = true;
    public Transform[] safePoints;
    /// <summary>
    /// -1 means no point chosen yet; RunToSafePoint uses this to avoid picking the same index twice
    /// in a row.
    /// </summary>
    public int currentSafePoint = -1;
    public Animator animator;
    private NavMeshAgent nma;
    private HealthManager hm;
    private AICharacterControl aicc;
    private SpriteRenderer[] spriteRenderers;
    public GameObject bloodParticle;
    public bool isDead;
    public bool canBeHit = true;
    public bool isRunToSafe;
    public string startAnim = "";
    /// <summary>
    /// AllEnemiesKilled fires when gameManager.enemiesDefeated equals levelEnemies, NumberOfEnemies
    /// when it equals the count at the same index, and ThisEnemyKilled always fires on this death.
    /// </summary>
    public enum EnableAfter
    {
        AllEnemiesKilled = -1,
        ThisEnemyKilled,
        NumberOfEnemies,
    }
    /// <summary>
    /// Parallel arrays: GetHit indexes instantiateAfter and numberOfEnemies1 with the same i as
    /// instantiateObject, and likewise enableAfter and numberOfEnemies2 with enableObject, so they
    /// need matching lengths.
    /// </summary>
    public GameObject[] instantiateObject;
    public EnableAfter[] instantiateAfter;
    public int[] numberOfEnemies1;
    public GameObject[] enableObject;
    public EnableAfter[] enableAfter;
    public int[] numberOfEnemies2;
    /// <summary>
    /// Same three rules as EnableAfter, applied to disableobject with disableAfter and
    /// numberOfEnemies4.
    /// </summary>
    public enum DisableAfter
    {
        AllEnemiesKilledDisableAfter = -1,
        ThisEnemyKilledDisableAfter,
        NumberOfEnemiesDisableAfter,
    }
    public GameObject[] disableobject;
    public DisableAfter[] disableAfter;
    public int[] numberOfEnemies4;
    public bool updateArrow;
    public EnableAfter updateAfter;
    public int numberOfEnemies3;
    public AudioClip[] getHitAudio;
    /// <summary>
    /// Partners that carry an NPCScript are switched to a panic stand; every other partner must
    /// carry AICharacterControl and EnemyAI, because it is sent after the player.
    /// </summary>
    public GameObject[] partners;
    public bool partnersAlerted;
    public bool levelFailIfKilled;
    // Use this for initialization
    void Start()
    {
        // Components are cached only when present; later code uses animator, aicc, nma and hm
        // without null checks.
        if (GetComponent<Animator>())
            animator = GetComponent<Animator>();

        if (GetComponent<NavMeshAgent>())
            nma = GetComponent<NavMeshAgent>();

        if (GetComponent<AICharacterControl>())
            aicc = GetComponent<AICharacterControl>();

        if (GetComponent<HealthManager>())
            hm = GetComponent<HealthManager>();

        // A non-empty startAnim plays that state immediately; GetHit clears StartAnim on the first
        // hit.
        if(startAnim != "")
        {
            animator.SetBool("StartAnim", true);
            animator.Play(startAnim);
        }
        
    }
    private void FixedUpdate()
    {
        // While fleeing, the NPC's AICharacterControl target must be non-null, because it is read
        // every physics step. Clearing isRunToSafe on arrival makes this block run once per trip.
        if(isRunToSafe)
        {
            if (Vector3.Distance(transform.position, GetComponent<AICharacterControl>().target.transform.position) < 1)
            {
                isRunToSafe = false;
                // If the safe point is an enemy, that enemy is handed the player as its target and
                // this NPC drops its own target; a plain safe point stays as the target.
                if (GetComponent<AICharacterControl>().target.GetComponent<EnemyAI>() != null)
                {
                    GetComponent<AICharacterControl>().target.GetComponent<EnemyAI>().playerDetected = true;
                    GetComponent<AICharacterControl>().target.GetComponent<AICharacterControl>().target = gameManager.player.transform;
                    GetComponent<AICharacterControl>().target = null;
                }
            }
        }
    }

    public void SetLevelFailed(bool val)
    {
        levelFailIfKilled = val;
    }
    /// <summary>
    /// WeaponManagerScript calls this every physics step while a targetable captive is under aim.
    /// </summary>
    public void StartPanicAfraid()
    {
        isTargeted = true;
        animator.SetBool("PanicAfraid", true);
    }
    public void StopPanicAfraid()
    {
        isTargeted = false;
        animator.SetBool("PanicAfraid", false);
    }
    public void OutOfAim()
    {
        StopPanicAfraid();
    }
    /// <summary>
    /// GetHit starts this by name so that StopCoroutine("runToSafe") can cancel it; the NPC only
    /// flees once 5 seconds pass with no further hit.
    /// </summary>
    private IEnumerator runToSafe()
    {
        yield return new WaitForSeconds(5f);
        isRunToSafe = true;
        RunToSafePoint();
    }
    /// <summary>
    /// Needs at least one safe point. Example: with 3 points and currentSafePoint 1, Random.Range
    /// rerolls until it gets 0 or 2. With a single point, id is 0 and currentSafePoint is left
    /// unchanged.
    /// </summary>
    public void RunToSafePoint()
    {
        canBeTargeted = false;
        animator.SetBool("PanicStand", false);
        OutOfAim();
        int id;
        if (safePoints.Length > 1)
        {
            do
            {
                id = Random.Range(0, safePoints.Length);
            } while (id == currentSafePoint);
            currentSafePoint = id;
        }
        else
        {
            id = 0;
        }
        animator.SetBool("PanicStand", false);
        animator.SetBool("PanicAfraid", false);
        aicc.SetTarget(safePoints[id]);
        nma.speed = 1f;
    }


    /// <summary>
    /// Clears canBeHit and restores it 0.4 seconds later through the CanBeHit coroutine.
    /// </summary>
    public void SetCanBeHit()
    {
        canBeHit = false;
        StartCoroutine("CanBeHit");
    }
    IEnumerator CanBeHit()
    {
        yield return new WaitForSeconds(0.4f);
        canBeHit = true;
    }
    /// <summary>
    /// Order matters here. The level-fail check reads health before damage is applied, then
    /// partners are alerted, the flee countdown restarts, and then damage and death follow.
    /// </summary>
    public void GetHit(int damage,bool showBlood = true)
    {
        // Fails the level one second later on the hit that kills.
        if(levelFailIfKilled && hm.health > 0 && hm.health <= damage)
        {
            // The hm.health > 0 test means a hit on an NPC that is already at zero cannot start
            // LevelFailed a second time.
            gameManager.StartCoroutine("LevelFailed", 1f);
        }
        //partners
        if (partnersAlerted == false)
        {
            // partnersAlerted makes this loop run on the first hit only, whatever damage that hit
            // does.
            for (int i = 0; i < partners.Length; i++)
            {
                if (partners[i].GetComponent<NPCScript>() != null)
                {
                    // Cancels the partner's pending flight so it stays put in the panic stand.
                    partners[i].GetComponent<NPCScript>().StopCoroutine("runToSafe");
                    partners[i].GetComponent<NPCScript>().isRunToSafe = false;
                    partners[i].GetComponent<NPCScript>().animator.SetBool("StartAnim", false);
                    partners[i].GetComponent<NPCScript>().animator.SetBool("PanicStand", true);
                }
                else
                {
                    partners[i].GetComponent<AICharacterControl>().target = gameManager.player.transform;
                    partners[i].GetComponent<EnemyAI>().playerDetected = true;
                }
            }
            partnersAlerted = true;
        }
        //partners
        
        StopCoroutine("runToSafe");
        // Every hit restarts the countdown, so steady hits keep the NPC from fleeing. Clearing
        // isRunToSafe stops FixedUpdate from tracking an old target.
        isRunToSafe = false;
        // isDead still holds its value from before this hit, so a lethal hit starts the coroutine
        // too; the death block then stops it.
        if (!isDead)
            StartCoroutine("runToSafe");
        animator.SetBool("StartAnim", false);
        animator.SetBool("PanicStand", true);
        animator.SetTrigger("GetHit");

        // Damage applies only while health is above zero. Example: health 100 with damage 30
        // leaves 70 and plays blood and sound; a later hit at 0 only triggers the animations.
        if(hm.health > 0)
        {
            // The blood spawns at a fixed offset from the NPC's position with world rotation, not
            // the NPC's rotation.
            if(showBlood)
                Instantiate(bloodParticle, new Vector3(transform.position.x + 0.007f, transform.position.y + 1.37f, transform.position.z - 0.13f), Quaternion.identity);

            hm.health -= damage;

            // An AudioSource is required whenever getHitAudio has clips; one clip is picked at
            // random.
            if(getHitAudio.Length>0)
            {
                GetComponent<AudioSource>().PlayOneShot(getHitAudio[Random.Range(0, getHitAudio.Length)]);
            }
        }

        // Setting isDead first makes this block run only once per NPC.
        if (hm.health <= 0 && !isDead)
        {
            StopCoroutine("runToSafe");
            //instantiate some objects
            isDead = true;
            // Without the NPC tag, the NPC branch of WeaponManagerScript.Fire no longer matches
            // this body.
            gameObject.tag = "Untagged";
            #region Instantiate Objects
            // Spawned copies are raised 0.1 above the body. Example: NumberOfEnemies with
            // numberOfEnemies1[i] = 3 spawns only if enemiesDefeated is exactly 3 at this moment.
            for (int i = 0; i < instantiateObject.Length; i++)
            {
                if (instantiateAfter[i] == EnableAfter.AllEnemiesKilled)
                {
                    if (gameManager.enemiesDefeated == gameManager.levelEnemies)
                    {
                        GameObject g = Instantiate(instantiateObject[i].gameObject);
                        g.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                        g.SetActive(true);
                    }
                }

                else if (instantiateAfter[i] == EnableAfter.NumberOfEnemies)
                {
                    if (gameManager.enemiesDefeated == numberOfEnemies1[i])
                    {
                        GameObject g = Instantiate(instantiateObject[i].gameObject);
                        g.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                        g.SetActive(true);
                    }
                }

                else if (instantiateAfter[i] == EnableAfter.ThisEnemyKilled)
                {
                    GameObject g = Instantiate(instantiateObject[i].gameObject);
                    g.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                    g.SetActive(true);
                }
            }
            #endregion
            #region Enable Objects
            // Same rules as the spawn loop, but these objects already in the scene are activated.
            for (int i = 0; i < enableObject.Length; i++)
            {
                if (enableAfter[i] == EnableAfter.AllEnemiesKilled)
                {
                    if (gameManager.enemiesDefeated == gameManager.levelEnemies)
                    {
                        enableObject[i].SetActive(true);
                    }
                }

                else if (enableAfter[i] == EnableAfter.NumberOfEnemies)
                {
                    if (gameManager.enemiesDefeated == numberOfEnemies2[i])
                    {
                        enableObject[i].SetActive(true);
                    }
                }

                else if (enableAfter[i] == EnableAfter.ThisEnemyKilled)
                {
                    enableObject[i].SetActive(true);
                }
            }
            #endregion
            #region Disable Objects
            // Same rules again, deactivating objects.
            for (int i = 0; i < disableobject.Length; i++)
            {
                if (disableAfter[i] == DisableAfter.AllEnemiesKilledDisableAfter)
                {
                    if (gameManager.enemiesDefeated == gameManager.levelEnemies)
                    {
                        disableobject[i].SetActive(false);
                    }
                }

                else if (disableAfter[i] == DisableAfter.NumberOfEnemiesDisableAfter)
                {
                    if (gameManager.enemiesDefeated == numberOfEnemies4[i])
                    {
                        disableobject[i].SetActive(false);
                    }
                }
                else if (disableAfter[i] == DisableAfter.ThisEnemyKilledDisableAfter)
                {
                    disableobject[i].SetActive(false);
                }
            }
            #endregion

            // The death animation starts first, then patrol, AI control, the agent's speed, the
            // collider and this script are turned off in turn.
            animator.SetBool("Dead", true);
            if (GetComponent<RunCirclesNavMesh>())
                GetComponent<RunCirclesNavMesh>().enabled = false;

            if (GetComponent<AICharacterControl>())
                GetComponent<AICharacterControl>().enabled = false;

            if (GetComponent<NavMeshAgent>())
                GetComponent<NavMeshAgent>().speed = 0;

            if (GetComponent<CapsuleCollider>())
                GetComponent<CapsuleCollider>().enabled = false;

            // Disabling this component stops FixedUpdate, but public methods such as GetHit can
            // still be called.
            if (GetComponent<NPCScript>())
                GetComponent<NPCScript>().enabled = false;

            if(GetComponent<NavMeshAgent>())
                GetComponent<NavMeshAgent>().enabled = false;

            // A kinematic rigidbody keeps physics from moving the body.
            if(GetComponent<Rigidbody>())
                GetComponent<Rigidbody>().isKinematic = true;
            // Every child SpriteRenderer whose object is named "radarSprite" gets its object
            // deactivated.
            spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer r in spriteRenderers)
            {
                if (r.transform.name == "radarSprite")
                {
                    r.transform.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 1000 damage drops any health up to 1000 to zero or below in one hit, with no blood.
    /// </summary>
    public void CallGetHitFromAnimator()
    {
        GetHit(1000, false);
    }
    private void OnTriggerEnter(Collider col)
    {
        // Touching a trigger tagged PlayerCar is treated the same as the animator-driven lethal
        // hit.
        if(col.gameObject.CompareTag("PlayerCar"))
        {
            GetHit(1000, false);
        }
    }
}
