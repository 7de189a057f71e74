// Stand-in for the Unity engine (not Unity's code): nothing is drawn; materials, meshes, lines,
// curves and render textures keep the values set on them, and Gizmos keeps what was drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = new(1, 1, 1);
        readonly Dictionary<string, float> floats = new();
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; floats = new(source.floats); }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Vector4> globals = new();
        public static void SetGlobalVector(string name, Vector4 value) => globals[name] = value;
        public static Vector4 GetGlobalVector(string name) => globals.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = { };
        bool instanced;

        /// <summary>On first use the renderer gets its own copies of its materials, as in Unity.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) sharedMaterials = Array.ConvertAll(sharedMaterials, m => new Material(m));
                instanced = true;
                return (Material[])sharedMaterials.Clone();
            }
        }

        public Material material => materials[0];
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        public Rendering.IndexFormat indexFormat;
        public Vector3[] vertices = { }, normals = { };
        public Vector2[] uv = { };
        public int[] triangles = { };
        public Bounds bounds;
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        /// <summary>
        /// The submesh argument is ignored here, and the indices are not checked against the vertex
        /// count as Unity checks them.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Only channel 0 is kept here; Unity stores UVs for every channel from 0 to 7.
            if (channel == 0) uv = uvs.ToArray();
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var min = new Vector3(vertices.Min(v => v.x), vertices.Min(v => v.y), vertices.Min(v => v.z));
            var max = new Vector3(vertices.Max(v => v.x), vertices.Max(v => v.y), vertices.Max(v => v.z));
            bounds = new Bounds((min + max) / 2, max - min);
        }
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public AnimationCurve widthCurve = new();
        Vector3[] positions = { };
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public enum WeightedMode { None, In, Out, Both }

    public struct Keyframe
    {
        public float time, value, outTangent;
        public WeightedMode weightedMode;
        public Keyframe(float time, float value) : this() { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        readonly List<Keyframe> list = new();
        public Keyframe[] keys => list.ToArray();

        /// <summary>Keeps the keys in time order; a key at a time already used is refused with -1.</summary>
        public int AddKey(Keyframe key)
        {
            if (list.Exists(k => k.time == key.time)) return -1;
            var index = list.FindIndex(k => k.time > key.time);
            if (index < 0) index = list.Count;
            list.Insert(index, key);
            return index;
        }
    }

    public struct RenderTextureDescriptor
    {
        public int width, height;
    }

    /// <summary>Holds one colour for all its pixels.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int width, height;
        public Color color;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTextureDescriptor descriptor => new() { width = width, height = height };
        /// <summary>
        /// Always makes a new texture here; Unity may hand back a pooled one that was released
        /// earlier.
        /// </summary>
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc) => new(desc.width, desc.height, 0);
        public static void ReleaseTemporary(RenderTexture temp) => Destroy(temp);
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

        /// <summary>Copies the source into dest; the material's shader is not run here.</summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat = null, int pass = -1)
        {
            dest.color = source.color;
            RenderTexture.active = dest;
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null) RenderTexture.active.color = backgroundColor;
        }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>For the host: each wire cube drawn, with the colour it was drawn in.</summary>
        public static readonly List<(Color color, Vector3 center, Vector3 size)> wireCubes = new();
        public static void DrawWireCube(Vector3 center, Vector3 size) => wireCubes.Add((color, center, size));
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}
