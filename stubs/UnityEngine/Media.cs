// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: Camera (a plain pinhole model, so the host
// can aim the mouse), the animation components (they only keep their parameters), renderers and
// audio (AudioSource.Play prints a line).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;

        /// Vertical field of view in degrees.
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        /// The first active, enabled camera on an object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        var c = go.GetComponent<Camera>();
                        if (!(c is null) && c.enabled) return c;
                    }
                return null;
            }
        }

        float Focal => Screen.height * 0.5f / (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        /// A ray from the camera through that pixel (x right, y up, from the bottom left corner).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float f = Focal;
            var local = new Vector3((position.x - Screen.width * 0.5f) / f, (position.y - Screen.height * 0.5f) / f, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// The pixel of that world point; z is its depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Math.Abs(l.z) < 1e-6f) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, l.z);
            float f = Focal;
            return new Vector3(Screen.width * 0.5f + l.x / l.z * f, Screen.height * 0.5f + l.y / l.z * f, l.z);
        }
    }

    /// Keeps its parameters; there are no animation states to play.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => values[name] = value;
        public bool GetBool(string name) => values.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    public struct AnimatorStateInfo { }

    public class Animation : Behaviour { }

    public class TrailRenderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        [SerializeField] float m_Time = 5f;
        public float time { get => m_Time; set => m_Time = value; }
    }

    public class AudioSource : Behaviour
    {
        public void Play() { Engine.Print("AudioSource.Play: " + name); }
    }

    public class AudioListener : Behaviour
    {
        /// The master volume, 0 to 1; nothing sounds, it is only kept.
        public static float volume { get; set; } = 1f;
    }
}
