// Stand-in for UnityEngine's value types and services (headless): vectors, colours, Random, Input,
// Time, Debug, Application, Screen, Physics2D, textures, sprites, audio and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        public override string ToString() => "(" + x + ", " + y + ")";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color green => new Color(0, 1, 0);
        public override bool Equals(object o) => o is Color c && c.r == r && c.g == g && c.b == b && c.a == a;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", r, g, b);
    }

    public static class Random
    {
        static System.Random gerador = new System.Random();
        public static void InitState(int semente) => gerador = new System.Random(semente);
        public static int Range(int min, int max) => max <= min ? min : gerador.Next(min, max);
        /// <summary>
        /// max is never returned here, while Unity's float Range includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)gerador.NextDouble() * (max - min);
    }

    public enum KeyCode { None, Escape, Mouse0 }

    public static class Input
    {
        static readonly HashSet<KeyCode> teclas = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode k) => teclas.Contains(k);
        /// <summary>The host presses a key for one frame.</summary>
        public static void Pressionar(KeyCode k) => teclas.Add(k);
        internal static void Limpar() => teclas.Clear();
    }

    public static class Time
    {
        /// <summary>
        /// Quadro moves this forward by a fixed 1/30 second per frame, not by real elapsed time as
        /// Unity does.
        /// </summary>
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object mensagem) => Motor.Escrever("Log: " + mensagem);
    }

    public static class Application
    {
        public static void Quit()
        {
            Motor.Escrever("Application.Quit");
            Motor.Encerrado = true;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public class Collider2D : Behaviour { }

    /// <summary>
    /// The collider's shape and size are ignored here. Any active collider whose object lies less
    /// than 1 unit from the point on both x and y counts. Unity tests the point against each
    /// collider's geometry.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>The active colliders whose object stands at that point.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 ponto) =>
            Motor.componentes.OfType<Collider2D>().Where(c => c.gameObject.activeInHierarchy &&
                Math.Abs(c.transform.position.x - ponto.x) < 1 && Math.Abs(c.transform.position.y - ponto.y) < 1).ToArray();
    }

    public class RectTransform : Component, IWidget
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Texture : Object { }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int largura, int altura) { name = ""; }
        public Texture2D(int largura, int altura, TextureFormat formato, bool mipmap) : this(largura, altura) { }
        /// <summary>Stands for the image's bytes: its resource path, which LoadImage reads back.</summary>
        public byte[] EncodeToPNG() => Encoding.UTF8.GetBytes(name ?? "");
        public bool LoadImage(byte[] dados) { name = Encoding.UTF8.GetString(dados); return true; }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool _mute;
        public AudioClip clip { get; set; }
        float _volume = 1f;
        public float volume
        {
            get => _volume;
            set { if (_volume != value && loop && clip != null) Motor.Escrever("volume " + clip.name + ": " + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); _volume = value; }
        }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public bool mute
        {
            get => _mute;
            set
            {
                if (_mute != value && isPlaying && clip != null) Motor.Escrever((value ? "som mudo: " : "som: ") + clip.name);
                _mute = value;
            }
        }

        public void Play() => PlayDelayed(0);

        /// <summary>Headless: the clip is announced at once, with its delay.</summary>
        public void PlayDelayed(float atraso)
        {
            if (clip == null) return;
            // A clip that does not loop reads as not playing at once. In Unity it stays playing
            // until the clip ends.
            isPlaying = loop;
            if (!_mute) Motor.Escrever("som: " + clip.name + (atraso > 0 ? " (+" + atraso + "s)" : ""));
        }
    }

    public static class Resources
    {
        public static string Pasta = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>A Sprite from path.png, an AudioClip from path.wav; null when the file is missing.</summary>
        public static T Load<T>(string caminho) where T : Object
        {
            if (typeof(T) == typeof(Sprite) && File.Exists(Path.Combine(Pasta, caminho + ".png")))
                return (T)(Object)new Sprite { name = caminho, texture = new Texture2D(1, 1) { name = caminho } };
            if (typeof(T) == typeof(AudioClip) && File.Exists(Path.Combine(Pasta, caminho + ".wav")))
                return (T)(Object)new AudioClip { name = caminho.Split('/').Last() };
            return null;
        }
    }
}
