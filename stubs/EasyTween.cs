// Stand-in for the EasyTween UI tween asset (no registry serves it): opening and closing is shown
// by the animated object being active, with no tween in between.
using UnityEngine;

public class EasyTween : MonoBehaviour
{
    public GameObject animatedObject;

    /// <summary>
    /// Opens the animated object when it is closed and closes it when it is open.
    /// </summary>
    public void OpenCloseObjectAnimation()
    {
        animatedObject.SetActive(!animatedObject.activeSelf);
    }
}
