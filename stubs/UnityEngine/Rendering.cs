// Stand-in for Unity's animation, camera, sound and texture classes: they keep what is set on them and draw nothing.
using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// The game's trigger names are its state names: SetTrigger(name) moves to state "Base Layer." + name at the
    /// animator's next update, as Unity's does (read in the same frame, the state is still the one before). Of
    /// several triggers set in one frame the first decides the state; lastTrigger is the last one set.
    /// </summary>
    public class Animator : Behaviour
    {
        public string lastTrigger { get; private set; }
        string state, next;
        int frame = -1;

        string State => frame == Time.frameCount ? state : next;

        public void SetTrigger(string name)
        {
            if (frame != Time.frameCount)
                (state, next, frame) = (State, name, Time.frameCount);
            lastTrigger = name;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { fullPathHash = State == null ? 0 : StringToHash("Base Layer." + State) };

        public static int StringToHash(string name) => name.Aggregate(17, (h, c) => h * 31 + c);
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>Linear between keys (sorted by time), flat beyond the first and last.</summary>
        public float Evaluate(float time)
        {
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera active in the scene.</summary>
        public static Camera main => Engine.Active<Camera>().FirstOrDefault();

        public RenderTexture targetTexture { get; set; }

        /// <summary>Screen and world coordinates coincide here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>Pixels are kept bottom row first, as in Unity.</summary>
    public class Texture : Object
    {
        internal Color32[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public int width { get; }
        public int height { get; }
    }

    /// <summary>Nothing draws into it: its pixels stay blank.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }

        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 24);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        /// <summary>Copies from RenderTexture.active (the screen, blank, when none).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    pixels[(destY + y) * width + destX + x] =
                        from != null && sx < from.width && sy < from.height ? from.pixels[sy * from.width + sx] : default;
                }
        }

        /// <summary>Mip level n averages each 2^n by 2^n block.</summary>
        public Color32[] GetPixels32(int miplevel)
        {
            int s = 1 << miplevel, w = Math.Max(1, width >> miplevel), h = Math.Max(1, height >> miplevel);
            var mip = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int r = 0, g = 0, b = 0, a = 0, n = 0;
                    for (int j = y * s; j < Math.Min(height, (y + 1) * s); j++)
                        for (int i = x * s; i < Math.Min(width, (x + 1) * s); i++, n++)
                        {
                            var p = pixels[j * width + i];
                            r += p.r;
                            g += p.g;
                            b += p.b;
                            a += p.a;
                        }
                    mip[y * w + x] = new Color32((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
                }
            return mip;
        }

        public void SetPixels32(Color32[] colors) => colors.CopyTo(pixels, 0);

        public void Apply()
        {
        }

        /// <summary>A real JPEG of the pixels (StbImageWriteSharp), top row first.</summary>
        public byte[] EncodeToJPG(int quality)
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[(height - 1 - y) * width + x];
                    var o = (y * width + x) * 4;
                    data[o] = p.r;
                    data[o + 1] = p.g;
                    data[o + 2] = p.b;
                    data[o + 3] = p.a;
                }
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(data, width, height, ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }

        public Material(Material source)
        {
            mainTexture = source.mainTexture;
        }

        public Texture mainTexture { get; set; }
    }
}
