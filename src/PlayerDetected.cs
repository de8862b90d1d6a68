/*
 * A vision trigger belonging to parentEnemyObject detects the player and, depending on visionType,
 * makes that enemy chase, fails the level, or both. For every type except RearVision, trigger
 * enter and exit toggle castLine, and FixedUpdate then linecasts from 1.3 above the enemy to 0.6
 * above the player. A first hit tagged Player calls AlertEnemy, which reads the target from the
 * shared hit field. RearVision skips the linecast and alerts from OnTriggerStay when the player is
 * standing and not named "PoliceDisguise". Every alert path deactivates this object, so each
 * trigger detects only once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine.AI;

public class PlayerDetected : MonoBehaviour
{
    /// <summary>
    /// Chasing needs NavMeshAgent, Animator, AICharacterControl and EnemyAI on this object; the
    /// Camera and RearVision paths also need a Rigidbody.
    /// </summary>
    public GameObject parentEnemyObject;
    public GameObject[] enemiesAll;
    private PlayerScript playerScript;
    public enum VisionType // your custom enumeration
    {
        FrontVision,
        RearVision,
        Camera,
        RunOnSight,
    };
    public VisionType visionType;
    public GameObject caughtText;
    public Transform runOnSightTarget;
    // Use this for initialization
    void Start()
    {
        // Needs a scene object named "GameManager" whose player carries a PlayerScript.
        playerScript = GameObject.Find("GameManager").GetComponent<GameManager>().player.GetComponent<PlayerScript>();
    }
    /// <summary>
    /// hit is a field so that AlertEnemy can use the collider from the latest linecast as the chase
    /// target.
    /// </summary>
    public bool castLine;
    public RaycastHit hit;

    void FixedUpdate()
    {
        // The linecast returns the first collider on the segment, so any object in between blocks
        // sight.
        if (castLine)
        {
            //cast a line
            if (Physics.Linecast(new Vector3(parentEnemyObject.transform.position.x, parentEnemyObject.transform.position.y + 1.3f, parentEnemyObject.transform.position.z), new Vector3(playerScript.gameObject.transform.position.x, playerScript.gameObject.transform.position.y + 0.6f, playerScript.gameObject.transform.position.z), out hit))
            {
                if (hit.collider.CompareTag("Player"))
                {
                    AlertEnemy();
                }
            }
        }
    }
    public void AlertEnemy()
    {
        // FrontVision stops patrolling, lets physics move the enemy, and points it at the player.
        // It also alerts the enemy's partners and moves it at 0.8.
        if (visionType == VisionType.FrontVision)
        {
            if (parentEnemyObject.GetComponent<RunCirclesNavMesh>() && parentEnemyObject.GetComponent<RunCirclesNavMesh>().enabled)
            {
                // The patrol's stopping distance is copied onto the agent before the patrol is
                // disabled.
                parentEnemyObject.GetComponent<NavMeshAgent>().stoppingDistance = parentEnemyObject.GetComponent<RunCirclesNavMesh>().nmaStoppingDistance;
                parentEnemyObject.GetComponent<RunCirclesNavMesh>().enabled = false;
            }
            
            if(parentEnemyObject.GetComponent<Rigidbody>())
                parentEnemyObject.GetComponent<Rigidbody>().isKinematic = false;

            parentEnemyObject.GetComponent<Animator>().SetBool("StartAnim", false);
            parentEnemyObject.GetComponent<AICharacterControl>().enabled = true;
            parentEnemyObject.GetComponent<AICharacterControl>().target = hit.collider.gameObject.transform;
            parentEnemyObject.GetComponent<EnemyAI>().playerDetected = true;
            parentEnemyObject.GetComponent<EnemyAI>().AlertPartners();
            parentEnemyObject.GetComponent<NavMeshAgent>().enabled = true;
            parentEnemyObject.GetComponent<NavMeshAgent>().speed = 0.8f;
            // Deactivating this object ends its triggers and FixedUpdate.
            gameObject.SetActive(false);
        }
        else if (visionType == VisionType.Camera)
        {
            // Camera starts LevelFailed with 1f and shows caughtText. If the parent can chase, it
            // chases just as in FrontVision.
            GameObject.Find("GameManager").GetComponent<GameManager>().StartCoroutine("LevelFailed", 1f);
            caughtText.SetActive(true);
            Debug.Log(parentEnemyObject.name);
            
            if (parentEnemyObject.GetComponent<AICharacterControl>())
            {
                if (parentEnemyObject.GetComponent<RunCirclesNavMesh>() && parentEnemyObject.GetComponent<RunCirclesNavMesh>().enabled)
                {
                    parentEnemyObject.GetComponent<NavMeshAgent>().stoppingDistance = parentEnemyObject.GetComponent<RunCirclesNavMesh>().nmaStoppingDistance;
                    parentEnemyObject.GetComponent<RunCirclesNavMesh>().enabled = false;
                }

                parentEnemyObject.GetComponent<Rigidbody>().isKinematic = false;
                parentEnemyObject.GetComponent<Animator>().SetBool("StartAnim", false);
                parentEnemyObject.GetComponent<AICharacterControl>().enabled = true;
                parentEnemyObject.GetComponent<AICharacterControl>().target = hit.collider.gameObject.transform;
                parentEnemyObject.GetComponent<EnemyAI>().playerDetected = true;
                parentEnemyObject.GetComponent<EnemyAI>().AlertPartners();
                parentEnemyObject.GetComponent<NavMeshAgent>().enabled = true;
                parentEnemyObject.GetComponent<NavMeshAgent>().speed = 0.8f;
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else if (visionType == VisionType.RunOnSight)
        {
            // RunOnSight starts LevelFailed with 2f and sends the enemy to runOnSightTarget at
            // speed 1 instead of the player. This branch does not enable AICharacterControl or the
            // NavMeshAgent.
            GameObject.Find("GameManager").GetComponent<GameManager>().StartCoroutine("LevelFailed", 2f);
            Debug.Log(parentEnemyObject.name);
            if (parentEnemyObject.GetComponent<AICharacterControl>())
            {
                parentEnemyObject.GetComponent<Animator>().SetBool("StartAnim", false);
                parentEnemyObject.GetComponent<AICharacterControl>().target = runOnSightTarget;
                parentEnemyObject.GetComponent<NavMeshAgent>().speed = 1f;
                // The caughtText object must carry a UI Text, whose message is replaced before it
                // is shown.
                caughtText.GetComponent<Text>().text = "You were seen !";
                caughtText.SetActive(true);
                gameObject.SetActive(false);

            }
            else
            {
                gameObject.SetActive(false);
            }
        }

    }
    private void OnTriggerEnter(Collider col)
    {
        // castLine stays true for as long as the player stays inside the trigger.
        if (col.gameObject.CompareTag("Player") && visionType != VisionType.RearVision)
        {
            castLine = true;
        }

    }
    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("Player") && visionType != VisionType.RearVision)
        {
            castLine = false;
        }
    }
    /// <summary>
    /// Using Stay means crouch is checked again on every physics step, so standing up inside the
    /// trigger gets the player caught.
    /// </summary>
    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject.CompareTag("Player") && visionType == VisionType.RearVision)
        {

            if (playerScript.vtdc.crouch == false)
            {
                if(col.gameObject.name!= "PoliceDisguise")
                {
                    if (parentEnemyObject.GetComponent<RunCirclesNavMesh>() && parentEnemyObject.GetComponent<RunCirclesNavMesh>().enabled)
                    {
                        parentEnemyObject.GetComponent<NavMeshAgent>().stoppingDistance = parentEnemyObject.GetComponent<RunCirclesNavMesh>().nmaStoppingDistance;
                        parentEnemyObject.GetComponent<RunCirclesNavMesh>().enabled = false;
                    }

                    parentEnemyObject.GetComponent<Rigidbody>().isKinematic = false;

                    parentEnemyObject.GetComponent<Animator>().SetBool("StartAnim", false);
                    parentEnemyObject.GetComponent<AICharacterControl>().enabled = true;
                    // The chase target is the overlapping player collider itself.
                    parentEnemyObject.GetComponent<AICharacterControl>().target = col.gameObject.transform;
                    parentEnemyObject.GetComponent<EnemyAI>().playerDetected = true;
                    parentEnemyObject.GetComponent<EnemyAI>().AlertPartners();
                    parentEnemyObject.GetComponent<NavMeshAgent>().enabled = true;
                    parentEnemyObject.GetComponent<NavMeshAgent>().speed = 0.8f;
                    gameObject.SetActive(false);
                }
            }
        }

    }
}
