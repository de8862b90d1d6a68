/*
 * Forwards PlayAnim calls to the EasyTween open/close animation on the same GameObject.
 */
using UnityEngine;

public class PlayUIAnim : MonoBehaviour
{
    public float delay;
    // Use this for initialization
    void Start()
    {
        
    }

    public void PlayAnim()
    {
        gameObject.GetComponent<EasyTween>().OpenCloseObjectAnimation(); 
    }
}
