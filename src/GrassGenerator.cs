/*
 * Builds a static grass mesh on demand from the context menu and assigns it to the MeshFilter.
 * Each grid cell gets one randomly placed triangular blade. The grid has tileCount*grassDensity
 * cells per axis, centred on the origin, and each cell is tileSize/grassDensity wide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class GrassGenerator : MonoBehaviour
{
    #region Mesh Generation
    [ContextMenu("Generate Static Mesh")]
    public void Generate()
    {
        float gap = tileSize / grassDensity;
        // Integer division halves the tile count before scaling: 10 tiles at density 5 give 25, so
        // rows run from -25 to 24; 11 tiles also give 25.
        int hh = tileCount.y / 2 * grassDensity;
        int hw = tileCount.x / 2 * grassDensity;

        // Three vertices per blade: 50*50*3 = 7500 for the defaults.
        int initialSize = hh * 2 * (hw * 2) * 3;
        List<Vector3> vertices = new List<Vector3>(initialSize);
        List<int> tris = new List<int>(initialSize);
        List<Vector3> normals = new List<Vector3>(initialSize);
        List<Vector2> uvs = new List<Vector2>(initialSize);

        for (int y = -hh; y < hh; y++)
        {
            for (int x = -hw; x < hw; x++)
            {
                // The blade's base lies at a random point inside its cell.
                Vector3 p1 = new Vector3(x * gap + UnityEngine.Random.Range(0f, gap), 0, y * gap + UnityEngine.Random.Range(0f, gap));

                int count = vertices.Count;
                vertices.Add(p1);
                // The second vertex is offset sideways by up to plus or minus width and forward by
                // up to width; the third sits above the base at height plus or minus the
                // variation.
                vertices.Add(p1 + new Vector3(UnityEngine.Random.Range(grassWidth * -1, grassWidth), 0, UnityEngine.Random.Range(0, grassWidth)));
                vertices.Add(p1 + new Vector3(0, UnityEngine.Random.Range(grassHeight - grassHeightVariation, grassHeight + grassHeightVariation), 0));

                tris.Add(count);
                tris.Add(count + 2);
                tris.Add(count + 1);

                int vertIndex = vertices.Count - 1;
                // The normal is (v1-v0)x(v2-v0), negated to match the 0,2,1 winding above.
                var n = Vector3.Cross(vertices[vertIndex - 1] - vertices[vertIndex - 2], vertices[vertIndex] - vertices[vertIndex - 2]);
                n.Normalize();
                n *= -1; // flip grass mesh

                // use the same normal for the entire triangle to get a triangular appearance
                normals.Add(n);
                normals.Add(n);
                normals.Add(n);

                uvs.Add(new Vector2(0f, 0f));
                uvs.Add(new Vector2(1f, 0f));
                uvs.Add(new Vector2(0.5f, 1f));
            }
        }

        var mesh = new Mesh();
        mesh.name = "MyGrassMesh";
        // 16-bit indices stop at 65535 vertices; the defaults' 7500 stay within them.
        if (vertices.Count > 65535) mesh.indexFormat = IndexFormat.UInt32; // use UInt32 if more than UInt16 can support
        mesh.SetVertices(vertices);
        mesh.SetTriangles(tris, 0);
        mesh.SetNormals(normals);
        mesh.SetUVs(0, uvs);

        mesh.RecalculateBounds();

        GetComponent<MeshFilter>().sharedMesh = mesh;
    } 

    [Header("Generation Settings")]
    public Vector2Int tileCount = new Vector2Int(10, 10);
    public float tileSize = 10;
    public int grassDensity = 5;

    [Header("Blade Dimensions")]
    public float grassHeight = 1f;
    public float grassHeightVariation = .2f;
    public float grassWidth = .1f;

    #endregion Mesh Generation
}
