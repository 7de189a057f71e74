/*
 * Destroys this stain when a layer-8 collider enters its trigger.
 */
using UnityEngine;

public class Stain : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            Destroy(this.gameObject);
        }
    }
}
