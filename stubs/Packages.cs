// Stand-in of the Unity packages and modules the scripts use (UnityEngine.Events, UnityEngine.UI,
// UnityEngine.SceneManagement, UnityEngine.Splines, TextMeshPro, Cinemachine), for running these
// scripts without Unity. Only the members the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (var call in calls.ToArray()) call(); }

        /// <summary>A copy whose listeners are re-bound to the targets that map gives (an instantiated copy's own components).</summary>
        internal UnityEvent Copy(Func<object, object> map)
        {
            var copy = new UnityEvent();
            foreach (var call in calls)
                copy.calls.Add(map(call.Target) is var target && target != call.Target
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method) : call);
            return copy;
        }
    }
}

namespace UnityEngine.Assertions
{
    internal static class Assert { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new(1, 1, 1, 1);
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new() { buildIndex = Engine.activeScene };
    }
}

namespace UnityEngine.Splines
{
    /// <summary>A path through its knots, in the container's local space, joined by straight lines.</summary>
    public class SplineContainer : MonoBehaviour
    {
        public Vector3[] knots = new Vector3[0];

        Vector3 Knot(int i) => transform.position + transform.rotation * knots[i];
        internal float Length => Enumerable.Range(1, Math.Max(knots.Length - 1, 0)).Sum(i => Vector3.Distance(Knot(i - 1), Knot(i)));

        internal Vector3 Evaluate(float t, out Vector3 tangent)
        {
            float along = Mathf.Clamp01(t) * Length;
            for (int i = 1; i < knots.Length; i++)
            {
                Vector3 a = Knot(i - 1), b = Knot(i);
                tangent = b - a;
                if (along <= tangent.magnitude || i == knots.Length - 1)
                    return a + tangent.normalized * Math.Min(along, tangent.magnitude);
                along -= tangent.magnitude;
            }
            tangent = Vector3.forward;
            return knots.Length > 0 ? Knot(0) : transform.position;
        }
    }

    /// <summary>While playing, moves its object along Container at MaxSpeed units a second, facing along the path.</summary>
    public class SplineAnimate : MonoBehaviour
    {
        public SplineContainer Container;
        public float MaxSpeed = 10;
        public float NormalizedTime;
        bool playing;

        public void Play() => playing = true;
        public void Pause() => playing = false;

        void Update()
        {
            if (!playing || !Container) return;
            float length = Container.Length;
            NormalizedTime = length > 0 ? Math.Min(1, NormalizedTime + MaxSpeed * Time.deltaTime / length) : 1;
            transform.position = Container.Evaluate(NormalizedTime, out var tangent);
            transform.rotation = Quaternion.LookRotation(tangent);
        }
    }
}

namespace TMPro
{
    /// <summary>Prints its object's name and its new text each time the text changes.</summary>
    public class TMP_Text : Behaviour
    {
        [SerializeField] string m_text = "";
        public string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value;
                Host.Out.WriteLine($"[{name}] {value}");
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : MonoBehaviour
    {
        public Transform Follow;
    }

    /// <summary>Keeps its camera at Follow's position plus FollowOffset, in world space.</summary>
    public class CinemachineFollow : MonoBehaviour
    {
        public Vector3 FollowOffset;

        void Update()
        {
            var vcam = GetComponent<CinemachineCamera>();
            if (vcam && vcam.Follow) transform.position = vcam.Follow.position + FollowOffset;
        }
    }
}
