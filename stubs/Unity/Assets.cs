// Stand-ins for UnityEngine's asset types: Texture, Texture2D (size read from PNG/JPEG headers, EncodeToPNG gives a
// real blank PNG), Sprite, Resources (files under <output>/Resources), and AssetBundle/AssetBundleManifest/Hash128
// (plain stand-ins that hold nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        int w, h;

        internal Texture() { }
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Gives a blank PNG of the texture's size, while Unity encodes the texture's actual
        /// pixels.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return Png.Blank(width, height);
        }

        // Unity gives an 8x8 texture for bytes it cannot decode.
        internal static Texture2D StandInFromBytes(byte[] data)
        {
            int w = 8, h = 8;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BigEndian(data, 16, 4);
                h = BigEndian(data, 20, 4);
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    int marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = BigEndian(data, i + 5, 2);
                        w = BigEndian(data, i + 7, 2);
                        break;
                    }
                    i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            return new Texture2D(w, h);
        }

        static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | data[offset + i];
            return value;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D tex;

        public Texture2D texture { get { return tex; } }

        /// <summary>
        /// The rect and pivot are ignored here, while Unity uses them to cut the sprite from the
        /// texture and set its origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { tex = texture };
        }
    }

    public static class Resources
    {
        static readonly string[] extensions = { ".png", ".jpg", ".jpeg", ".wav" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            foreach (string ext in extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                    return LoadFile(file, typeof(Object));
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<string> files = new List<string>();
            string folder = Path.Combine(Root, path);
            if (Directory.Exists(folder))
                files.AddRange(Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
            foreach (string ext in extensions)
            {
                if (File.Exists(folder + ext))
                    files.Add(folder + ext);
            }
            List<T> assets = new List<T>();
            foreach (string file in files)
            {
                T asset = LoadFile(file, typeof(T)) as T;
                if (asset != null)
                    assets.Add(asset);
            }
            return assets.ToArray();
        }

        /// <summary>
        /// Returns an operation that is already done and frees nothing, while Unity's unloads
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.StandInComplete();
            return op;
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset = null;
            if (ext == ".wav")
            {
                asset = AudioClip.StandInFromWav(File.ReadAllBytes(file));
            }
            else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                Texture2D texture = Texture2D.StandInFromBytes(File.ReadAllBytes(file));
                if (type.IsAssignableFrom(typeof(Sprite)))
                    asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                else
                    asset = texture;
            }
            if (asset == null || !type.IsInstanceOfType(asset))
                return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            if (asset is Sprite)
                ((Sprite)asset).texture.name = asset.name;
            return asset;
        }
    }

    public struct Hash128
    {
    }

    /// <summary>
    /// Every load here gives null or an empty array, and Unload does nothing, while Unity's reads
    /// the assets stored in the bundle.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        internal AssetBundle() { }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public T[] LoadAllAssets<T>() where T : Object { return new T[0]; }
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { return new T[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// <summary>
    /// Every query gives an empty array or a default hash, while Unity's answers from the built
    /// manifest.
    /// </summary>
    public class AssetBundleManifest : Object
    {
        AssetBundleManifest() { }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
        public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
    }
}
