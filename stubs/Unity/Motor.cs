// Stand-in for the Unity engine's player loop (headless): the scene's objects, Awake/Start/Update,
// coroutines, scene loads and the console lines that take the place of the screen and speakers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Motor
    {
        internal static readonly List<GameObject> raizes = new List<GameObject>();
        internal static readonly List<Component> componentes = new List<Component>();
        static readonly HashSet<Component> acordados = new HashSet<Component>();
        static readonly HashSet<Component> iniciados = new HashSet<Component>();
        static readonly List<Coroutine> rotinas = new List<Coroutine>();
        static readonly Dictionary<string, Action> cenas = new Dictionary<string, Action>();
        static string cenaPendente;
        internal static bool Carregando { get; private set; }

        /// <summary>Each frame, after Start and before Update: the network's messages (Photon's stand-in).</summary>
        public static Action AntesDoUpdate;
        public static bool CenaPendente => cenaPendente != null;
        public static bool Encerrado { get; internal set; }
        public static Action<string> Saida = Console.WriteLine;

        public static void RegistrarCena(string nome, Action construtor) => cenas[nome] = construtor;

        /// <summary>The live components of that type on active objects.</summary>
        public static List<T> Componentes<T>() => componentes.OfType<T>().Where(c => c is Component k && !k.destroyed && k.gameObject.activeInHierarchy).ToList();

        /// <summary>The object of that name: an active one first, else an inactive one.</summary>
        public static GameObject Objeto(string nome) =>
            GameObject.Find(nome) ?? GameObject.Todos().FirstOrDefault(g => g.name == nome);

        static readonly List<object> pendentes = new List<object>();

        /// <summary>A text shows once a frame, with its last value.</summary>
        internal static void Mudou(UI.Graphic g) { lock (pendentes) pendentes.Add(g); }

        internal static void CarregarCena(string nome) => cenaPendente = nome;

        /// <summary>A line of this frame: the frame's lines come out in order at its end.</summary>
        public static void Escrever(string linha)
        {
            lock (pendentes) pendentes.Add(linha);
        }

        public static void Descarregar()
        {
            lock (pendentes)
            {
                var vistos = new HashSet<UI.Graphic>();
                foreach (var p in pendentes)
                {
                    if (p is string linha) Saida(linha);
                    else if (p is UI.Graphic g && !g.destroyed && vistos.Add(g)) foreach (var l in g.Mostrar()) Saida(l);
                }
                pendentes.Clear();
            }
        }

        public static void Reiniciar()
        {
            raizes.Clear(); componentes.Clear(); acordados.Clear(); iniciados.Clear(); rotinas.Clear(); pendentes.Clear();
            cenas.Clear(); cenaPendente = null; Encerrado = false; AntesDoUpdate = null; Object.manter.Clear();
        }

        internal static void Adicionado(Component c)
        {
            componentes.Add(c);
            if (!Carregando && c.gameObject.activeInHierarchy) Acordar(c);
        }

        internal static void Ativado(GameObject go)
        {
            if (Carregando) return;
            foreach (var g in GameObject.Todos(go).ToList())
                if (g.activeInHierarchy) foreach (var c in g.componentes.ToList()) Acordar(c);
        }

        static void Acordar(Component c)
        {
            if (!acordados.Add(c)) return;
            Chamar(c, "Awake");
        }

        internal static void Removido(Component c)
        {
            componentes.Remove(c);
            // Coroutines stop only when their component is destroyed. In Unity, deactivating the
            // object or disabling the component also stops them, but here they keep running.
            rotinas.RemoveAll(r => r.dono == c);
        }

        /// <summary>
        /// Only Awake, Start and Update are ever called through this method. OnEnable, OnDisable,
        /// OnDestroy, LateUpdate and Unity's other messages never run here.
        /// </summary>
        static void Chamar(Component c, string metodo)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                Proteger(() => m.Invoke(c, null));
                return;
            }
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
        public static void Proteger(Action acao)
        {
            try { acao(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var origem = new System.Diagnostics.StackTrace(e).GetFrames()?.FirstOrDefault(f => f.GetMethod()?.DeclaringType?.Assembly.GetName().Name == "Judo")?.GetMethod();
                Escrever("Exception: " + e.GetType().Name + ": " + e.Message + (origem != null ? " (" + origem.DeclaringType.Name + "." + origem.Name + ")" : ""));
            }
        }

        /// <summary>One frame: a pending scene load, Start, the network, Update, the coroutines.</summary>
        public static void Quadro()
        {
            if (cenaPendente != null)
            {
                var nome = cenaPendente;
                cenaPendente = null;
                foreach (var go in raizes.ToList()) if (!Object.manter.Contains(go)) Object.Destroy(go);
                Carregando = true;
                try { cenas[nome](); }
                finally { Carregando = false; }
                foreach (var c in componentes.ToList()) if (c.gameObject != null && c.gameObject.activeInHierarchy) Acordar(c);
            }
            foreach (var c in componentes.ToList())
                if (c is MonoBehaviour mb && !c.destroyed && acordados.Contains(c) && mb.enabled && c.gameObject.activeInHierarchy && iniciados.Add(c))
                    Chamar(c, "Start");
            AntesDoUpdate?.Invoke();
            foreach (var c in componentes.ToList())
                if (c is MonoBehaviour mb && !c.destroyed && mb.enabled && c.gameObject.activeInHierarchy && acordados.Contains(c))
                {
                    if (iniciados.Add(c)) Chamar(c, "Start");
                    Chamar(c, "Update");
                }
            foreach (var r in rotinas.ToList())
                if (r.Pronta()) Avancar(r);
            Descarregar();
            Time.time += 1f / 30f;
            Input.Limpar();
        }

        internal static Coroutine Iniciar(MonoBehaviour dono, IEnumerator rotina)
        {
            var r = new Coroutine { dono = dono, rotina = rotina };
            rotinas.Add(r);
            Avancar(r);
            return r;
        }

        static void Avancar(Coroutine r)
        {
            bool segue = false;
            Proteger(() => segue = r.rotina.MoveNext());
            if (!segue) rotinas.Remove(r);
        }

        internal static string Caminho(GameObject go)
        {
            var partes = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) partes.Insert(0, t.gameObject.name);
            return string.Join("/", partes);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour dono;
        internal IEnumerator rotina;
        /// <summary>
        /// Any value other than WaitForSeconds or AsyncOperation resumes on the next frame. So
        /// yielding a Coroutine does not wait for that coroutine to finish, as it would in Unity.
        /// </summary>
        internal bool Pronta() => rotina.Current is WaitForSeconds w ? Time.time >= w.ate : !(rotina.Current is AsyncOperation op) || op.isDone;
    }

    /// <summary>Resumes the coroutine once that much game time has passed.</summary>
    public class WaitForSeconds
    {
        internal readonly float ate;
        public WaitForSeconds(float segundos) { ate = Time.time + segundos; }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// The base class has no setter and is always false. A coroutine that yields a plain
        /// AsyncOperation therefore never resumes unless a subclass overrides isDone.
        /// </summary>
        public virtual bool isDone { get; }
    }
}
