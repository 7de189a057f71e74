/*
 * Pulls this shard toward the player when within suckRange, moving faster the closer it gets. On
 * contact with a layer-8 collider it fires onPickup and destroys itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class GlassShard : MonoBehaviour
{
    public float suckRange = .5f;
    public float minSpeed = .7f;
    public float maxSpeed = 3f;

    public UnityEvent onPickup;

    void Start()
    {
    }

    void Update()
    {
        float distToPlayer = Vector3.Distance(this.transform.position, PlayerController.singleton.transform.position);
        if (distToPlayer < suckRange)
        {
            // With range 0.5 and distance 0.25 the factor is 0.5, giving speed 1.85 between the
            // defaults 0.7 and 3.
            var lerpFactor = 1 - distToPlayer / suckRange;
            var directionToPlayer = (PlayerController.singleton.transform.position - this.transform.position) / distToPlayer;
            var moveAmount = Mathf.Lerp(minSpeed, maxSpeed, lerpFactor) * Time.deltaTime;
            this.transform.position += moveAmount * directionToPlayer;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            onPickup?.Invoke();
            Destroy(this.gameObject);
        }
    }
}
