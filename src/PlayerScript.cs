using Invector.CharacterController;
using UnityEngine;

/// <summary>
/// Gives other scripts the player's controller, to damage it or read its crouch.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    public vTopDownController vtdc;

    void Start()
    {
        vtdc = GetComponent<vTopDownController>();
    }
}
