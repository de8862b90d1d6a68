/*
 * Fire plays fireSound on this object's AudioSource and activates muzzleFlash; WeaponManagerScript
 * reads damage.
 */
using UnityEngine;

public class WeaponScript : MonoBehaviour {

    public int damage;
    public AudioClip fireSound;
    public GameObject muzzleFlash;
	// Use this for initialization
	void Start () {
		
	}

    public void Fire()
    {
        GetComponent<AudioSource>().PlayOneShot(fireSound);

        muzzleFlash.SetActive(true);

    }
}
