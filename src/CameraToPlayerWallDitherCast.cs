/*
 * Each frame casts a ray from this object to the player and hides every WallDitherController it
 * hits. Walls hidden last frame that are no longer hit are made visible again. _currentWalls
 * carries the hidden set between frames, and _wallsToRemove is a scratch set reused each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraToPlayerWallDitherCast : MonoBehaviour
{
    public Transform player;
    public LayerMask wallLayer;

    HashSet<WallDitherController> _currentWalls = new();
    HashSet<WallDitherController> _wallsToRemove = new();

    void Update()
    {
        // Cast ray from camera to player and check what we hit
        var direction = player.position - transform.position;
        var distance = Vector3.Distance(transform.position, player.position);
        var hits = Physics.RaycastAll(transform.position, direction, distance, wallLayer);

        _wallsToRemove.Clear();
        // Every wall hidden so far starts as a candidate to show again; walls hit this frame are
        // removed from the candidates below.
        foreach (var x in _currentWalls) _wallsToRemove.Add(x);

        foreach (var hit in hits)
        {
            var wall = hit.collider.GetComponent<WallDitherController>();
            if (wall != null)
            {
                wall.SetVisible(false);
                _currentWalls.Add(wall);
                _wallsToRemove.Remove(wall);
            }
        }

        foreach (var wallToRemove in _wallsToRemove)
        {
            wallToRemove.SetVisible(true);
            _currentWalls.Remove(wallToRemove);
        }
    }
}
