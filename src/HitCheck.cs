/*
 * Applies melee damage when one of this enemy's named forearm triggers touches an object with a
 * listed tag, but only during the enemy's hitting window.
 */
using Invector.CharacterController;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HitCheck : MonoBehaviour
{
    public EnemyAI eai;
    public List<string> HitObjectTags;

    public int damage;

    void Start()
    {

    }
    void OnTriggerEnter(Collider col)
    {
        if (HitObjectTags.Contains(col.gameObject.tag))
        {
            if (gameObject.name == "mixamorig:RightForeArm" || gameObject.name == "mixamorig:LeftForeArm")
            {
                if (eai && eai.hitting)
                {
                    // The collider must carry a vTopDownController. The hitting flag is cleared so
                    // each swing deals damage at most once.
                    if(col.GetComponent<vTopDownController>().currentHealth > 0)
                    {
                        col.GetComponent<vTopDownController>().CustomDamage(damage);
                        eai.hitting = false;
                    }
                }
            }
        }
    }
}
