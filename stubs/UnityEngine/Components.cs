// Stand-in for the Unity engine: Animator, SkinnedMeshRenderer, Material, AudioSource and AudioClip. Nothing is
// drawn or heard: they keep their state for the game and the tests to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;
        private Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        // Assigning a controller resets the parameters and the played state, as a rebind does.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                parameters.Clear();
                playedState = null;
            }
        }

        // The state name of the last Play call (null before any); not a Unity member, for the tests.
        public string playedState { get; private set; }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        // A trigger reads true here once set (no state machine consumes it).
        public bool GetBool(string name) { bool v; return parameters.TryGetValue(name, out v) && v; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void Play(string stateName) { playedState = stateName; }
    }

    public class Material : Object { }

    public class SkinnedMeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        // Not Unity members, for the tests: the last clip played and the volume it played at.
        public AudioClip lastPlayedClip { get; private set; }
        public float lastPlayedVolume { get; private set; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            lastPlayedClip = clip;
            lastPlayedVolume = volume * volumeScale;
        }
    }
}
