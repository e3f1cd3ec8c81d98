// A plain stand-in for the Unity engine's own loop; it is not Unity. The host (the example, the
// tests) builds a scene in code, then runs frames with the input it sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<GameObject, float> destroyTimers = new Dictionary<GameObject, float>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        /// <summary>The scripts' static fields as their type initializers left them, read at the first load.</summary>
        static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool playing;
        static long frame;
        static GameObject hovered, pressed;
        static bool dragging;
        static Vector2 lastMouse;

        /// <summary>
        /// A fresh play session: an empty world, the prefs file, a seeded Random, and the static
        /// fields of the scripts' types reset as Unity's domain reload does.
        /// </summary>
        public static void NewScene(Assembly scripts, string prefsFile, int seed)
        {
            objects.Clear();
            coroutines.Clear();
            destroyTimers.Clear();
            touching.Clear();
            Resources.assets.Clear();
            Input.pressed.Clear();
            Input.axes.Clear();
            Input.mouseButton = Input.lastMouseButton = -1;
            Input.mousePosition = Vector3.zero;
            Time.timeScale = 1;
            Time.time = 0;
            PlayerPrefs.Open(prefsFile);
            UnityEngine.Random.InitState(seed);
            playing = false;
            frame = 0;
            hovered = pressed = null;
            dragging = false;

            foreach (var f in scripts.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                if (!initial.ContainsKey(f))
                    initial[f] = f.GetValue(null);
                var value = initial[f];
                // Each session restores the values read at the first NewScene instead of
                // re-running type initializers as a Unity domain reload does. A list that is not
                // an array gets a fresh shallow copy, while arrays and other reference values stay
                // the same objects from session to session.
                f.SetValue(null, value is IList && !(value is Array) ? Activator.CreateInstance(value.GetType(), value) : value);
            }
        }

        /// <summary>Makes the object and its children an asset: outside the scene, only copied.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (var t in Tree(go.transform))
            {
                t.gameObject.prefab = true;
                objects.Remove(t.gameObject);
            }
            return go;
        }

        public static void AddResource(string path, GameObject prefab)
        {
            if (!Resources.assets.TryGetValue(path, out var list))
                Resources.assets[path] = list = new List<Object>();
            list.Add(Prefab(prefab));
        }

        /// <summary>Sets a field by name, private [SerializeField] ones too, as the serializer does.</summary>
        public static void Set(object target, string field, object value)
        {
            // Unlike Unity's serializer, this sets any instance field found along the type chain,
            // whether it is serialized or not. The nearest declaring type wins, and a name found
            // nowhere throws MissingFieldException.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>The scene is loaded: Awake on every active behaviour; Start comes with the first frame.</summary>
        public static void Play()
        {
            playing = true;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList())
                AwakeTree(go);
        }

        public static void Press(string button) => Input.pressed.Add(button);
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;

        /// <summary>The pointer's position and the mouse button held (0 left, 1 right, -1 none).</summary>
        public static void SetMouse(Vector2 position, int button)
        {
            Input.mousePosition = position;
            Input.mouseButton = button;
        }

        public static void Frame(float seconds = 1 / 60f)
        {
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Pointer();
            foreach (var b in Behaviours().Where(b => b.started))
                Send(b, "Update");
            StepCoroutines();
            // Agents move straight at the destination at speed per scaled second, with none of the
            // navmesh, pathfinding, acceleration or turn rate of Unity's agent. For example, speed
            // 3.5 over a 1/60 s frame moves at most about 0.058 units, and facing changes only on
            // a horizontal step above 1e-4.
            foreach (var agent in Live<NavMeshAgent>().Where(a => a.hasPath && a.enabled))
            {
                var t = agent.transform;
                var step = agent.destination - t.position;
                if (step.magnitude > agent.speed * Time.deltaTime)
                    step = step.normalized * agent.speed * Time.deltaTime;
                t.position += step;
                if (new Vector3(step.x, 0, step.z).magnitude > 1e-4f)
                    t.rotation = Quaternion.LookRotation(new Vector3(step.x, 0, step.z));
            }
            if (Time.deltaTime > 0)
                Triggers();
            foreach (var b in Behaviours().Where(b => b.started))
                Send(b, "LateUpdate");
            foreach (var source in Live<AudioSource>().Where(s => s.isPlaying))
                source.time += seconds;

            foreach (var go in destroyTimers.Keys.ToList())
                if ((destroyTimers[go] -= Time.deltaTime) <= 0)
                    destroyTimers[go] = -1;
            foreach (var go in destroyTimers.Where(p => p.Value < 0).Select(p => p.Key).ToList())
            {
                destroyTimers.Remove(go);
                if (!go.destroyed)
                    DestroyNow(go);
            }

            Input.pressed.Clear();
            Input.lastMouseButton = Input.mouseButton;
        }

        static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(t.children.ToList().SelectMany(Tree));

        static IEnumerable<T> Live<T>() where T : Component =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>Each is checked again when its turn comes, as an earlier one may have removed it.</summary>
        static IEnumerable<MonoBehaviour> Behaviours() =>
            Live<MonoBehaviour>().Where(b => b.awoken && b.gameObject.activeInHierarchy && !b.destroyed);

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            if (!messages.TryGetValue((b.GetType(), message), out var method))
                messages[(b.GetType(), message)] = method = b.GetType().GetMethod(message,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    args.Select(a => a.GetType()).ToArray(), null);
            try
            {
                method?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the script's own exception with its stack, so one failing message stops
                // the whole frame, where Unity logs the exception and goes on to the next script.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!playing || go.prefab || !go.activeInHierarchy)
                return;
            foreach (var t in Tree(go.transform).Where(t => t.gameObject.activeInHierarchy))
                foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
        }

        internal static void Destroy(GameObject go, float seconds)
        {
            if (!destroyTimers.TryGetValue(go, out var left) || seconds < left)
                destroyTimers[go] = seconds > 0 ? seconds : -1;
        }

        static void DestroyNow(GameObject go)
        {
            var tree = Tree(go.transform).ToList();
            foreach (var t in tree)
                foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                    Send(b, "OnDestroy");
            foreach (var t in tree)
            {
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            go.transform.parent = null;
        }

        internal static GameObject Clone(GameObject original, Transform parent, (Vector3 position, Quaternion rotation)? place)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original.transform, parent, map).gameObject;
            foreach (var pair in map.ToList())
                CopyFields(pair.Key, pair.Value, map);
            copy.name = original.name + "(Clone)";
            if (place != null)
            {
                copy.transform.position = place.Value.position;
                copy.transform.rotation = place.Value.rotation;
            }
            AwakeTree(copy);
            return copy;
        }

        static Transform CopyTree(Transform original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, original is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.active = original.gameObject.activeSelf;
            go.transform.parent = parent;
            foreach (var c in original.gameObject.components)
            {
                var c2 = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType());
                c2.gameObject = go;
                if (!(c is Transform))
                    go.components.Add(c2);
                map[c] = c2;
            }
            map[original.gameObject] = go;
            foreach (var child in original.children)
                CopyTree(child, go.transform, map);
            return go.transform;
        }

        /// <summary>What Unity serializes: public or [SerializeField] fields of serializable types.</summary>
        static IEnumerable<FieldInfo> Serialized(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialized(from))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Serializable(Type t) =>
            t.IsArray ? Serializable(t.GetElementType())
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serializable(t.GetGenericArguments()[0])
            : t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
              || (t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t));

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var c) ? c : o;
                case string _:
                    return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l)
                        list.Add(CopyValue(item, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
                return value;
            var copy = New(type);
            CopyFields(value, copy, map);
            return copy;
        }

        static object New(Type type) => type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        /// <summary>As Unity's serializer leaves them: no serialized list, array or class field is null.</summary>
        internal static void Fill(object target)
        {
            foreach (var f in Serialized(target).Where(f => f.GetValue(target) == null && f.FieldType != typeof(string)
                && !typeof(Object).IsAssignableFrom(f.FieldType)))
            {
                var value = f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : New(f.FieldType);
                f.SetValue(target, value);
                if (!(value is IList))
                    Fill(value);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            // An inactive or prefab owner's routine is neither run nor scheduled, and no error is
            // given, where Unity logs an error for an inactive object.
            if (owner.gameObject.activeInHierarchy && !owner.gameObject.prefab)
            {
                coroutines.Add(co);
                Resume(co);
            }
            return co;
        }

        static void Resume(Coroutine co)
        {
            co.yieldedFrame = frame;
            if (!co.routine.MoveNext())
            {
                coroutines.Remove(co);
                return;
            }
            co.waitLeft = co.routine.Current switch
            {
                WaitForSeconds w => w.seconds,
                WaitForSecondsRealtime w => w.seconds,
                _ => 0
            };
            if (co.routine.Current is CustomYieldInstruction c && !c.keepWaiting)
                Resume(co);
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (!coroutines.Contains(co) || co.yieldedFrame == frame)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(co);
                    continue;
                }
                bool wait = co.routine.Current switch
                {
                    WaitForSeconds _ => (co.waitLeft -= Time.deltaTime) > 0,
                    WaitForSecondsRealtime _ => (co.waitLeft -= Time.unscaledDeltaTime) > 0,
                    CustomYieldInstruction c => c.keepWaiting,
                    _ => false
                };
                if (!wait)
                    Resume(co);
            }
        }

        /// <summary>Overlapping spheres where one is a trigger: Enter once, then Stay each frame.</summary>
        static void Triggers()
        {
            // Triggers need no Rigidbody here, unlike Unity, and no OnTriggerExit is sent when a
            // pair stops overlapping. A new pair gets OnTriggerEnter and then OnTriggerStay in the
            // same frame, and each pair is tested once, i before j, so touching holds (a, b) in
            // list order.
            var colliders = Live<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || (!a.isTrigger && !b.isTrigger) || a.destroyed || b.destroyed)
                        continue;
                    if (Vector3.Distance(a.transform.position, b.transform.position) >= Reach(a) + Reach(b))
                        continue;
                    now.Add((a, b));
                    foreach (var message in touching.Contains((a, b)) ? new[] { "OnTriggerStay" } : new[] { "OnTriggerEnter", "OnTriggerStay" })
                    {
                        foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                            Send(m, message, b);
                        foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                            Send(m, message, a);
                    }
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static float Reach(Collider c)
        {
            var s = c.transform.lossyScale;
            return c.radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        /// <summary>The EventSystem: the topmost UI handler under the pointer gets the pointer and drag events.</summary>
        static void Pointer()
        {
            Vector2 mouse = Input.mousePosition;
            var data = new PointerEventData();
            // The hit test treats anchoredPosition and sizeDelta as a centred box in screen units
            // and ignores parents, anchors, pivot and canvas scale. The topmost object is the last
            // match in objects, not the one Unity's raycasters would pick.
            var hit = objects.LastOrDefault(o => o.activeInHierarchy && o.transform is RectTransform r
                && o.components.OfType<IEventSystemHandler>().Any()
                && Math.Abs(mouse.x - r.anchoredPosition.x) <= r.sizeDelta.x / 2
                && Math.Abs(mouse.y - r.anchoredPosition.y) <= r.sizeDelta.y / 2);
            if (hit != hovered)
            {
                if (hovered != null)
                    Handle<IPointerExitHandler>(hovered, h => h.OnPointerExit(data));
                hovered = hit;
                if (hit != null)
                    Handle<IPointerEnterHandler>(hit, h => h.OnPointerEnter(data));
            }
            if (Input.mouseButton >= 0 && Input.lastMouseButton < 0 && hit != null)
            {
                pressed = hit;
                Handle<IPointerDownHandler>(hit, h => h.OnPointerDown(data));
            }
            else if (Input.mouseButton >= 0 && pressed != null && mouse != lastMouse)
            {
                if (!dragging)
                    Handle<IBeginDragHandler>(pressed, h => h.OnBeginDrag(data));
                dragging = true;
                Handle<IDragHandler>(pressed, h => h.OnDrag(data));
            }
            else if (Input.mouseButton < 0 && pressed != null)
            {
                if (dragging)
                    Handle<IEndDragHandler>(pressed, h => h.OnEndDrag(data));
                pressed = null;
                dragging = false;
            }
            lastMouse = mouse;
        }

        static void Handle<T>(GameObject go, Action<T> call)
        {
            if (go == null)
                return;
            foreach (var h in go.components.OfType<T>().ToList())
                call(h);
        }
    }
}
