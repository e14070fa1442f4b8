// Stand-in for UnityEngine's media types (audio, textures, sprites, materials, renderers, particles).
// Nothing is heard or drawn: a clip that starts playing is reported (Engine.Report), an image keeps its size.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        // Not Unity's: makes a clip from WAV bytes (the length from the byte rate and the data size); null
        // when the bytes are not a RIFF file.
        public static AudioClip FromWav(string name, byte[] wav)
        {
            if (wav == null || wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF")
            {
                return null;
            }
            int byteRate = 0, size = 0, at = 12;
            while (at + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, at, 4);
                int chunk = BinaryPrimitives.ReadInt32LittleEndian(wav.AsSpan(at + 4));
                if (id == "fmt " && at + 20 <= wav.Length)
                {
                    byteRate = BinaryPrimitives.ReadInt32LittleEndian(wav.AsSpan(at + 16));
                }
                if (id == "data" || chunk < 0)
                {
                    size = chunk;
                    break;
                }
                at += 8 + chunk + (chunk & 1);
            }
            return new AudioClip { name = name, length = byteRate > 0 ? (float)Math.Max(size, 0) / byteRate : 0f };
        }
    }

    // Plays while the real time since Play is under the clip's length, as sound
    // goes on when the game is paused.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] double startTime;

        public bool isPlaying => playing && !paused && clip != null && Time.unscaledTime - startTime < clip.length;

        public void Play()
        {
            if (Audible(clip))
            {
                playing = true;
                paused = false;
                startTime = Time.unscaledTime;
            }
        }

        public void PlayOneShot(AudioClip clip) => Audible(clip);

        public void Pause() => paused = true;

        public void Stop() => playing = false;

        bool Audible(AudioClip clip)
        {
            if (clip == null)
            {
                return false;
            }
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            Engine.Report("play " + clip.name);
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
        public static float volume = 1f;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) => (this.width, this.height) = (width, height);

        // Reads the size from a PNG's IHDR; false for other data.
        public bool LoadImage(byte[] data)
        {
            // Only the PNG header is read, for the size, and no pixels are decoded; Unity's
            // LoadImage also accepts JPG data and replaces the texture's pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) => (this.width, this.height) = (width, height);

        public void DiscardContents()
        {
        }

        /// <summary>
        /// Does nothing here, whereas Unity's Release frees the texture's hardware resources.
        /// </summary>
        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Only the rect is kept and the sprite has no name; the texture, pivot and
            // pixelsPerUnit are ignored here, unlike Unity.
            return new Sprite { rect = rect };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, whereas Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        List<Burst> bursts = new List<Burst>();

        public EmissionModule emission => new EmissionModule(this);

        public struct Burst
        {
            public int count;
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public Burst GetBurst(int index) => index < system.bursts.Count ? system.bursts[index] : default;

            public void SetBurst(int index, Burst burst)
            {
                while (system.bursts.Count <= index)
                {
                    system.bursts.Add(default);
                }
                system.bursts[index] = burst;
            }
        }
    }
}
