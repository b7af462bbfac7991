// Stand-in for the Unity engine: the camera, animation, particle and line components, kept as plain state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component { }

    /// <summary>Keeps its parameters; plays nothing.</summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public float speed = 1f;

        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) => _parameters.TryGetValue(name, out float value) ? value : 0f;
        public void SetBool(string name, bool value) { SetFloat(name, value ? 1f : 0f); }
        public bool GetBool(string name) => GetFloat(name) != 0f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play and Stop only set isPlaying here; unlike Unity, no particles are emitted.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class LineRenderer : Component
    {
        private Vector3[] _positions = new Vector3[0];

        public bool enabled = true;
        public float startWidth, endWidth;

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }

        public Vector3 GetPosition(int index) => _positions[index];
    }
}
