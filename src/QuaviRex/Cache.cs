/*
 * Keeps one shared, lazily created store of downloaded textures and audio clips, each keyed by its
 * URL string. The setters only add a URL that is absent, so the first object stored for a URL
 * stays. The getters return null when the URL was never stored. Nothing here removes entries, so
 * they last as long as the instance does.
 */
using System.Collections.Generic;
using UnityEngine;


namespace QuaviRex
{
    public class Cache
    {
        static Cache instance;

        private Dictionary<string, Texture2D> textureList;
        private Dictionary<string, AudioClip> audioClipList;

        public Cache()
        {
            textureList = new Dictionary<string, Texture2D>();
            audioClipList = new Dictionary<string, AudioClip>();
        }

        public static Cache Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Cache();
                }

                return instance;
            }
        }

        public void SetTexture(string url, Texture2D texture)
        {
            // A second store for the same URL is ignored, not overwritten.
            if (!textureList.ContainsKey(url))
            {
                textureList.Add(url, texture);
            }
        }

        public void SetAudioClip(string url, AudioClip audioClip)
        {
            if (!audioClipList.ContainsKey(url))
            {
                audioClipList.Add(url, audioClip);
            }
        }

        public Texture2D GetTexture(string url)
        {
            if (textureList.ContainsKey(url))
            {
                return textureList[url];
            }

            return null;
        }

        public AudioClip GetAudioClip(string url)
        {
            if (audioClipList.ContainsKey(url))
            {
                return audioClipList[url];
            }

            return null;
        }
    }

}
