// Stand-in of the Unity engine's rendering, sound and animation (UnityEngine), for running these scripts
// without Unity. Nothing is drawn or played: each part keeps what it was last asked to do.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new();
        public static int PropertyToID(string name) => ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new();
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0;
    }

    public class Mesh : Object { }

    public class MeshRenderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[1];
        /// <summary>A copy of the array, as in Unity: changes count once it is assigned back.</summary>
        public Material[] materials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
    }

    public class LineRenderer : Component
    {
        public Material material;
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public static class Graphics
    {
        public static List<Matrix4x4> LastInstancedMatrices { get; private set; }
        /// <summary>
        /// This stub only keeps a copy of the matrices as LastInstancedMatrices, unlike Unity,
        /// which renders the mesh instances.
        /// </summary>
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices) =>
            LastInstancedMatrices = new List<Matrix4x4>(matrices);
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        /// <summary>
        /// In this stub isPlaying stays true once set, whereas Unity clears it when a clip that
        /// does not loop ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public class Animator : Behaviour
    {
        public int lastTrigger { get; private set; }
        public static int StringToHash(string name) => Shader.PropertyToID(name);
        public void SetTrigger(int id) => lastTrigger = id;
    }
}
