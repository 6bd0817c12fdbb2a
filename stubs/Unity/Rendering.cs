// Stand-in for Unity's rendering assets and components: Texture/Texture2D (holding its pixels),
// Material, Renderer, SpriteRenderer, Sprite, ParticleSystem (emission on/off and rate) and TextAsset.
namespace UnityEngine
{
    /// <summary>
    /// Apply is empty here. In Unity, Texture2D.Apply uploads the pixels set so far to the GPU.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => _pixels[y * width + x];
        public void Apply() { }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        bool _emitting = true;
        float _rate = 10;
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get => _system._emitting; set => _system._emitting = value; }
            /// <summary>
            /// This is a plain float here. Unity's rateOverTime is a MinMaxCurve, which converts to
            /// and from a constant.
            /// </summary>
            public float rateOverTime { get => _system._rate; set => _system._rate = value; }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
