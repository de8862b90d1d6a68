/*
 * A breakable prop takes trigger hits from colliders whose parent's name contains
 * "defaultHitBox(Clone)". Each hit removes 0.5 health while health is above 1. A hit that finds
 * health at 1 or below destroys the prop: it can report to GameManager, runs index-paired enable
 * and disable rules, and hides radarSprite children. Example: propHealth 2 goes to 1.5 and then
 * 1.0, and the third hit destroys it; propHealth 0 is destroyed on the first hit. isDestroyed is
 * set last, and later hits are ignored.
 */
using UnityEngine;

public class PropHealth : MonoBehaviour
{
    public float propHealth;
    public GameObject[] enabledObjects;
    public GameObject[] disabledObjects;
    private SpriteRenderer[] spriteRenderers;
    public bool isDestroyed;
    public AudioClip hitSound;
    /// <summary>
    /// When true, destruction calls gm.DynamicPropsDestroyed.
    /// </summary>
    public bool isDynamicPropNoIncrement;
    private GameManager gm;

    /// <summary>
    /// AllPropsDestroyed compares gm.dynamicProps_Destroyed with dynamicProps_Number,
    /// NumberOfPropsDestroyed compares it with the count at the same index, and ThisPropDestroyed
    /// always applies.
    /// </summary>
    public enum EnableAfter
    {
        AllPropsDestroyed = -1,
        ThisPropDestroyed,
        NumberOfPropsDestroyed,
    }
    /// <summary>
    /// enableAfter and numberofProps_EnableAfter are indexed in step with enabledObjects;
    /// disableAfter and numberofProps_DisableAfter in step with disabledObjects.
    /// </summary>
    public EnableAfter[] enableAfter;
    public int[] numberofProps_EnableAfter;
    public enum DisableAfter
    {
        AllPropsDestroyedDisableAfter = -1,
        ThisPropDestroyedDisableAfter,
        NumberOfPropsDestroyedDisableAfter,
    }
    public DisableAfter[] disableAfter;
    public int[] numberofProps_DisableAfter;
    

    // Use this for initialization
    void Start()
    {
        // Needs a scene object named "GameManager".
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void OnTriggerEnter(Collider col)
    {
        // The parent null check keeps root-level colliders from throwing.
        if (col.transform.parent != null && col.transform.parent.name.Contains("defaultHitBox(Clone)"))
        {
            GetHit();
        }
    }

    public void GetHit()
    {

        if (!isDestroyed)
        {
            if (propHealth > 1)
            {
                propHealth -= 0.5f;
                // Needs an AudioSource; the sound plays only on hits that do not destroy the prop.
                GetComponent<AudioSource>().PlayOneShot(hitSound);

            }

            else
            {
                if(isDynamicPropNoIncrement)
                {
                    // This runs before the rules below read gm.dynamicProps_Destroyed.
                    gm.DynamicPropsDestroyed();
                }
                //instantiate the items
                #region Enable Objects
                for (int i = 0; i < enabledObjects.Length; i++)
                {
                    if (enableAfter[i] == EnableAfter.AllPropsDestroyed)
                    {
                        if (gm.dynamicProps_Destroyed == gm.dynamicProps_Number)
                        {
                            enabledObjects[i].SetActive(true);
                        }
                    }

                    else if (enableAfter[i] == EnableAfter.NumberOfPropsDestroyed)
                    {
                        if (gm.dynamicProps_Destroyed == numberofProps_EnableAfter[i])
                        {
                            enabledObjects[i].SetActive(true);
                        }
                    }

                    else if (enableAfter[i] == EnableAfter.ThisPropDestroyed)
                    {
                        enabledObjects[i].SetActive(true);
                    }
                }
                #endregion
                #region Disable Objects
                // Same three rules as the enable loop, deactivating objects instead.
                for (int i = 0; i < disabledObjects.Length; i++)
                {
                    if (disableAfter[i] == DisableAfter.AllPropsDestroyedDisableAfter)
                    {
                        if (gm.dynamicProps_Destroyed == gm.dynamicProps_Number)
                        {
                            disabledObjects[i].SetActive(false);
                        }
                    }

                    else if (disableAfter[i] == DisableAfter.NumberOfPropsDestroyedDisableAfter)
                    {
                        if (gm.dynamicProps_Destroyed == numberofProps_DisableAfter[i])
                        {
                            disabledObjects[i].SetActive(false);
                        }
                    }
                    else if (disableAfter[i] == DisableAfter.ThisPropDestroyedDisableAfter)
                    {
                        disabledObjects[i].SetActive(false);
                    }
                }
                // Child SpriteRenderers on objects named "radarSprite" have their objects
                // deactivated.
                spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer r in spriteRenderers)
                {
                    if (r.transform.name == "radarSprite")
                    {
                        r.transform.gameObject.SetActive(false);
                    }
                }
                #endregion

                isDestroyed = true;

            }
        }
    }
}
