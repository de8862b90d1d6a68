/*
 * Keeps a health value and copies its starting value into maxHealth.
 */
using UnityEngine;

public class HealthManager : MonoBehaviour
{
    public int maxHealth;
    public int health;

    void Start()
    {
        maxHealth = health;
    }
}
