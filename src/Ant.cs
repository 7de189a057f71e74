/*
 * Moves one pooled ant each frame, either toward the spawner's target with a random heading jitter
 * or, when close enough, toward the player. All tuning values are read from the spawner every
 * frame, so spawner must be set before the first Update; AntSpawner.CreateInstance sets it. The
 * ant goes back to the spawner's pool when it reaches the target or touches a layer-8 collider.
 */
using System;
using UnityEngine;

public class Ant : MonoBehaviour
{
    [HideInInspector]
    public AntSpawner spawner;
    /// <summary>
    /// Degrees of yaw added to the heading toward the target, re-rolled every
    /// directionChangeInterval seconds.
    /// </summary>
    private float angleOffset;
    private float timer;

    void Start()
    {
    }

    void Update()
    {
        // The timer starts at zero, so the first frame rolls an offset at once.
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            angleOffset = UnityEngine.Random.Range(-spawner.angleOffsetRange, spawner.angleOffsetRange);
            timer = spawner.directionChangeInterval;
        }

        float distToPlayer = Vector3.Distance(this.transform.position, PlayerController.singleton.transform.position);
        if (distToPlayer < spawner.playerSuckRange)
        {
            // Speed grows linearly with closeness: with range 3 and distance 1.5 the factor is
            // 0.5, giving speed 3 between the default min 1 and max 5.
            var lerpFactor = 1 - distToPlayer / spawner.playerSuckRange;
            var directionToPlayer = (PlayerController.singleton.transform.position - this.transform.position) / distToPlayer;
            var moveAmount = Mathf.Lerp(spawner.minSuckSpeed, spawner.maxSuckSpeed, lerpFactor) * Time.deltaTime;
            this.transform.position += moveAmount * directionToPlayer;
        }
        else
        {
            // Follow target
            var directionToTarget = spawner.target.position - this.transform.position;
            // Zeroing y keeps both the movement and the heading on the horizontal plane.
            directionToTarget.y = 0;
            directionToTarget = Quaternion.AngleAxis(angleOffset, Vector3.up) * directionToTarget;

            var angleToTarget = Quaternion.AngleAxis(Mathf.Atan2(directionToTarget.x, directionToTarget.z) * Mathf.Rad2Deg, Vector3.up);
            // The rotation moves only 1% of the way per frame, so the facing lags behind the
            // direction of travel.
            this.transform.rotation = Quaternion.Lerp(this.transform.rotation, angleToTarget, .01f);
            this.transform.position += directionToTarget.normalized * spawner.moveSpeed * Time.deltaTime;

            float distToTarget = Vector3.Distance(this.transform.position, spawner.target.position);
            // Within 0.3 units the ant is despawned; between 0.3 and 1 it shrinks 10% per frame,
            // and the spawner restores its scale on reuse.
            if (distToTarget < .3)
            {
                spawner.Kill(this.gameObject);
            }
            else if (distToTarget < 1f)
            {
                this.transform.localScale = this.transform.localScale * .9f;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            spawner.Kill(this.gameObject);
        }
    }
}
