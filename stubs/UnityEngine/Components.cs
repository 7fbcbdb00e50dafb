// Stand-in for the Unity 4 engine (UnityEngine.dll): renderer, materials, textures, meshes, text, colliders,
// the orthographic camera and audio sources. Nothing is drawn or played: they keep what the scripts set.
// Plain C# written from the game scripts' use; no part of Unity's own code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class Texture : Object
    {
        /// <summary>
        /// Every texture reports a fixed 64 by 64 size in this stub, whatever image it stands for,
        /// whereas Unity reports the texture's real width and height.
        /// </summary>
        internal int w = 64, h = 64;
        public int width => w;
        public int height => h;
    }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }
    public class TextAsset : Object
    {
        internal string content;
        public string text => content;
    }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = { new Vector3(-.5f, -.5f, 0), new Vector3(.5f, -.5f, 0), new Vector3(-.5f, .5f, 0), new Vector3(.5f, .5f, 0) };
        public Vector2[] uv { get; set; } = new Vector2[4];
    }

    public class Material : Object
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Texture mainTexture { get; set; }
        public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
        internal Material Copy() => new Material { name = name, mainTexture = mainTexture, colors = new Dictionary<string, Color>(colors) };
    }

    public class Renderer : Component
    {
        internal Material shared;
        internal bool owned;
        // Like Unity, the first use of .material gives this renderer its own copy of the shared material.
        public Material material
        {
            get { if (!owned) { shared = shared ? shared.Copy() : new Material(); owned = true; } return shared; }
            set { shared = value; owned = true; }
        }
        public Material sharedMaterial => shared;
        public Material[] materials => new[] { material };
    }

    public class Collider : Component { }

    public class MeshFilter : Component
    {
        internal Mesh m;
        public Mesh mesh => m ? m : (m = new Mesh());
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub returns the first enabled camera of any tag, unlike Unity, which returns the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => (Camera)Host.Live().Find(c => c is Camera cam && cam.enabled);
        public float orthographicSize { get; set; } = 5;
        public float aspect => (float)Screen.width / Screen.height;

        Vector3 View(Vector3 p) => new Vector3((p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, (p.y / Screen.height - 0.5f) * 2 * orthographicSize, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * View(position);
        public Ray ScreenPointToRay(Vector3 position)
        {
            var v = View(position); v.z = 0;
            return new Ray(transform.position + transform.rotation * v, transform.rotation * new Vector3(0, 0, 1));
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        internal int oneShots;
        /// <summary>
        /// Play only sets a flag in this stub, and isPlaying stays true until Stop is called,
        /// whereas in Unity it turns false once a clip that does not loop has finished.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { if (clip) oneShots++; }
    }
}
