// Stand-in for the community SavWav script: writes the clip's samples as a 16-bit PCM WAV file.
// filename gets ".wav" when missing and is taken relative to Application.persistentDataPath (an absolute path stays).
using System;
using System.IO;
using UnityEngine;

public static class SavWav
{
    public static bool Save(string filename, AudioClip clip)
    {
        if (!filename.ToLowerInvariant().EndsWith(".wav"))
            filename += ".wav";
        string path = Path.Combine(Application.persistentDataPath, filename);
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
            Directory.CreateDirectory(folder);

        int channels = Math.Max(1, clip.channels);
        float[] samples = new float[clip.samples * channels];
        clip.GetData(samples, 0);
        int dataBytes = samples.Length * 2;

        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            w.Write(new[] { 'R', 'I', 'F', 'F' });
            w.Write(36 + dataBytes);
            w.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
            w.Write(16);
            w.Write((ushort)1);
            w.Write((ushort)channels);
            w.Write(clip.frequency);
            w.Write(clip.frequency * channels * 2);
            w.Write((ushort)(channels * 2));
            w.Write((ushort)16);
            w.Write(new[] { 'd', 'a', 't', 'a' });
            w.Write(dataBytes);
            foreach (float s in samples)
                w.Write((short)(Math.Max(-1f, Math.Min(1f, s)) * short.MaxValue));
        }
        return true;
    }
}
