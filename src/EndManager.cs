using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;

public class EndManager : MonoBehaviour
{
    public GameObject winScreen;
    public GameObject winScreenSheep;
    public Transform glassShards;
    public bool hasSheep;

    private InputAction cancelAction;

    /// <summary>
    /// Ends when at most one child is left, so the shard being picked up may still count as a child
    /// until its Destroy takes effect.
    /// </summary>
    public void CheckEnd()
    {
        if (glassShards.childCount <= 1)
        {
            End();
        }
    }

    public void End()
    {
        if (hasSheep)
        {
            winScreenSheep.SetActive(true);
        }
        else
        {
            winScreen.SetActive(true);
        }
        GetComponent<PlayableDirector>().Play();
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Assumes the project-wide input actions define "Cancel"; otherwise FindAction returns
        // null and the subscription throws.
        cancelAction = InputSystem.actions.FindAction("Cancel");
        cancelAction.performed += CancelAction_performed;
    }

    // The actions are project-wide and outlive this object, so its handler goes with it.
    void OnDestroy()
    {
        if (cancelAction != null)
        {
            cancelAction.performed -= CancelAction_performed;
        }
    }

    private void CancelAction_performed(InputAction.CallbackContext obj)
    {
        winScreen.SetActive(false);
        winScreenSheep.SetActive(false);
    }
}
