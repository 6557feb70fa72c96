// Stand-in for UnityEngine's Object, GameObject, Component, Transform and MonoBehaviour (headless).
// As in Unity, a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly HashSet<GameObject> manter = new HashSet<GameObject>();
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        static bool Nulo(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Nulo(a) || Nulo(b) ? Nulo(a) && Nulo(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : (o is null && destroyed);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o)
        {
            // Destruction takes effect at once: children first, then components, then the object
            // itself. Unity waits until the end of the current frame, so there the object still
            // reads as alive until then.
            if (Nulo(o)) return;
            if (o is GameObject go)
            {
                foreach (var filho in go.transform.filhos.ToList()) Destroy(filho.gameObject);
                foreach (var c in go.componentes.ToList()) Destroy(c);
                go.destroyed = true;
                go.transform.parent?.filhos.Remove(go.transform);
                Motor.raizes.Remove(go);
                manter.Remove(go);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject?.componentes.Remove(c);
                Motor.Removido(c);
            }
        }

        public static void DontDestroyOnLoad(Object o)
        {
            // A child object is kept by keeping its whole root, whereas Unity accepts only root
            // objects and logs a warning for others.
            var go = o is Component c ? c.gameObject : (GameObject)o;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            manter.Add(go);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Motor.componentes.OfType<T>().FirstOrDefault(c => !c.destroyed && (!(c is Component k) || k.gameObject.activeInHierarchy));
    }

    public class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();
        bool ativo = true;
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            componentes.Add(transform);
            Motor.raizes.Add(this);
        }

        public bool activeSelf => ativo;
        public bool activeInHierarchy => !destroyed && ativo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool valor)
        {
            if (ativo == valor) return;
            ativo = valor;
            if (!Motor.Carregando) Motor.Escrever(Motor.Caminho(this) + (valor ? " [mostra]" : " [esconde]"));
            if (valor) Motor.Ativado(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type tipo)
        {
            var c = (Component)Activator.CreateInstance(tipo);
            c.gameObject = this;
            componentes.Add(c);
            Motor.Adicionado(c);
            return c;
        }

        public T[] GetComponents<T>() => componentes.OfType<T>().ToArray();

        /// <summary>A widget that the scene would hold (Text, Image, RawImage …) is added when missing.</summary>
        public T GetComponent<T>()
        {
            var c = componentes.OfType<T>().FirstOrDefault();
            if (c == null && typeof(IWidget).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract) c = (T)(object)AddComponent(typeof(T));
            return c;
        }

        public T GetComponentInChildren<T>()
        {
            var c = Procurar<T>(this);
            if (c == null && typeof(IWidget).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract) c = (T)(object)AddComponent(typeof(T));
            return c;
        }

        static T Procurar<T>(GameObject go)
        {
            if (!go.activeInHierarchy) return default;
            var c = go.componentes.OfType<T>().FirstOrDefault();
            if (c != null) return c;
            foreach (var f in go.transform.filhos) { c = Procurar<T>(f.gameObject); if (c != null) return c; }
            return default;
        }

        /// <summary>The first active object of that name (or path a/b), roots first.</summary>
        public static GameObject Find(string nome)
        {
            var partes = nome.Split('/');
            var fila = new Queue<GameObject>(Motor.raizes.Where(r => r.activeInHierarchy));
            while (fila.Count > 0)
            {
                var go = fila.Dequeue();
                if (go.name == partes[0])
                {
                    var t = go.transform;
                    for (int i = 1; i < partes.Length && t != null; i++) t = t.filhos.FirstOrDefault(f => f.gameObject.name == partes[i] && f.gameObject.activeInHierarchy);
                    if (t != null) return t.gameObject;
                }
                foreach (var f in go.transform.filhos) if (f.gameObject.activeInHierarchy) fila.Enqueue(f.gameObject);
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) => Todos().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        /// <summary>Every object, or those of one object's tree, parents before children.</summary>
        internal static IEnumerable<GameObject> Todos(GameObject raiz = null)
        {
            var pilha = new Stack<GameObject>(raiz != null ? new[] { raiz } : Motor.raizes.AsEnumerable().Reverse());
            while (pilha.Count > 0)
            {
                var go = pilha.Pop();
                yield return go;
                for (int i = go.transform.filhos.Count - 1; i >= 0; i--) pilha.Push(go.transform.filhos[i].gameObject);
            }
        }
    }

    /// <summary>A widget type: GetComponent adds it when the object lacks it.</summary>
    public interface IWidget { }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> filhos = new List<Transform>();
        Transform pai;
        Vector3 _position;

        /// <summary>As in Unity, a position that is not a number is refused.</summary>
        public Vector3 position
        {
            get => _position;
            set { if (!float.IsNaN(value.x) && !float.IsNaN(value.y) && !float.IsNaN(value.z)) _position = value; }
        }

        public Transform parent
        {
            get => pai;
            set
            {
                pai?.filhos.Remove(this);
                if (pai == null) Motor.raizes.Remove(gameObject);
                pai = value;
                if (pai == null) Motor.raizes.Add(gameObject); else pai.filhos.Add(this);
            }
        }

        public Transform GetChild(int i) => filhos[i];

        /// <summary>A missing child is made, standing for what the scene would hold.</summary>
        public Transform Find(string nome)
        {
            var t = this;
            foreach (var parte in nome.Split('/'))
            {
                var f = t.filhos.FirstOrDefault(x => x.gameObject.name == parte);
                // Unity's Transform.Find returns null when a child is missing, but here the
                // missing child is created.
                if (f == null)
                {
                    f = new GameObject(parte).transform;
                    f.parent = t;
                    f.position = t.position;
                }
                t = f;
            }
            return t;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing this only gates Start and Update in Motor.Quadro. No OnEnable or OnDisable is
        /// sent.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator rotina) => Motor.Iniciar(this, rotina);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
