/*
 * Every physics step sends a sphere cast of radius 0.1 and range 100 along the current weapon's
 * forward, sorts the first hit by tag into captive, enemy or other, and keeps lastTarget for Fire.
 * A targetable captive under aim panics, and StillLookingAtCaptive sends it fleeing if aim stays
 * on captives for 2 seconds. Moving onto an enemy or an untagged object cancels that coroutine and
 * calms the previous captive. Fire plays the weapon effects and applies damage to lastTarget by
 * its tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponManagerScript : MonoBehaviour {

    public WeaponScript[] weapons;
    public int currentWeapon;

    /// <summary>
    /// Hits tagged with a captive tag must have an NPCScript reachable through hit.transform.
    /// </summary>
    public List<string> captiveTags;
    public List<string> enemyTags;
    public bool lookingAtCaptive;
    public bool lookingAtEnemy;
    public GameObject lastTarget;

    // Use this for initialization
    void Start () {
		
	}
	
	void FixedUpdate ()
    {
        RaycastHit hit;
        // currentWeapon must be a valid index into weapons.
        if (Physics.SphereCast(weapons[currentWeapon].transform.position, 0.1f, weapons[currentWeapon].transform.forward, out hit, 100f))
        {
            if (captiveTags.Contains(hit.collider.tag))
            {
                if(lookingAtEnemy)
                        lastTarget = null;
                lookingAtEnemy = false;

                if (hit.transform.GetComponent<NPCScript>().canBeTargeted)
                {
                    // The coroutine starts only when aim first lands on a captive, holding that
                    // first hit. Example: aim at captive A, then move to captive B after 1.5
                    // seconds, and A still flees at 2 seconds.
                    if(!lookingAtCaptive)
                        StartCoroutine("StillLookingAtCaptive",hit);
                    lastTarget = hit.collider.gameObject;
                    lookingAtCaptive = true;
                    hit.transform.GetComponent<NPCScript>().StartPanicAfraid();
                }
            }
            else if(enemyTags.Contains(hit.collider.tag))
            {
                // Switching off a captive cancels the pending flight and calms the previous
                // captive, unless a miss in between has already cleared lastTarget.
                StopCoroutine("StillLookingAtCaptive");
                if (lookingAtCaptive && lastTarget)
                {
                    lastTarget.transform.GetComponent<NPCScript>().OutOfAim();
                    lastTarget = null;
                }
                lookingAtCaptive = false;
                // lastTarget is the enemy collider's GameObject, which Fire later matches by tag.
                lastTarget = hit.collider.gameObject;
                lookingAtEnemy = true;
            }
            else
            {
                if (lookingAtEnemy)
                    lastTarget = null;
                lookingAtEnemy = false;
                // Any other tag clears both flags and calms the last captive, as the enemy branch
                // does.
                StopCoroutine("StillLookingAtCaptive");
                if(lookingAtCaptive && lastTarget)
                {
                    lastTarget.transform.GetComponent<NPCScript>().OutOfAim();
                    lastTarget = null;
                }
                lookingAtCaptive = false;

            }
        }
        else
        {
            // Only lastTarget is cleared; the looking flags and any pending StillLookingAtCaptive
            // stay as they were.
            lastTarget = null;
        }

        

    }

    /// <summary>
    /// The RaycastHit is a struct copied in at start, so after 2 seconds this acts on the captive
    /// first seen, not the current one.
    /// </summary>
    IEnumerator StillLookingAtCaptive(RaycastHit hit)
    {
        yield return new WaitForSeconds(2f);
        if (lookingAtCaptive)
        {
            LookingAtCaptiveAction(hit);
        }
            
    }
    public void LookingAtCaptiveAction(RaycastHit hit)
    {
        NPCScript n = hit.transform.GetComponent<NPCScript>();
        n.RunToSafePoint();
    }

    public void FireButton()
    {
        // Only sets the Animator's Fire trigger; damage is dealt in Fire.
        GetComponent<Animator>().SetTrigger("Fire");
        
    }

    /// <summary>
    /// Weapon effects always play; damage applies only when lastTarget is set. The component is
    /// taken from the collider's GameObject, not the hit's root. Player and OtherPlayer both take
    /// damage through vtdc.CustomDamage.
    /// </summary>
    public void Fire()
    {
        weapons[currentWeapon].Fire();
        if (!lastTarget)
        {
            return;
        }
        if(lastTarget.CompareTag("Enemy"))
        {
            EnemyAI e = lastTarget.GetComponent<EnemyAI>();
            e.GetHit(weapons[currentWeapon].damage, true);
        }
        else if (lastTarget.CompareTag("NPC"))
        {
            NPCScript n = lastTarget.GetComponent<NPCScript>();
            n.GetHit(weapons[currentWeapon].damage, true);
        }
        else if (lastTarget.CompareTag("Player"))
        {
            PlayerScript p = lastTarget.GetComponent<PlayerScript>();
            p.vtdc.CustomDamage(weapons[currentWeapon].damage);
        }
        else if (lastTarget.CompareTag("OtherPlayer"))
        {
            PlayerScript p = lastTarget.GetComponent<PlayerScript>();
            p.vtdc.CustomDamage(weapons[currentWeapon].damage);
        }
    }
    public void SetAnimatorFireBoolFalse()
    {
    }
}
