// Stand-in for the Unity engine: Camera, renderers, materials and textures (no drawing, only their state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float VerticalFieldOfView = 60f;

        // The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.destroyed || go.isPrefab || go.tag != "MainCamera" || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Component c in go.components)
                    {
                        if (c is Camera camera && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        // A pinhole camera at the transform, looking along its forward axis.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // The field of view is fixed at 60 degrees, unlike Unity, which reads the camera's
            // fieldOfView; the ray here starts at the camera's position, while Unity starts it on
            // the near clip plane.
            float tan = (float)Math.Tan(VerticalFieldOfView * Math.PI / 360.0);
            float aspect = (float)Screen.width / Screen.height;
            float x = (2f * pos.x / Screen.width - 1f) * tan * aspect;
            float y = (2f * pos.y / Screen.height - 1f) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        // Screen pixels in x and y, the depth in front of the camera in z.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float tan = (float)Math.Tan(VerticalFieldOfView * Math.PI / 360.0);
            float aspect = (float)Screen.width / Screen.height;
            float x = (local.x / (depth * tan * aspect) + 1f) * 0.5f * Screen.width;
            float y = (local.y / (depth * tan) + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }

    public class Renderer : Component
    {
        private Material shared;
        private Material own;

        // The original material; reading material does not change it.
        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                own = null;
            }
        }

        // The renderer's own copy of the shared material, made on first read, as in Unity.
        public Material material
        {
            get
            {
                if (ReferenceEquals(own, null) && !ReferenceEquals(shared, null))
                {
                    own = new Material(shared);
                    own.name = shared.name + " (Instance)";
                }
                return own;
            }
            set { own = value; }
        }

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        // A copy starts from what the original shows, and makes its own copy when read.
        internal override void CopyStateFrom(Component original)
        {
            Renderer source = (Renderer)original;
            shared = ReferenceEquals(source.own, null) ? source.shared : source.own;
            shadowCastingMode = source.shadowCastingMode;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (KeyValuePair<string, Texture> pair in source.textures)
            {
                textures[pair.Key] = pair.Value;
            }
        }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        // The stand-in shader has a colour and a main texture, plus whatever texture slots were set.
        public bool HasProperty(string name)
        {
            // In Unity the material's shader decides which properties exist; here only _Color,
            // _MainTex and texture slots that were set count.
            return name == "_Color" || name == "_MainTex" || textures.ContainsKey(name);
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out Texture texture) ? texture : null;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }
    }

    public class Texture : Object
    {
        internal Texture()
        {
        }

        public int width { get; internal set; }

        public int height { get; internal set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("A texture needs a positive size.");
            }
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public TextureFormat format { get; }

        // Row by row from the bottom left, as in Unity.
        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
            {
                throw new ArgumentException("SetPixels needs exactly width * height colours.");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Does nothing, unlike Unity, where Apply uploads changed pixels to the GPU; here
        /// SetPixels already stores them, so GetPixels sees them at once.
        /// </summary>
        public void Apply()
        {
        }
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
