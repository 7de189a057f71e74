/*
 * On layer-8 contact, hides the stump sheep and shows the player's sheep, flags EndManager so it
 * shows the sheep win screen, and plays the sheep sound. The collider is then disabled so this
 * runs once.
 */
using UnityEngine;

public class SheepStump : MonoBehaviour
{
    public GameObject stumpSheep;
    public GameObject playerSheep;
    public EndManager endManager;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            stumpSheep.SetActive(false);
            playerSheep.SetActive(true);
            endManager.hasSheep = true;
            AudioManager.Get().PlaySound(AudioManager.Sound.sheep);
            GetComponent<Collider>().enabled = false;
        }
    } 
}
