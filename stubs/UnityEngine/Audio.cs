// Stands in for the Unity engine: audio clips and sources (a line on standard output stands in for
// the speaker), WWW downloads, and asset bundles (a zip of WAV files).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Keeps only the name and a length of lengthSamples over frequency, with no sample
            // data, and ignores channels and stream. Unity's clip holds the samples.
            return new AudioClip(name, (float)lengthSamples / frequency);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        double end;

        public bool isPlaying { get { return playing && clip != null && (loop || Time.now < end); } }

        public void Play() { PlayDelayed(0); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true;
            end = Time.now + delay + clip.length;
            Console.WriteLine("[audio] " + gameObject.name + " plays " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop() { playing = false; }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public byte[] bytes = new byte[0];
        public string error;

        // Game time never waits for the network: the download is over when the constructor returns.
        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(new Uri(url.Split('?')[0]).LocalPath);
                    return;
                }
                var response = http.GetAsync(url).Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                else bytes = response.Content.ReadAsByteArrayAsync().Result;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        /// <summary>
        /// Always true and 1 here, since the constructor has already finished; Unity's WWW
        /// downloads in the background and reports progress meanwhile.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1; } }
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path) { return LoadFromMemory(File.ReadAllBytes(path)); }

        /// <summary>
        /// Reads a zip of WAV files into clips, unlike Unity, which reads only its own asset bundle
        /// format.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            using (var zip = new ZipArchive(new MemoryStream(binary)))
                foreach (var entry in zip.Entries)
                {
                    var data = new MemoryStream();
                    using (var s = entry.Open()) s.CopyTo(data);
                    bundle.assets.Add(new AudioClip(Path.GetFileNameWithoutExtension(entry.Name), WavLength(data.ToArray())));
                }
            return bundle;
        }

        // Seconds of sound: the data chunk's size over the byte rate of the fmt chunk.
        static float WavLength(byte[] wav)
        {
            int rate = 1;
            for (int pos = 12; pos + 8 <= wav.Length; pos += 8 + BitConverter.ToInt32(wav, pos + 4))
            {
                string id = Encoding.ASCII.GetString(wav, pos, 4);
                if (id == "fmt ") rate = BitConverter.ToInt32(wav, pos + 16);
                if (id == "data") return (float)BitConverter.ToInt32(wav, pos + 4) / rate;
            }
            return 0;
        }

        public T[] LoadAllAssets<T>() where T : Object { return assets.OfType<T>().ToArray(); }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
