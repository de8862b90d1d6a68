/*
 * Shows a health bar for the HealthManager on the grandparent object, scaling its width to the
 * share of health left and turning it to face the main camera, then destroys the bar once health
 * runs out.
 */
using UnityEngine;

public class EnemyHealthBarScript : MonoBehaviour
{

    public GameObject mainCam;
    public int maxHealth;
    public int health;
    public Transform myTransform;
    public HealthManager hm;
    public Vector3 healthScale;

    void Start()
    {
        myTransform = GetComponent<Transform>();
        hm = transform.parent.parent.GetComponent<HealthManager>();
        maxHealth = hm.health;
        health = hm.health;
    }

    void FixedUpdate()
    {
        if (health > 0)
        {
            if (!mainCam)
            {
                mainCam = GameObject.FindGameObjectWithTag("MainCamera");
            }
            health = hm.health;
            // The float cast avoids integer division. Example: 30 / 100 gives a width of 0.3.
            healthScale = new Vector3((float)health / maxHealth, 1f, 1f);
            myTransform.localScale = healthScale;
            myTransform.LookAt(mainCam.transform);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
