// Stand-in for Unity's object model (UnityEngine): objects, components, life cycle, cloning, transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

public class Object {
	internal bool destroyed;
	public virtual string name { get; set; }
	internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
	public static implicit operator bool(Object o) => Alive(o);
	public static bool operator ==(Object a, Object b) => Alive(a) && Alive(b) ? ReferenceEquals(a, b) : Alive(a) == Alive(b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override string ToString() => $"{name} ({GetType().Name})";
	public static void Destroy(Object obj, float t = 0) => EngineHost.Destroy(obj, t);
	/// <summary>
	/// This stub marks the root of the target's hierarchy as kept, while Unity applies
	/// DontDestroyOnLoad only to root objects and warns when given a child.
	/// </summary>
	public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).transform.root.gameObject.kept = true;
	public static T Instantiate<T>(T original, Transform parent = null) where T : Object {
		GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
		var map = new Dictionary<Object, Object>();
		EngineHost.Build(() => {
			CloneTree(source, parent, map).name = source.name + "(Clone)";
			foreach (var (k, v) in map) if (k is Component c && c is not Transform) CopyFields(c, v, map);
		});
		return (T)map[original];
	}
	static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
		var go = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, activeSelf = source.activeSelf };
		Transform s = source.transform, t = go.transform;
		if (parent != null) t.SetParent(parent, false);
		t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
		if (s is RectTransform rs) ((RectTransform)t).sizeDelta = rs.sizeDelta;
		map[source] = go; map[s] = t;
		foreach (Component c in source.components.ToList()) if (c is not Transform) map[c] = go.AddComponent(c.GetType());
		foreach (Transform child in s) CloneTree(child.gameObject, t, map);
		return go;
	}
	internal static IEnumerable<FieldInfo> SerializedFields(Type type) {
		for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(EngineHost.Declared))
				if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
	}
	static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
		foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
	}
	static object CopyValue(object value, Dictionary<Object, Object> map) {
		Type type = value?.GetType();
		switch (value) {
			case null or string: return value;
			case Object o: return map.TryGetValue(o, out Object m) ? m : o;
			case Array a:
				Array r = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
				return r;
			case IList list when type.IsGenericType:
				IList l = (IList)Activator.CreateInstance(type);
				foreach (object item in list) l.Add(CopyValue(item, map));
				return l;
		}
		if (!type.IsClass || !type.IsDefined(typeof(SerializableAttribute))) return value;
		object copy = Activator.CreateInstance(type);
		CopyFields(value, copy, map);
		return copy;
	}
	public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
	public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
}

public sealed class GameObject : Object {
	internal readonly List<Component> components = [];
	internal bool kept;
	public Transform transform { get; }
	public bool activeSelf { get; internal set; } = true;
	public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public string tag = "Untagged";
	public GameObject(string name, params Type[] components) {
		this.name = name;
		EngineHost.objects.Add(this);
		EngineHost.pending.Add(this);
		Type transformType = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
		transform = (Transform)AddComponent(transformType);
		foreach (Type type in components.Where(t => t != transformType)) AddComponent(type);
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type type) {
		var c = (Component)Activator.CreateInstance(type);
		c.gameObject = this;
		foreach (FieldInfo f in SerializedFields(type))
			if (f.GetValue(c) == null && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute)) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
				f.SetValue(c, Activator.CreateInstance(f.FieldType));
		components.Add(c);
		if (!EngineHost.pending.Contains(this)) EngineHost.pending.Add(this);
		EngineHost.Awaken();
		return c;
	}
	public void SetActive(bool value) {
		if (activeSelf == value) return;
		bool was = activeInHierarchy;
		activeSelf = value;
		if (was == activeInHierarchy) return;
		foreach (GameObject go in SelfAndDescendants().ToList())
			if (value) EngineHost.pending.Add(go);
			else foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) mb.SetEnabledState(false);
		EngineHost.Awaken();
	}
	internal IEnumerable<GameObject> SelfAndDescendants() {
		yield return this;
		foreach (Transform child in transform) foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
	}
	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	public T[] GetComponents<T>() => components.OfType<T>().ToArray();
	public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
	public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
	/// <summary>
	/// This stub also returns components on inactive objects, while Unity's GetComponentInParent
	/// skips inactive ones unless includeInactive is passed.
	/// </summary>
	public T GetComponentInParent<T>() {
		for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
		return default;
	}
	public void SendMessage(string methodName, object value = null) {
		foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList()) EngineHost.Call(mb, methodName, value);
	}
	/// <summary>
	/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
	/// </summary>
	public static GameObject FindGameObjectWithTag(string tag) => EngineHost.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }
	public T GetComponent<T>() => gameObject.GetComponent<T>();
	public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
	public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
	public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
}

public class Behaviour : Component {
	[SerializeField] private bool m_Enabled = true;
	public bool enabled {
		get => m_Enabled;
		set { m_Enabled = value; if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) mb.SetEnabledState(value); }
	}
	public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started, enabledState;
	internal void SetEnabledState(bool value) {
		if (enabledState == value) return;
		enabledState = value;
		EngineHost.Call(this, value ? "OnEnable" : "OnDisable");
	}
	/// <summary>
	/// This stub starts a coroutine even on an inactive object, while Unity refuses and logs an
	/// error.
	/// </summary>
	public Coroutine StartCoroutine(IEnumerator routine) {
		var co = new Coroutine { routine = routine, owner = this, frame = EngineHost.FrameCount };
		EngineHost.coroutines.Add(co);
		co.Advance();
		return co;
	}
}

public sealed class WaitForSeconds(float seconds) { internal readonly float seconds = seconds; }

public sealed class Coroutine {
	internal IEnumerator routine;
	internal MonoBehaviour owner;
	internal float waitUntil;
	internal int frame;
	internal void Advance() {
		// Only WaitForSeconds sets a wait here, so any other yielded value, such as a nested
		// Coroutine or IEnumerator, gets no wait, whereas Unity waits for it to finish.
		try { if (routine.MoveNext()) { waitUntil = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0; return; } }
		catch (Exception e) { Debug.LogException(e); }
		EngineHost.coroutines.Remove(this);
	}
}

public class Transform : Component, IEnumerable {
	internal readonly List<Transform> children = [];
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;
	public Transform parent { get; private set; }
	public Transform root => parent == null ? this : parent.root;
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	/// <summary>
	/// With worldPositionStays this stub keeps only world position and rotation, while Unity also
	/// adjusts the local scale to keep the world scale.
	/// </summary>
	public void SetParent(Transform newParent, bool worldPositionStays = true) {
		Vector3 p = position;
		Quaternion r = rotation;
		parent?.children.Remove(this);
		parent = newParent;
		newParent?.children.Add(this);
		if (worldPositionStays) { position = p; rotation = r; }
	}
	public Vector3 position {
		// Parent scale is ignored here, while Unity's world position also scales the local offset
		// by every parent's scale.
		get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
		set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
	}
	public Quaternion rotation {
		get => parent == null ? localRotation : parent.rotation * localRotation;
		set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
	}
	public Vector3 eulerAngles => rotation.eulerAngles;
	public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
	public Vector3 forward => rotation * Vector3.forward;
	public Vector3 right => rotation * Vector3.right;
	public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
	public void LookAt(Transform target) {
		if (target && target.position != position) rotation = Quaternion.LookRotation(target.position - position);
	}
}

public class RectTransform : Transform { public Vector2 sizeDelta; }
