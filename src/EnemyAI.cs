/*
 * Drives one enemy character: it stays idle, optionally playing an opening animation, until
 * ActivateAggression, a partner alert or a hit turns it toward the player through the nav agent
 * and AICharacterControl. FixedUpdate then chooses melee or gunfire by whether a
 * WeaponManagerScript is attached, and it runs coroutines that loop by restarting themselves by
 * name. GetHit is the single damage path: it alerts partners, subtracts health, and on death
 * reports to gameManager, spawns, enables or disables configured objects, and shuts down movement,
 * collision and the striking forearm. HitCheck on the forearm reads the hitting flag that
 * SetHittingTrue opens, so strikes land only inside that window.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyAI : MonoBehaviour
{

    //Manager Scripts
    public GameManager gameManager;


    //Boolean Variables
    public bool playerDetected;
    public bool autoTargetPlayer;
    public bool detectedByPublic = false;
    public bool levelFailIfKilled = false;
    public bool hitting;

    public GameObject bloodParticle;
    public GameObject forearm;

    public float reHitTime = 3;

    public bool isDead;
    public bool canBeHit = true;
    public string startAnim = string.Empty;

    /// <summary>
    /// Shots left in the current burst. A full burst of three is allowed only once; after that
    /// ResetBurstLimit refills it to one.
    /// </summary>
    private int bulletsPerBurst = 3;
    //Instantiate variables
    public GameObject[] instantiateObject;
    public EnableAfter[] instantiateAfter;
    public int[] numberOfEnemies1;

    //Enable variables
    public GameObject[] enableObject;
    public EnableAfter[] enableAfter;
    public int[] numberOfEnemies2;
    

    //Update Arrow variables
    public bool updateArrow = false;
    public EnableAfter updateAfter;
    public int numberOfEnemies3;

    //Disable variables
    public GameObject[] disableobject;
    public DisableAfter[] disableAfter;
    public int[] numberOfEnemies4;


    NavMeshAgent nma;
    Animator animator;
    Rigidbody rb;
    HealthManager hm;

    WeaponManagerScript wms;

    /// <summary>
    /// Ensures that StartPunching is started only once per approach; it is cleared when the player
    /// moves out of stopping distance.
    /// </summary>
    bool inFightingStance;

    public AudioClip[] getHitAudio;

    public enum EnableAfter
    {
        AllEnemiesKilled = -1,
        ThisEnemyKilled = 0,
        NumberOfEnemies = 1
    }

    public enum DisableAfter
    {
        AllEnemiesKilledDisableAfter = -1,
        ThisEnemyKilledDisableAfter = 0,
        NumberOfEnemiesDisableAfter = 1
    }

    public enum AlertPartnersAfter
    {
        OnHit,
        PlayerDetected,
        Both,
        None
    }

    /// <summary>
    /// GetHit handles OnHit and Both, and AlertPartners handles PlayerDetected and Both.
    /// </summary>
    public AlertPartnersAfter alertPartnersAfter = AlertPartnersAfter.None;

    public GameObject[] partners;

    public bool incrementEnemiesKilled = true;

    /// <summary>
    /// Set after the first on-hit alert so that later hits do not re-alert partners. AlertPartners
    /// neither reads nor sets it.
    /// </summary>
    public bool partnersAlerted;

    SpriteRenderer[] spriteRenderers;

    void Start()
    {
        nma = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        hm = GetComponent<HealthManager>();
        rb = GetComponent<Rigidbody>();

        if (GetComponent<WeaponManagerScript>())
        {
            wms = GetComponent<WeaponManagerScript>();
        }

        if (autoTargetPlayer)
        {
            ActivateAggression();
        }

        // Because OnEnable also plays startAnim, the first activation sets the animation twice,
        // once in OnEnable and again here.
        if (startAnim != string.Empty)
        {
            animator.SetBool("StartAnim", true);
            animator.Play(startAnim);
        }
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so the Animator is taken here too.
        animator = GetComponent<Animator>();
        if (startAnim != string.Empty)
        {
            animator.SetBool("StartAnim", true);
            animator.Play(startAnim);
        }
    }



    /// <summary>
    /// Starts the chase. It clears kinematic physics so the body can move, points
    /// AICharacterControl at gameManager.player, and enables the nav agent, which FixedUpdate
    /// checks before doing anything. gameManager must be assigned when AICharacterControl is
    /// present.
    /// </summary>
    public void ActivateAggression()
    {
        playerDetected = true;
        if (rb)
        {
            rb.isKinematic = false;
        }

        if (GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>())
        {
            GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().enabled = true;
            GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().target = gameManager.player.transform;
        }

        if (nma)
        {
            nma.enabled = true;
        }
    }

    /// <summary>
    /// Every 2 seconds it compares this enemy's height with the target's height. If the gap is more
    /// than 2 units, it drops detection and stops punching; otherwise it restarts itself. Example:
    /// with the enemy at y=5 and the target at y=2.5, 5 &gt; 4.5, so the chase is dropped. It needs
    /// an AICharacterControl whose target is set.
    /// </summary>
    public IEnumerator CheckTargetReachable()
    {
        yield return new WaitForSeconds(2);
        if (transform.position.y > GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().target.transform.position.y + 2 || transform.position.y < GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().target.transform.position.y - 2)
        {
            playerDetected = false;
            GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().target = null;
            StopCoroutine("CheckTargetReachable");
            StopCoroutine("StartPunching");
            yield break;
        }
        StartCoroutine("CheckTargetReachable");
    }

    /// <summary>
    /// After the opening burst, each shot that empties the counter starts this coroutine. The
    /// counter comes back as 1, so after the first three shots the enemy fires one shot roughly
    /// every 5 seconds while aimed.
    /// </summary>
    IEnumerator ResetBurstLimit()
    {
        yield return new WaitForSeconds(5);
        bulletsPerBurst = 1;
    }

    void FixedUpdate()
    {
        // The agent's remaining distance is meaningful only while it is enabled, and it is enabled
        // only after aggression starts.
        if (nma.enabled)
        {
            if (nma.remainingDistance <= nma.stoppingDistance && playerDetected)
            {
                // With no WeaponManagerScript the enemy fights in melee.
                if (!wms)
                {
                    animator.SetBool("FightStance", true);
                    if (!inFightingStance)
                    {
                        StartCoroutine("StartPunching");
                        inFightingStance = true;
                    }
                }
                else
                {
                    animator.SetBool("Aim", true);
                    // The target keeps this enemy's own y, so it turns only around the vertical
                    // axis and does not tilt toward a higher or lower player.
                    transform.LookAt(new Vector3(gameManager.player.transform.position.x, transform.position.y, gameManager.player.transform.position.z));
                    
                    if (wms.lookingAtEnemy)
                    {

                        // Trace from 3: shots at 3→2 and 2→1 fire directly. At 1 the reset
                        // coroutine starts, the counter drops to 0 and the enemy fires. It then
                        // stays silent until the reset brings the counter back to 1.
                        if (bulletsPerBurst > 0)
                        {
                            if(bulletsPerBurst == 1)
                            {
                                StartCoroutine(ResetBurstLimit());
                            }
                            bulletsPerBurst--;
                            wms.FireButton();
                        }
                    }
                }
            }
            else if (nma.remainingDistance > nma.stoppingDistance && playerDetected)
            {

                if (!wms)
                {
                    animator.SetBool("FightStance", false);
                    // Stopping by name works because StartPunching is always started by its string
                    // name, and that includes its own restarts.
                    StopCoroutine("StartPunching");
                    inFightingStance = false;
                }
                else
                {
                    animator.SetBool("Aim", false);
                }
            }
        }
    }

    /// <summary>
    /// Makes the enemy unhittable for 0.4 seconds, the delay in CanBeHit.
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
    /// Each cycle waits reHitTime, fires Punch, waits reHitTime again and fires HitStick, then
    /// starts a new cycle by name. With reHitTime 3, punches come at 3s, 9s, 15s and so on. isDead
    /// is checked only at the start of a cycle.
    /// </summary>
    IEnumerator StartPunching()
    {
        if (!isDead)
        {
            yield return new WaitForSeconds(reHitTime);
            animator.SetTrigger("Punch");
            yield return new WaitForSeconds(reHitTime);
            animator.SetTrigger("HitStick");
            StartCoroutine("StartPunching");
        }
    }

    IEnumerator StartGettingHit()
    {
        yield return new WaitForSeconds(4);
        animator.SetTrigger("GetHit");
        
        if (GetComponent<HealthManager>().health > 0)
        {
            GetComponent<HealthManager>().health -= 50;
        }
        if (GetComponent<HealthManager>().health <= 0)
        {
            animator.SetBool("Dead", true);
        }
        StartCoroutine(StartGettingHit());
    }

    /// <summary>
    /// Opens a 1.5 second damage window for HitCheck. A landed hit or a GetHit call closes it
    /// early.
    /// </summary>
    public void SetHittingTrue()
    {
        hitting = true;
        StartCoroutine(SetHittingFalse());
    }

    IEnumerator SetHittingFalse()
    {
        yield return new WaitForSeconds(1.5f);
        hitting = false;
    }

	/// <summary>
	/// Alerts only for PlayerDetected or Both. NPC partners flee and panic. Enemy partners get the
	/// chase setup, with the player found by the Player tag. A partner with neither script is
	/// skipped. The AICharacterControl target is set only when that component was disabled.
	/// </summary>
	public void AlertPartners()
	{
		if (alertPartnersAfter == AlertPartnersAfter.Both || alertPartnersAfter == AlertPartnersAfter.PlayerDetected)
		{
            for(int i = 0; i < partners.Length; i++)
            {
                if (partners[i].GetComponent<NPCScript>() != null)
                {
                    if (!partners[i].GetComponent<NPCScript>().isDead)
                    {
                        partners[i].GetComponent<NPCScript>().StartCoroutine("runToSafe");
                        partners[i].GetComponent<NPCScript>().animator.SetBool("StartAnim", false);
                        partners[i].GetComponent<NPCScript>().animator.SetBool("PanicStand", true);
                    }
                }
                else if (partners[i].GetComponent<EnemyAI>() != null)
                {
                    if (!partners[i].GetComponent<EnemyAI>().isDead)
                    {
                        if (partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>())
                        {
                            if (!partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().enabled)
                            {
                                partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().enabled = true;
                                partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().target = GameObject.FindGameObjectWithTag("Player").transform;
                            }
                        }
                        partners[i].GetComponent<Rigidbody>().isKinematic = false;
                        partners[i].GetComponent<EnemyAI>().nma.enabled = true;
                        partners[i].GetComponent<EnemyAI>().playerDetected = true;
                        partners[i].GetComponent<EnemyAI>().animator.SetBool("StartAnim", false); 
                    }
                }
            }
		}
	}

    /// <summary>
    /// The hit that kills starts gameManager's LevelFailed coroutine when levelFailIfKilled is set.
    /// </summary>
    public void GetHit(int damage, bool showBlood = true)
    {
		// The test comes before the damage is applied, so it catches the hit that will kill.
		// Example: health 100 and damage 1000 gives 0 < 100 ≤ 1000, so the level fails.
		if (levelFailIfKilled && hm.health > 0 && hm.health <= damage)
		{
            gameManager.StartCoroutine("LevelFailed", 1f);
		}

        animator.SetBool("StartAnim", false);

		if(alertPartnersAfter == AlertPartnersAfter.OnHit || alertPartnersAfter == AlertPartnersAfter.Both)
		{
			if (!partnersAlerted)
            {
                for (int i = 0; i < partners.Length; i++)
                {
                    if (partners[i].GetComponent<NPCScript>() != null)
                    {
                        if (!partners[i].GetComponent<NPCScript>().isDead)
                        {
                            partners[i].GetComponent<NPCScript>().StartCoroutine("runToSafe");
                            partners[i].GetComponent<NPCScript>().animator.SetBool("StartAnim", false);
                            partners[i].GetComponent<NPCScript>().animator.SetBool("PanicStand", true);
                        }
                    }
                    else if (partners[i].GetComponent<EnemyAI>() != null)
                    {
                        if (!partners[i].GetComponent<EnemyAI>().isDead)
                        {
                            if (partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>())
                            {
                                if (!partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().enabled)
                                {
                                    partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().enabled = true;
                                    partners[i].GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().target = GameObject.FindGameObjectWithTag("Player").transform;
                                }
                            }
                            partners[i].GetComponent<Rigidbody>().isKinematic = false;
                            partners[i].GetComponent<EnemyAI>().nma.enabled = true;
                            partners[i].GetComponent<EnemyAI>().playerDetected = true;
                            partners[i].GetComponent<EnemyAI>().animator.SetBool("StartAnim", false);
                        }
                    }
                }
                partnersAlerted = true;
            }
            
		}

        // Closes any open strike window, so an enemy hit mid-swing does not deal that swing's
        // damage.
        hitting = false;
        animator.SetTrigger("GetHit");
        ActivateAggression();
        // Health is reduced, with blood and sound, only while above zero, so hits on a dead enemy
        // change nothing here.
        if (hm.health > 0)
        {
			if (showBlood)
			{
                Instantiate(bloodParticle, new Vector3(transform.position.x + 0.007f, transform.position.y + 1.37f, transform.position.z - 0.13f), Quaternion.identity);
			}
            hm.health -= damage;
            // Random.Range with ints excludes the upper bound, so the index stays within 0 to
            // Length-1.
            GetComponent<AudioSource>().PlayOneShot(getHitAudio[Random.Range(0, getHitAudio.Length)]);
        }
        // The zero clamp keeps overkill damage from leaving negative health. Example: 100 health
        // minus 1000 damage leaves -900, which becomes 0.
        if (hm.health <= 0)
        {
            StopCoroutine("StartPunching");
            hitting = false;
            hm.health = 0;
            // The isDead guard makes the kill count, the spawning and the enabling happen once.
            // The disable loop and the shutdown below sit outside it, so they run again on any
            // later call that finds health at zero.
            if (!isDead)
            {
                isDead = true;
                // Clearing the tag removes this body from any tag-based lookup.
                gameObject.tag = "Untagged";

                // The enemiesDefeated comparisons below are read after this call, so they see any
                // count it updates.
                if (incrementEnemiesKilled)
                {
                    gameManager.EnemyKilled();
                }

                for (int i = 0; i < instantiateObject.Length; i++)
                {
                    if (instantiateAfter[i] == EnableAfter.AllEnemiesKilled)
                    {
                        if (gameManager.enemiesDefeated == gameManager.levelEnemies)
                        {
                            var obj = Instantiate(instantiateObject[i].gameObject);
                            obj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                            obj.SetActive(true);
                        }
                    }
                    else if (instantiateAfter[i] == EnableAfter.NumberOfEnemies)
                    {
                        if (gameManager.enemiesDefeated == numberOfEnemies1[i])
                        {
                            var obj = Instantiate(instantiateObject[i].gameObject);
                            obj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                            obj.SetActive(true);
                        }
                    }
                    else if (instantiateAfter[i] == EnableAfter.ThisEnemyKilled)
                    {
                        var obj = Instantiate(instantiateObject[i].gameObject);
                        obj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                        obj.SetActive(true);
                    }
                }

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

            }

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
            // Disabling the forearm collider and its HitCheck keeps the dead body from dealing
            // damage.
            forearm.GetComponent<BoxCollider>().enabled = false;
            forearm.GetComponent<HitCheck>().enabled = false;
            animator.SetBool("Dead", true);

            if (GetComponent<RunCirclesNavMesh>())
            {
                GetComponent<RunCirclesNavMesh>().enabled = false;
            }

            if (GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>())
            {
                GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().enabled = false;
            }

            if (GetComponent<NavMeshAgent>())
            {
                // Speed is zeroed and the agent is later disabled.
                GetComponent<NavMeshAgent>().speed = 0;
            }

            if (GetComponent<CapsuleCollider>())
            {
                GetComponent<CapsuleCollider>().enabled = false;
            }

            if (GetComponent<EnemyAI>())
            {
                GetComponent<EnemyAI>().enabled = false;
            }

            if (GetComponent<Rigidbody>())
            {
                GetComponent<Rigidbody>().isKinematic = true;
            }

            if (GetComponent<NavMeshAgent>())
            {
                GetComponent<NavMeshAgent>().enabled = false;
            }

            // Only children named exactly "radarSprite" are hidden. Other sprites stay visible.
            spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer.transform.name == "radarSprite")
                {
                    spriteRenderer.transform.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Kills outright: 1000 damage with no blood.
    /// </summary>
    public void CallGetHitFromAnimator()
    {
        GetHit(1000, false);
    }

    /// <summary>
    /// Clicking the enemy turns the player to face it.
    /// </summary>
    void OnMouseDown()
    {
        gameManager.player.transform.LookAt(transform);
    }

    private void OnCollisionEnter(Collision col)
    {
        // Contact with either vehicle tag is an instant kill without blood.
        if (col.gameObject.CompareTag("PlayerCar") || col.gameObject.CompareTag("MorphineTruck"))
        {
            GetHit(1000, false);
        }
    }
}
