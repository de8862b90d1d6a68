using System.Collections;
using UnityEngine;

/// <summary>
/// Level state, found by the object name "GameManager": the player, the enemy and prop counts and
/// the level-failed screen.
/// </summary>
public class GameManager : MonoBehaviour
{
    public GameObject player;
    public GameObject levelFailedScreen;

    public int enemiesDefeated;
    public int levelEnemies;

    public int dynamicProps_Destroyed;
    public int dynamicProps_Number;

    public void EnemyKilled()
    {
        enemiesDefeated++;
    }

    public void DynamicPropsDestroyed()
    {
        dynamicProps_Destroyed++;
    }

    /// <summary>
    /// Started by name with the delay in seconds; then shows the level-failed screen.
    /// </summary>
    IEnumerator LevelFailed(float delay)
    {
        yield return new WaitForSeconds(delay);
        levelFailedScreen.SetActive(true);
    }
}
