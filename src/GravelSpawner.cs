/*
 * Instantiates count gravel prefabs as children at random local positions inside spawnArea, at
 * height yOffset and with random rotations. The gizmo outlines the same area.
 */
using UnityEngine;

public class GravelSpawner : MonoBehaviour
{
    public GameObject gravelPrefab;
    public int count = 100;
    public float yOffset = .5f;
    public Rect spawnArea;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < count; i++)
        {
            var gravel = Instantiate(gravelPrefab, transform);

            // The rect's position is treated as the centre, with offsets of up to half the width
            // and height; the rect's x maps to local x and its y to local z.
            var pos = spawnArea.position + new Vector2(Random.Range(-spawnArea.width / 2, spawnArea.width / 2), Random.Range(-spawnArea.height / 2, spawnArea.height / 2));
            gravel.transform.localPosition = new(pos.x, yOffset, pos.y);
            gravel.transform.rotation = Random.rotationUniform;
        }
    }


    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.limeGreen;

        var center = new Vector3(spawnArea.x, yOffset, spawnArea.y);
        var size = new Vector3(spawnArea.width, 0, spawnArea.height);
        // The gizmo is offset from the world position and ignores rotation and scale, while the
        // spawned positions are local.
        Gizmos.DrawWireCube(transform.position + center, size);
    }
}
