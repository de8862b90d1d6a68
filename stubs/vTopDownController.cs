// Stand-in for Invector's top-down character controller (no registry serves it): only the health,
// crouch and damage that the scripts use.
using UnityEngine;

namespace Invector.CharacterController
{
    public class vTopDownController : MonoBehaviour
    {
        public float currentHealth = 100;
        public bool crouch;

        public void CustomDamage(int damage)
        {
            currentHealth -= damage;
        }
    }
}
