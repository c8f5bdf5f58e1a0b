// Stand-ins for UnityEngine.AudioClip (samples decoded from WAV bytes), AudioSource (plays for the clip's length of
// game time; no sound) and Microphone (records a silent clip of the asked length).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        readonly float[] data;

        internal AudioClip(string name, int samples, int channels, int frequency, float[] data)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
            this.data = data;
        }

        internal int samples { get; private set; }
        internal int channels { get; private set; }
        internal int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        // Fills data with interleaved samples starting at frame offsetSamples, as Unity does.
        internal bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int count = Math.Max(0, Math.Min(data.Length, this.data.Length - start));
            Array.Copy(this.data, start, data, 0, count);
            return true;
        }

        // PCM 8/16/24/32-bit and 32-bit float WAV; anything else gives an empty clip.
        internal static AudioClip StandInFromWav(byte[] wav)
        {
            int channels = 1, frequency = 44100, bits = 16, format = 1, dataStart = -1, dataLength = 0;
            if (wav.Length >= 12 && wav[0] == 'R' && wav[1] == 'I' && wav[2] == 'F' && wav[3] == 'F')
            {
                int i = 12;
                while (i + 8 <= wav.Length)
                {
                    string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                    int size = BitConverter.ToInt32(wav, i + 4);
                    if (id == "fmt " && i + 24 <= wav.Length)
                    {
                        format = BitConverter.ToUInt16(wav, i + 8);
                        channels = Math.Max(1, (int)BitConverter.ToUInt16(wav, i + 10));
                        frequency = BitConverter.ToInt32(wav, i + 12);
                        bits = BitConverter.ToUInt16(wav, i + 22);
                        if (format == 0xFFFE && size >= 40)
                            format = BitConverter.ToUInt16(wav, i + 32);
                    }
                    else if (id == "data")
                    {
                        dataStart = i + 8;
                        dataLength = Math.Min(Math.Max(0, size), wav.Length - dataStart);
                        break;
                    }
                    i += 8 + size + (size & 1);
                }
            }
            int bytesPer = bits / 8;
            if (dataStart < 0 || bytesPer < 1 || bytesPer > 4 || (format != 1 && format != 3))
                return new AudioClip("", 0, channels, frequency, new float[0]);
            float[] samples = new float[dataLength / bytesPer];
            for (int s = 0; s < samples.Length; s++)
            {
                int p = dataStart + s * bytesPer;
                if (format == 3)
                    samples[s] = bytesPer == 4 ? BitConverter.ToSingle(wav, p) : 0f;
                else if (bytesPer == 1)
                    samples[s] = (wav[p] - 128) / 128f;
                else
                {
                    int v = 0;
                    for (int b = bytesPer - 1; b >= 0; b--)
                        v = (v << 8) | wav[p + b];
                    int shift = 32 - bits;
                    samples[s] = (float)((v << shift) >> shift) / (1L << (bits - 1));
                }
            }
            return new AudioClip("", samples.Length / channels, channels, frequency, samples);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float playEnd, oneShotEnd;

        public AudioClip clip { get; set; }

        /// <summary>
        /// No sound plays: this is true only while game time is before the end set by Play or
        /// PlayOneShot, while Unity's follows actual playback.
        /// </summary>
        public bool isPlaying
        {
            get { return (playing && Time.time < playEnd) || Time.time < oneShotEnd; }
        }

        public void Play()
        {
            playing = clip != null;
            playEnd = Time.time + (clip != null ? clip.length : 0f);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// The volumeScale is ignored here, while Unity scales that shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
                oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length);
        }
    }

    public static class Microphone
    {
        /// <summary>
        /// Returns a silent clip and ignores deviceName and loop, while Unity records from the
        /// device into the clip.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            int samples = Math.Max(0, lengthSec * frequency);
            return new AudioClip("Microphone", samples, 1, frequency, new float[samples]);
        }

        /// <summary>
        /// Does nothing here, while Unity stops that device's recording.
        /// </summary>
        public static void End(string deviceName)
        {
        }
    }
}
