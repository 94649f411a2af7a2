// Stand-in of the Unity engine API: materials, renderers, particles, physics bodies, colliders,
// textures and the screen. Nothing is drawn: the values are kept for the game's code to set and read.
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> properties;

        public Material(string name)
        {
            this.name = name;
            properties = new Dictionary<string, object>();
        }

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Color color
        {
            get => properties.TryGetValue("_Color", out object value) ? (Color)value : default;
            set => SetColor("_Color", value);
        }

        public void SetColor(string propertyName, Color value) => properties[propertyName] = value;

        public void SetFloat(string propertyName, float value) => properties[propertyName] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool instanced;

        /// <summary>The renderer's own copy of its material, made at the first read, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    instanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                instanced = false;
            }
        }
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        float rate;

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Nothing is drawn here, so playing and stopping change nothing.</summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public float rateOverTime
            {
                get => system.rate;
                set => system.rate = value;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    /// <summary>A box at its transform's position, sized by its localScale; see Engine for the trigger checks.</summary>
    public class Collider : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class Canvas : Behaviour
    {
    }

    public static class Screen
    {
        public static int width => 360;
        public static int height => 640;
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        readonly int width;
        readonly int height;
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        /// <summary>Nothing is drawn here, so the screen read is blank (black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            using MemoryStream stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
            return stream.ToArray();
        }
    }
}
