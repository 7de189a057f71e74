/*
 * Plays the assigned cutscene when a layer-8 collider enters, then destroys this trigger so it
 * cannot fire again.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CutsceneTrigger : MonoBehaviour
{
    public PlayableDirector cutscene;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            cutscene.Play();
            Destroy(this.gameObject);
        }
    }

}
