// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener, UnityEngine.Audio mixer): clips know their length,
// a playing source runs for the clip's length in game time; no sound is made. Not Unity's code.
using System;
using System.Text;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    // Loaded: a clip whose data is in memory (the state the mod waits for).
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public enum AudioRolloffMode { Linear = 1 }

    public static class AudioListener
    {
        public static bool pause { get; }
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public AudioDataLoadState loadState { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public bool LoadAudioData()
        {
            if (loadState == AudioDataLoadState.Unloaded) loadState = AudioDataLoadState.Loaded;
            return loadState == AudioDataLoadState.Loaded;
        }

        // Reads a file's bytes: WAV from its header (data bytes / block size); MP3 and Ogg estimated from the size at 128/160 kbit/s.
        internal static AudioClip Decode(byte[] b, AudioType type)
        {
            var clip = new AudioClip { name = "", frequency = 44100, loadState = AudioDataLoadState.Failed };
            b ??= new byte[0];
            if (type == AudioType.WAV)
            {
                if (b.Length < 12 || Tag(b, 0) != "RIFF" || Tag(b, 8) != "WAVE") return clip;
                int bloco = 0;
                for (long j = 12; j + 8 <= b.Length;)
                {
                    int i = (int)j;
                    string id = Tag(b, i);
                    long tam = BitConverter.ToUInt32(b, i + 4);
                    if (id == "fmt " && i + 24 <= b.Length)
                    {
                        clip.frequency = (int)BitConverter.ToUInt32(b, i + 12);
                        bloco = BitConverter.ToUInt16(b, i + 20);
                    }
                    else if (id == "data" && bloco > 0)
                    {
                        clip.samples = (int)(Math.Min(tam, b.Length - i - 8) / bloco);
                        clip.loadState = AudioDataLoadState.Loaded;
                        return clip;
                    }
                    j += 8 + tam + (tam & 1);
                }
                return clip;
            }
            bool ogg = type == AudioType.OGGVORBIS;
            bool valido = b.Length >= 4 && (ogg ? Tag(b, 0) == "OggS" : Tag(b, 0).StartsWith("ID3") || (b[0] == 0xFF && (b[1] & 0xE0) == 0xE0));
            if (!valido) return clip;
            clip.samples = (int)(b.Length * 8.0 / (ogg ? 160000 : 128000) * clip.frequency);
            clip.loadState = AudioDataLoadState.Loaded;
            return clip;
        }

        static string Tag(byte[] b, int i) => Encoding.ASCII.GetString(b, i, 4);
    }

    public class AudioSource : Behaviour
    {
        bool _tocando;
        float _inicio;   // game time at which position 0 played

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Posicao => (Time.time - _inicio) * Math.Max(Math.Abs(pitch), 0.0001f);

        public void Play()
        {
            _tocando = clip != null;
            _inicio = Time.time;
        }

        public void Stop() => _tocando = false;

        public bool isPlaying => _tocando && clip && enabled && gameObject && gameObject.activeInHierarchy && (loop || Posicao < clip.length);

        // Position in the clip in seconds.
        public float time
        {
            get
            {
                if (!_tocando || !clip || clip.length <= 0f) return 0f;
                return loop ? Posicao % clip.length : Math.Min(Posicao, clip.length);
            }
        }

        // Setting it moves the playback point (the mod only sets it).
        public int timeSamples
        {
            set { if (clip && clip.frequency > 0) _inicio = Time.time - value / (float)clip.frequency / Math.Max(Math.Abs(pitch), 0.0001f); }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    // A mixer without groups.
    public class AudioMixer : Object
    {
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new AudioMixerGroup[0];
    }
}
