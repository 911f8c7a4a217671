// Stand-in for Unity's asset and rendering components (UnityEngine, UnityEngine.UI): audio,
// materials and renderers, lights, sprites, animators, particle systems, UI text, and the Android
// Java bridge, which records its calls and prints the intents given to startActivity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        bool playing;
        public bool isPlaying => playing;
        public void Play() { playing = clip is object; }
        public void Stop() { playing = false; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material shared;
        Material own;
        public Material sharedMaterial { get => shared; set => shared = value; }
        /// <summary>The renderer's own copy of the shared material, made on first read.</summary>
        public Material material
        {
            get => own is null ? own = new Material(shared) : own;
            set => own = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Light : Behaviour { }

    public class Animator : Behaviour { }

    public class ParticleSystem : Component
    {
        public float lifetime = 1f;
        public Color color = Color.white;
        bool playing = true;
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public MainModule main => new MainModule(this);

        /// <summary>Its setters write through to the particle system, as Unity's module does.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startLifetime { get => system.lifetime; set => system.lifetime = value; }
            public Color startColor { get => system.color; set => system.color = value; }
        }
    }

    public class AndroidJavaObject
    {
        public readonly string className;
        public readonly List<string> calls = new List<string>();
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        /// <summary>Records the call; an Intent's setters return the object itself.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            return this is T self ? self : default;
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a)) + ")");
            if (methodName == "startActivity" && args[0] is AndroidJavaObject intent)
                Debug.Log("startActivity: " + string.Join(" ", intent.calls));
        }

        /// <summary>A string static reads as its own name; an object static is a new object of that name.</summary>
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(string) ? (T)(object)fieldName : (T)(object)new AndroidJavaObject(className + "." + fieldName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
