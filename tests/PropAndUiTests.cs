/*
 * Covers the enemy health bar, prop damage and destruction rules, UI tween toggling, and the
 * delayed level-failed screen. Each test builds its own objects in the shared scene and, where
 * timing matters, advances the clock with Host.Run.
 */
using UnityEngine;
using Xunit;

public class PropAndUiTests : SceneTest
{
    [Fact]
    public void HealthBarScalesWithHealthFacesTheCameraAndGoesAtZero()
    {
        EnemyAI guard = Guard(new Vector3(6, 0, 0));
        GameObject bar = Child(Child(guard.gameObject, "Canvas"), "HealthBar");
        bar.AddComponent<EnemyHealthBarScript>();
        GameObject.FindGameObjectWithTag("MainCamera").transform.position = new Vector3(6, 0, -10);
        // At full health of 100 the bar's x scale is 1, so the scale tracks health / 100.
        Host.Run(0.04f);
        Assert.Equal(1, bar.transform.localScale.x);

        guard.GetComponent<HealthManager>().health = 25;
        Host.Run(0.02f);
        // Health 25 gives a scale of 0.25. The camera sits straight down -z from the guard, so the
        // bar faces (0,0,-1).
        Assert.Equal(0.25f, bar.transform.localScale.x);
        Assert.True(Vector3.Dot(bar.transform.forward, new Vector3(0, 0, -1)) > 0.99f);

        guard.GetComponent<HealthManager>().health = 0;
        Host.Run(0.04f);
        // At zero health the bar is destroyed, which Unity's object bool conversion reports as
        // false.
        Assert.False(bar);
    }

    [Fact]
    public void PropLosesHealthToHitBoxesThenIsDestroyedOnceWithItsRules()
    {
        GameObject prop = new GameObject("Crate");
        prop.AddComponent<AudioSource>();
        PropHealth health = prop.AddComponent<PropHealth>();
        health.propHealth = 1.5f;
        health.isDynamicPropNoIncrement = true;
        health.hitSound = clip;
        // One dynamic prop in the level means destroying this one satisfies "all props destroyed".
        gameManager.dynamicProps_Number = 1;
        GameObject[] shown = { new GameObject("All"), new GameObject("One"), new GameObject("Two"), new GameObject("This") };
        GameObject[] hidden = { new GameObject("All"), new GameObject("One"), new GameObject("Two"), new GameObject("This") };
        foreach (GameObject g in shown) g.SetActive(false);
        health.enabledObjects = shown;
        health.disabledObjects = hidden;
        health.enableAfter = new[] { PropHealth.EnableAfter.AllPropsDestroyed, PropHealth.EnableAfter.NumberOfPropsDestroyed, PropHealth.EnableAfter.NumberOfPropsDestroyed, PropHealth.EnableAfter.ThisPropDestroyed };
        health.disableAfter = new[] { PropHealth.DisableAfter.AllPropsDestroyedDisableAfter, PropHealth.DisableAfter.NumberOfPropsDestroyedDisableAfter, PropHealth.DisableAfter.NumberOfPropsDestroyedDisableAfter, PropHealth.DisableAfter.ThisPropDestroyedDisableAfter };
        // Per index, the counts are 0 for All, 1 for One, 2 for Two, and 0 for This.
        health.numberofProps_EnableAfter = health.numberofProps_DisableAfter = new[] { 0, 1, 2, 0 };
        Child(prop, "radarSprite").AddComponent<SpriteRenderer>();
        // The blade's parent is an instantiated object, so Unity names it "defaultHitBox(Clone)".
        // The stick tip and the loose collider have other parents.
        GameObject blade = Child(Object.Instantiate(new GameObject("defaultHitBox")), "Blade");
        GameObject stick = Child(new GameObject("Stick"), "Tip");
        Host.Run(0.02f);

        // Neither the stick tip nor the parentless collider changes health.
        prop.SendMessage("OnTriggerEnter", stick.AddComponent<BoxCollider>());
        prop.SendMessage("OnTriggerEnter", new GameObject("Loose").AddComponent<BoxCollider>());
        Assert.Equal(1.5f, health.propHealth);
        // The blade hit takes 1.5 down to 1 and plays the hit sound once.
        prop.SendMessage("OnTriggerEnter", blade.AddComponent<BoxCollider>());
        Assert.Equal(1, health.propHealth);
        Assert.Single(prop.GetComponent<AudioSource>().playedClips);
        Assert.False(health.isDestroyed);

        // Two direct hits destroy the prop, and destroyed props now count 1.
        health.GetHit();
        health.GetHit();
        Assert.True(health.isDestroyed);
        Assert.Equal(1, gameManager.dynamicProps_Destroyed);
        // With one prop destroyed, the All, One and This entries switch, while Two, which needs 2,
        // does not. The shown objects turn on and the hidden ones turn off.
        Assert.Equal(new[] { true, true, false, true }, System.Array.ConvertAll(shown, g => g.activeSelf));
        Assert.Equal(new[] { false, false, true, false }, System.Array.ConvertAll(hidden, g => g.activeSelf));
        Assert.Null(GameObject.Find("radarSprite"));
        // The destroying hits add no further clip beyond the one from the blade.
        Assert.Single(prop.GetComponent<AudioSource>().playedClips);
    }

    [Fact]
    public void PlayAnimOpensAClosedTweenAndClosesAnOpenOne()
    {
        GameObject panel = new GameObject("Panel");
        panel.SetActive(false);
        GameObject button = new GameObject("Button");
        button.AddComponent<EasyTween>().animatedObject = panel;
        PlayUIAnim anim = button.AddComponent<PlayUIAnim>();

        // The first call finds the panel inactive and opens it; the second finds it active and
        // closes it.
        anim.PlayAnim();
        Assert.True(panel.activeSelf);
        anim.PlayAnim();
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void LevelFailedShowsItsScreenAfterTheDelay()
    {
        // The coroutine is given a delay of 2 s, so at 1.9 s the screen is still hidden and at 2.1
        // s it is shown.
        gameManager.StartCoroutine("LevelFailed", 2f);
        Host.Run(1.9f);
        Assert.False(levelFailedScreen.activeSelf);
        Host.Run(0.2f);
        Assert.True(levelFailedScreen.activeSelf);
    }
}
