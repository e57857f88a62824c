// Stand-in for the engine's player loop: component messages found by name, coroutines, Invoke,
// deferred Destroy, scene loading and the frame loop with a fixed step of 1/30 s. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// The fixed step is this frame time of 1/30 s, not Unity's default of 0.02 s.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly HashSet<Component> Awoken = new HashSet<Component>();
        private static readonly HashSet<Component> Started = new HashSet<Component>();
        private static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
        private static List<Component> _deferredAwake;
        private static float _fixedTime;

        /// <summary>Registered by the host: builds the objects of a scene by its name.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        internal static string PendingScene;

        private class InvokeEntry { public MonoBehaviour Owner; public string Method; public float At; public float Repeat; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            RunStarts();
            // Fixed steps follow game time: none while time stands still (timeScale 0).
            for (; _fixedTime + FrameTime <= Time.time + 1e-4f; _fixedTime += FrameTime) RunMessage("FixedUpdate");
            RunMessage("Update");
            TickCoroutines();
            TickInvokes();
            RunMessage("LateUpdate");
            ProcessDestroyQueue(false);
            LoadPendingScene();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of frame time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Application.QuitRequested; i++) Step();
        }

        /// <summary>Destroys every object and clears the engine's state, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToArray()) if (go && go.transform.parent == null) DestroyNow(go);
            Objects.Clear(); Awoken.Clear(); Started.Clear(); PendingStart.Clear(); Coroutines.Clear();
            Invokes.Clear(); DestroyQueue.Clear(); PendingScene = null; _deferredAwake = null; _fixedTime = 0f;
            Time.ResetClock();
            Input.ResetState();
            Application.ResetState();
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.ResetState();
            Analytics.Analytics.ResetState();
        }

        /// <summary>Builds objects as a scene does: their serialized fields are set before Awake runs.</summary>
        public static void Build(Action builder)
        {
            var outer = _deferredAwake;
            var deferred = _deferredAwake = new List<Component>();
            try { builder(); }
            finally { _deferredAwake = outer; }
            foreach (Component c in deferred) if (c && c.gameObject.activeInHierarchy && !Awoken.Contains(c)) Awake(c);
        }

        internal static bool IsAwake(Component c) { return Awoken.Contains(c); }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in req.Types)
                    if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (go.activeInHierarchy) Awake(c);
            return c;
        }

        private static void Awake(Component c)
        {
            if (_deferredAwake != null) { _deferredAwake.Add(c); return; }
            Awoken.Add(c);
            Call(c, "Awake");
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && !c.destroyed) Call(c, "OnEnable");
            if (c is MonoBehaviour mb) PendingStart.Add(mb);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c) continue;
                if (active)
                {
                    if (!Awoken.Contains(c)) Awake(c);
                    else if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
                }
                else if (Awoken.Contains(c))
                {
                    if (c is Behaviour b && b.enabled) Call(c, "OnDisable");
                    if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child && child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in PendingStart.ToArray())
            {
                if (mb.destroyed) { PendingStart.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled || Started.Contains(mb)) continue;
                PendingStart.Remove(mb);
                Started.Add(mb);
                if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
            }
        }

        private static void RunMessage(string message)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && Started.Contains(mb) && mb.isActiveAndEnabled) Call(mb, message);
            }
        }

        /// <summary>Calls a method by name, of any access, as the engine sends its messages; null when there is none.</summary>
        public static object Call(object target, string method, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), method, arg != null);
            if (m == null && arg != null) m = FindMethod(target.GetType(), method, false);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.FullName + ":" + name + ":" + withArg;
            if (Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == (withArg ? 1 : 0) && !mi.IsGenericMethod);
                if (found != null) break;
            }
            return Methods[key] = found;
        }

        #region Coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Routine = routine, Method = routine.GetType().Name };
            int lt = co.Method.IndexOf('<'), gt = co.Method.IndexOf('>');
            if (lt >= 0 && gt > lt) co.Method = co.Method.Substring(lt + 1, gt - lt - 1);
            co.Stack.Push(routine);
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in Coroutines.ToArray())
                if (co.Owner == (object)owner && which(co)) { co.Done = true; Coroutines.Remove(co); }
        }

        private static void Advance(Coroutine co)
        {
            co.Waiting = null;
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.Stack.Clear(); }
                if (!moved)
                {
                    if (co.Stack.Count > 0) co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.Done = true; Coroutines.Remove(co); }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.Stack.Push(nested); continue; }
                if (current is WaitForSeconds wait) co.ResumeAt = Time.time + wait.Seconds;
                co.Waiting = current ?? co;
                co.StepFrame = Time.frameCount;
                return;
            }
        }

        private static void TickCoroutines()
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.Done) continue;
                if (!co.Owner || !co.Owner.gameObject.activeInHierarchy) { co.Done = true; Coroutines.Remove(co); continue; }
                if (co.StepFrame >= Time.frameCount) continue;
                object w = co.Waiting;
                if (w is WaitForSeconds && Time.time < co.ResumeAt) continue;
                if (w is Coroutine other && other != co && !other.Done) continue;
                if (w is AsyncOperation op && !op.isDone) continue;
                Advance(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            Invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return Invokes.Any(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        private static void TickInvokes()
        {
            foreach (InvokeEntry entry in Invokes.ToArray())
            {
                if (!entry.Owner) { Invokes.Remove(entry); continue; }
                if (Time.time < entry.At || !entry.Owner.gameObject.activeInHierarchy) continue;
                if (entry.Repeat > 0) entry.At += entry.Repeat; else Invokes.Remove(entry);
                Call(entry.Owner, entry.Method);
            }
        }
        #endregion

        #region Destroy and Instantiate
        internal static void Destroy(Object obj, float delay)
        {
            if (!obj) return;
            DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroyQueue(bool all)
        {
            foreach (var entry in DestroyQueue.ToArray())
            {
                if (!all && entry.Value > Time.time) continue;
                DestroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Transform t) { DestroyNow(t.gameObject); return; }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                Objects.Remove(go);
                return;
            }
            if (obj is Component comp) { DestroyComponent(comp, comp.gameObject.activeInHierarchy); comp.gameObject.components.Remove(comp); return; }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (!c) return;
            if (Awoken.Contains(c))
            {
                if (active && c is Behaviour b && b.enabled) Call(c, "OnDisable");
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            Awoken.Remove(c); Started.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
        }

        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>();
                GameObject copy = null;
                Build(() =>
                {
                    copy = CloneTree(source, map);
                    copy.name = source.name + "(Clone)";
                    foreach (object c in map.Values) if (c is Component comp && !(c is Transform)) RemapFields(comp, map);
                    if (parent != null) copy.transform.SetParent(parent, false);
                });
                return original is GameObject ? copy : (Object)map[original];
            }
            // A ScriptableObject or other asset is copied shallowly, so lists and arrays in its
            // fields stay shared with the original, unlike Unity's Instantiate, which copies its
            // serialized data.
            var so = (Object)MemberwiseCloneMethod.Invoke(original, null);
            so.destroyed = false;
            return so;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform srt && go.transform is RectTransform drt) { drt.anchoredPosition = srt.anchoredPosition; drt.sizeDelta = srt.sizeDelta; }
            foreach (Component c in source.components)
            {
                if (c is Transform || !c) continue;
                // Each component clone is a shallow copy of every field, private unserialized ones
                // included, unlike Unity, which copies only serialized fields; RemapFields then
                // points references into the copied tree at their copies.
                var clone = (Component)MemberwiseCloneMethod.Invoke(c, null);
                clone.owner = go;
                map[c] = clone;
                go.components.Add(clone);
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            foreach (Component c in go.components) if (!(c is Transform) && go.activeInHierarchy) Awake(c);
            return go;
        }

        private static void RemapFields(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Arrays of references and generic lists get fresh copies, but an array of
                    // value types, such as an int array, is neither, so it stays shared between
                    // the original and the clone, unlike Unity, which copies it.
                    object value = f.GetValue(target);
                    if (value == null) continue;
                    if (map.TryGetValue(value, out object mapped)) f.SetValue(target, mapped);
                    else if (value is Array arr && !f.FieldType.GetElementType().IsValueType)
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++) { object e = copy.GetValue(i); if (e != null && map.TryGetValue(e, out object m)) copy.SetValue(m, i); }
                        f.SetValue(target, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object e in list) copy.Add(e != null && map.TryGetValue(e, out object m) ? m : e);
                        f.SetValue(target, copy);
                    }
                }
            }
        }
        #endregion

        #region Scenes
        private static void LoadPendingScene()
        {
            while (PendingScene != null)
            {
                string name = PendingScene;
                PendingScene = null;
                foreach (GameObject go in Objects.ToArray())
                    if (go && go.transform.parent == null && !go.keep) DestroyNow(go);
                ProcessDestroyQueue(true);
                SceneManagement.SceneManager.SetActive(name);
                if (SceneBuilders.TryGetValue(name, out Action builder)) Build(builder);
                else Debug.LogWarning("Scene '" + name + "' has no builder: it is empty.");
                SceneManagement.SceneManager.RaiseLoaded(name);
            }
        }
        #endregion

        #region Clicks
        /// <summary>Delivers a click on an object as the engine would: uGUI pointer handlers and the Button's onClick
        /// (while the EventSystem is on), OnMouseDown/OnMouseUpAsButton, and the df control's mouse events.</summary>
        public static void Click(GameObject go)
        {
            var es = Object.FindObjectOfType<EventSystems.EventSystem>();
            // The click reaches the given object whatever lies over it and wherever the pointer
            // is: no raycast picks the target, unlike Unity's EventSystem, which sends it to the
            // topmost object hit.
            bool ui = (!es || es.enabled) && IsShown(go, true);
            var data = new EventSystems.PointerEventData(es) { position = Input.mousePosition, pointerPress = go };
            // The df library sends no mouse events to the scripts of a control that takes no input.
            var df = go.GetComponent<dfControl>();
            bool mouse = !df || df.TakesInput;
            foreach (Component c in go.components.ToArray())
            {
                if (!c || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                if (ui && c is EventSystems.IPointerDownHandler down) down.OnPointerDown(data);
                if (ui && c is EventSystems.IPointerUpHandler up) up.OnPointerUp(data);
                if (ui && c is EventSystems.IPointerClickHandler click) click.OnPointerClick(data);
                if (ui && c is UI.Button button && button.IsInteractable()) button.onClick.Invoke();
                if (ui && c is UI.Toggle toggle && toggle.IsInteractable()) toggle.isOn = !toggle.isOn;
                // OnMouse messages go to every active MonoBehaviour on the object with no Collider
                // or raycast needed, unlike Unity, which sends them only when the mouse hits the
                // object's collider.
                if (mouse && c is MonoBehaviour mb && !(c is dfControl)) { Call(mb, "OnMouseDown"); Call(mb, "OnMouseUpAsButton"); Call(mb, "OnMouseUp"); }
                if (c is dfControl control) control.RaiseClick();
            }
        }

        /// <summary>Puts the pointer down on an object and keeps it there (down), or lifts it: the uGUI pointer handlers
        /// (while the EventSystem is on) and the df control's MouseDown or MouseUp.</summary>
        public static void Press(GameObject go, bool down)
        {
            var es = Object.FindObjectOfType<EventSystems.EventSystem>();
            bool ui = (!es || es.enabled) && IsShown(go, true);
            var data = new EventSystems.PointerEventData(es) { position = Input.mousePosition, pointerPress = go };
            foreach (Component c in go.components.ToArray())
            {
                if (!c || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                if (ui && down && c is EventSystems.IPointerDownHandler press) press.OnPointerDown(data);
                if (ui && !down && c is EventSystems.IPointerUpHandler release) release.OnPointerUp(data);
                if (c is dfControl control) control.RaisePress(down);
            }
        }

        /// <summary>Drags a slider to a value: a uGUI Slider (while the EventSystem is on) or a df slider that takes input.</summary>
        public static void Slide(GameObject go, float value)
        {
            var es = Object.FindObjectOfType<EventSystems.EventSystem>();
            var slider = go.GetComponent<UI.Slider>();
            if (slider && slider.isActiveAndEnabled && slider.IsInteractable() && (!es || es.enabled) && IsShown(go, true)) slider.value = value;
            var dfs = go.GetComponent<dfSlider>();
            if (dfs && dfs.TakesInput) dfs.Value = value;
        }

        /// <summary>False under a CanvasGroup that hides its children (alpha 0), or, for clicks, blocks them.</summary>
        public static bool IsShown(GameObject go, bool forClick = false)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var group = t.gameObject.GetComponent<CanvasGroup>();
                // A group at alpha 0 stops clicks here, though in Unity alpha alone does not;
                // ignoreParentGroups is not consulted, so every ancestor's group counts.
                if (group && group.enabled && (group.alpha <= 0f || (forClick && (!group.blocksRaycasts || !group.interactable)))) return false;
            }
            return true;
        }
        #endregion
    }
}
