// Stand-in for Unity's UnityEngine core, which is not here: objects, the GameObject/Transform hierarchy,
// Instantiate and a deferred Destroy, the MonoBehaviour lifecycle, coroutines, and the few value types and
// helpers the scripts call. Host is not Unity API: it plays the player loop and the scene loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destruido;

        public static bool operator ==(Object a, Object b)
        {
            bool aNulo = a is null || a.destruido, bNulo = b is null || b.destruido;
            return aNulo || bNulo ? aNulo && bNulo : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject origen = original is Component c ? c.gameObject : original as GameObject;
            var mapa = new Dictionary<Object, Object>();
            GameObject copia = origen.Copiar(mapa);
            foreach (var copiado in mapa.Values.OfType<Component>()) Reenlazar(copiado, mapa);
            copia.transform.SetParent(parent);
            if (copia.activeInHierarchy) copia.CambiarActividad(true);
            return (T)mapa[original];
        }

        public static void Destroy(Object obj)
        {
            if (!(obj is null) && !Host.porDestruir.Contains(obj)) Host.porDestruir.Add(obj);
        }

        internal Object Clonar() => (Object)MemberwiseClone();

        // Lo que Unity hace al copiar: los campos que apuntan dentro de la copia apuntan a lo copiado,
        // y eventos y listas serializados son propios de cada copia.
        static void Reenlazar(Component comp, Dictionary<Object, Object> mapa)
        {
            // A copied List keeps its elements as they are, so Objects in it still point into the
            // original hierarchy, unlike Unity, which remaps serialized references inside lists
            // too.
            foreach (FieldInfo f in Host.Campos(comp.GetType(), false))
            {
                object v = f.GetValue(comp);
                if (v is Object o && mapa.TryGetValue(o, out Object nuevo)) f.SetValue(comp, nuevo);
                else if (v is Events.UnityEventBase) f.SetValue(comp, Activator.CreateInstance(v.GetType()));
                else if (v is IList lista && v.GetType().IsGenericType) f.SetValue(comp, Activator.CreateInstance(v.GetType(), lista));
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Agregar(transform);
        }

        void Agregar(Component c)
        {
            c.gameObject = this;
            c.name = name;
            componentes.Add(c);
            if (c is MonoBehaviour m) Host.vivos.Add(m);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type tipo)
        {
            var c = (Component)Activator.CreateInstance(tipo);
            Agregar(c);
            if (activeInHierarchy && c is MonoBehaviour m) m.Activar();
            return c;
        }

        public T GetComponent<T>() => componentes.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool antes = activeInHierarchy;
            activeSelf = value;
            if (antes != activeInHierarchy) CambiarActividad(!antes);
        }

        internal void CambiarActividad(bool activo)
        {
            foreach (var m in componentes.OfType<MonoBehaviour>().ToList())
            {
                if (activo) m.Activar(); else m.Desactivar();
            }
            foreach (var hijo in transform.hijos.ToList())
                if (hijo.gameObject.activeSelf) hijo.gameObject.CambiarActividad(activo);
        }

        internal GameObject Copiar(Dictionary<Object, Object> mapa)
        {
            var copia = new GameObject(name) { activeSelf = activeSelf };
            mapa[this] = copia;
            mapa[transform] = copia.transform;
            foreach (var c in componentes.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, including private unserialized ones, and
                // shares arrays and dictionaries with the original. In Unity only serialized
                // fields carry over, and the rest start from their initializers.
                var nuevo = (Component)c.Clonar();
                if (nuevo is MonoBehaviour m) m.despierto = m.habilitado = m.iniciado = false;
                copia.Agregar(nuevo);
                mapa[c] = nuevo;
            }
            foreach (var hijo in transform.hijos)
                hijo.gameObject.Copiar(mapa).transform.SetParent(copia.transform);
            return copia;
        }

        /// <summary>
        /// OnDestroy is never called, here or when Frame destroys a single component; only
        /// OnDisable runs. Unity calls OnDestroy on each destroyed MonoBehaviour that was awake.
        /// </summary>
        internal void Destruir()
        {
            if (activeInHierarchy) CambiarActividad(false);
            Marcar(this);
            transform.parent?.hijos.Remove(transform);
        }

        static void Marcar(GameObject go)
        {
            go.destruido = true;
            foreach (var c in go.componentes)
            {
                c.destruido = true;
                if (c is MonoBehaviour m) Host.vivos.Remove(m);
            }
            foreach (var hijo in go.transform.hijos) Marcar(hijo.gameObject);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> hijos = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => hijos.Count;
        public Transform GetChild(int index) => hijos[index];

        public void SetParent(Transform nuevoPadre)
        {
            bool antes = gameObject.activeInHierarchy;
            parent?.hijos.Remove(this);
            parent = nuevoPadre;
            nuevoPadre?.hijos.Add(this);
            if (antes != gameObject.activeInHierarchy) gameObject.CambiarActividad(!antes);
        }
    }

    /// <summary>
    /// Has no enabled property, unlike Unity's Behaviour: a MonoBehaviour here is enabled only
    /// through its GameObject's activity.
    /// </summary>
    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool despierto, habilitado, iniciado;

        internal void Activar()
        {
            if (!despierto) { despierto = true; Llamar("Awake"); }
            if (!habilitado && !destruido) { habilitado = true; Llamar("OnEnable"); }
        }

        internal void Desactivar()
        {
            if (habilitado) { habilitado = false; Llamar("OnDisable"); }
        }

        /// <summary>
        /// A message written as an IEnumerator coroutine, such as Start, is only invoked here, so
        /// its body never runs; Unity starts such a method as a coroutine.
        /// </summary>
        internal void Llamar(string metodo)
        {
            MethodInfo m = GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
        }

        /// <summary>
        /// Starts even on an inactive GameObject and keeps running after deactivation; it stops
        /// only once the owner is destroyed. Unity refuses to start a coroutine on an inactive
        /// object and stops all of them on deactivation.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { rutina = routine, dueño = this };
            Host.Avanzar(c);
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type tipo)
        {
            var so = (ScriptableObject)Activator.CreateInstance(tipo);
            so.name = tipo.Name;
            return so;
        }
    }

    public class YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator rutina;
        internal MonoBehaviour dueño;
        internal object espera;
        internal int frame;
        /// <summary>
        /// Any yielded value other than an AsyncOperation resumes on the next frame. Yielding
        /// another Coroutine therefore does not wait for that coroutine to end, as it would in
        /// Unity.
        /// </summary>
        internal bool Lista => espera is AsyncOperation op ? op.isDone : Host.frame > frame;
    }

    /// <summary>Stand-in of the host: the player loop and the scene loader (not Unity API).</summary>
    public static class Host
    {
        internal static readonly List<MonoBehaviour> vivos = new List<MonoBehaviour>();
        internal static readonly List<Object> porDestruir = new List<Object>();
        internal static readonly List<Coroutine> corrutinas = new List<Coroutine>();
        static readonly Dictionary<string, ScriptableObject> assets = new Dictionary<string, ScriptableObject>();
        internal static int frame;

        /// <summary>
        /// Behaviours that have already started don't count as pending. Update therefore runs only
        /// in frames kept going by a Start, coroutine, Destroy or key press, not every frame as in
        /// Unity.
        /// </summary>
        static bool HayPendientes => porDestruir.Count > 0 || corrutinas.Count > 0 || Input.pulsadas.Count > 0
                                     || vivos.Any(m => m.habilitado && !m.iniciado);

        /// <summary>Runs frames until nothing is pending (Starts, coroutine steps, Destroys, key presses).</summary>
        public static void RunLoop(double segundosMaximos = 30)
        {
            var reloj = Stopwatch.StartNew();
            while (HayPendientes && reloj.Elapsed.TotalSeconds < segundosMaximos)
            {
                Frame();
                if (corrutinas.Count > 0 && corrutinas.All(c => !c.Lista)) System.Threading.Thread.Sleep(2);
            }
        }

        static void Frame()
        {
            frame++;
            foreach (var m in vivos.Where(m => m.habilitado && !m.iniciado).ToList())
            {
                m.iniciado = true;
                m.Llamar("Start");
            }
            foreach (var m in vivos.Where(m => m.habilitado && m.iniciado).ToList()) m.Llamar("Update");
            foreach (var c in corrutinas.Where(c => c.Lista).ToList()) Avanzar(c);
            foreach (var o in porDestruir.ToList())
            {
                if (o is GameObject go) go.Destruir();
                else if (o is Component comp)
                {
                    if (comp is MonoBehaviour m) { m.Desactivar(); vivos.Remove(m); }
                    comp.gameObject.componentes.Remove(comp);
                    comp.destruido = true;
                }
                else o.destruido = true;
                porDestruir.Remove(o);
            }
            Input.pulsadas.Clear();
        }

        internal static void Avanzar(Coroutine c)
        {
            bool sigue = false;
            try { sigue = c.dueño != null && c.rutina.MoveNext(); }
            catch (Exception ex) { Debug.LogError(ex); }
            corrutinas.Remove(c);
            if (!sigue) return;
            c.espera = c.rutina.Current;
            c.frame = frame;
            corrutinas.Add(c);
        }

        /// <summary>Starts an empty scene: what was built before is gone, assets too.</summary>
        public static void NewScene()
        {
            foreach (var m in vivos.ToList()) if (m.gameObject != null) m.gameObject.Destruir();
            vivos.Clear(); porDestruir.Clear(); corrutinas.Clear(); assets.Clear(); Input.pulsadas.Clear();
        }

        /// <summary>
        /// What loading a scene does for a GameObject holding T: each empty serialized field of a Unity type
        /// gets an object (a component on a new child GameObject, filled the same way; a ScriptableObject is an
        /// asset shared by field name). The GameObject starts inactive: the caller activates it when wired.
        /// </summary>
        public static T LoadScene<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name) { activeSelf = false };
            var comp = go.AddComponent<T>();
            Llenar(comp, new List<Type>());
            return comp;
        }

        static void Llenar(Component comp, List<Type> envolventes)
        {
            envolventes = envolventes.Append(comp.GetType()).ToList();
            foreach (FieldInfo f in Campos(comp.GetType(), true))
            {
                Type tipo = f.FieldType;
                if (typeof(Events.UnityEventBase).IsAssignableFrom(tipo) && f.GetValue(comp) == null)
                    f.SetValue(comp, Activator.CreateInstance(tipo));
                if (!typeof(Object).IsAssignableFrom(tipo) || f.GetValue(comp) is Object o && o != null
                    || envolventes.Any(e => tipo.IsAssignableFrom(e))) continue;
                if (typeof(ScriptableObject).IsAssignableFrom(tipo))
                {
                    string clave = f.Name + ":" + tipo.FullName;
                    if (!assets.TryGetValue(clave, out ScriptableObject asset))
                    {
                        assets[clave] = asset = ScriptableObject.CreateInstance(tipo);
                        asset.name = f.Name;
                    }
                    f.SetValue(comp, asset);
                }
                else if (tipo == typeof(GameObject) || typeof(Component).IsAssignableFrom(tipo))
                {
                    var hijo = new GameObject(f.Name);
                    hijo.transform.SetParent(comp.transform);
                    if (tipo == typeof(GameObject)) { f.SetValue(comp, hijo); continue; }
                    Component nuevo = tipo == typeof(Transform) ? hijo.transform : hijo.AddComponent(tipo);
                    Llenar(nuevo, envolventes);
                    f.SetValue(comp, nuevo);
                }
            }
        }

        /// <summary>The fields Unity serializes (public or [SerializeField]), or all the instance fields.</summary>
        public static IEnumerable<FieldInfo> Campos(Type tipo, bool soloSerializados)
        {
            for (; tipo != null && tipo != typeof(Object); tipo = tipo.BaseType)
                foreach (FieldInfo f in tipo.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!soloSerializados || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        yield return f;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public bool Equals(Vector2Int o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is Vector2Int v && Equals(v);
        public override int GetHashCode() => x * 73856093 ^ y * 19349663;
        public static bool operator ==(Vector2Int a, Vector2Int b) => a.Equals(b);
        public static bool operator !=(Vector2Int a, Vector2Int b) => !a.Equals(b);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        /// <summary>
        /// Trims trailing zeros, so white prints as RGBA(1, 1, 1, 1), where Unity gives three
        /// decimals for each channel.
        /// </summary>
        public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
    }

    public class AudioClip : Object { }

    public static class Mathf
    {
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Time
    {
        static readonly Stopwatch inicio = Stopwatch.StartNew();
        /// <summary>
        /// Read live from a clock started on first use of Time, so it changes between calls within
        /// one frame and ignores any time scale. Unity's Time.time holds the frame's start time.
        /// </summary>
        public static float time => (float)inicio.Elapsed.TotalSeconds;
    }

    public static class Random
    {
        static readonly System.Random azar = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => azar.Next(minInclusive, maxExclusive);
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string ruta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                Directory.CreateDirectory(ruta);
                return ruta;
            }
        }
        // No hay navegador aquí: se muestra la dirección.
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public enum KeyCode { Tab = 9 }

    /// <summary>Keyboard stand-in: a key pressed with PressKey reads true in GetKeyDown for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pulsadas = new HashSet<KeyCode>();
        public static void PressKey(KeyCode key) => pulsadas.Add(key);
        public static bool GetKeyDown(KeyCode key) => pulsadas.Contains(key);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
