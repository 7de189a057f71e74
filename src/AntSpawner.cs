/*
 * Spawns ants at this object's position on a fixed interval, reusing deactivated instances from a
 * stack and creating a new one only when the stack is empty. Ants call Kill to deactivate and push
 * themselves back, so instances are recycled rather than destroyed. Each new instance gets a
 * reference to this spawner, from which it reads its movement settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AntSpawner : MonoBehaviour
{
    public Transform target;
    public float spawnInterval = 0.2f;
    float spawnTimer;
    public GameObject antPrefab;
    public float moveSpeed = 1;
    public float angleOffsetRange = 20;
    public float directionChangeInterval = .5f;

    public float playerSuckRange = 3;
    public float minSuckSpeed = 1;
    public float maxSuckSpeed = 5;

    Stack<GameObject> inactivePool;
    List<GameObject> activePool;

    void Start()
    {
        inactivePool = new Stack<GameObject>();
        activePool = new List<GameObject>();
    }

    void Update()
    {
        spawnTimer -= Time.deltaTime;
        if (spawnTimer <= 0)
        {
            if (inactivePool.Count == 0)
            {
                CreateInstance();
            }

            // A recycled ant may have shrunk or turned, so its position, scale and yaw toward the
            // target are reset on every spawn.
            GameObject nextAnt = inactivePool.Pop();
            nextAnt.transform.position = this.transform.position;
            nextAnt.transform.localScale = antPrefab.transform.localScale;

            var directionToTarget = target.position - this.transform.position;
            nextAnt.transform.localEulerAngles = Mathf.Atan2(directionToTarget.x, directionToTarget.z) * Mathf.Rad2Deg * Vector3.up;
            nextAnt.SetActive(true);
            activePool.Add(nextAnt);
            // The interval is added rather than assigned, so time overshot in one frame carries
            // over to the next spawn.
            spawnTimer += spawnInterval;
        }
    }

    public void Kill(GameObject ant)
    {
        ant.SetActive(false);
        activePool.Remove(ant);
        inactivePool.Push(ant);
    }

    void CreateInstance()
    {
        // New instances are parented under the target transform.
        var newInstance = Instantiate(antPrefab, target);
        newInstance.SetActive(false);
        newInstance.GetComponent<Ant>().spawner = this;
        inactivePool.Push(newInstance);
    }
}
