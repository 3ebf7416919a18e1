// Stand-in for the Unity player loop (not a Unity API): the host registers scenes, runs frames, feeds input
// and calls life-cycle messages; scripts' exceptions are logged and counted, and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public static class EngineHost {
	internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Dictionary<string, Action> scenes = [];
	static readonly Dictionary<(Type, string), MethodInfo> methods = [];
	static readonly List<(float time, Object obj)> timedDestroys = [];
	static readonly List<Object> destroys = [];
	static readonly FrameContext context = new();
	internal static readonly List<GameObject> objects = [], pending = [];
	internal static readonly List<Coroutine> coroutines = [];
	internal static readonly Dictionary<string, float> axes = [];
	internal static readonly HashSet<KeyCode> keysDown = [];
	internal static int building;
	internal static string nextScene;
	internal static event Action Tick, Resetting;
	internal static event Action<string> SceneLoaded;
	public static string ActiveScene { get; private set; } = "";
	public static int FrameCount { get; private set; }
	public static int ExceptionCount { get; internal set; }
	public static bool QuitRequested { get; internal set; }
	public static readonly List<string> Logs = [];
	public static Action<string> Output = Console.WriteLine;
	public static IEnumerable<GameObject> Objects(bool includeInactive = false) => objects.Where(o => includeInactive || o.activeInHierarchy).ToList();
	public static void RegisterScene(string name, Action build) => scenes[name] = build;
	internal static void Write(string line) { Logs.Add(line); Output?.Invoke(line); }
	public static void SetAxis(string axisName, float value) => axes[axisName] = value;
	public static void PressKey(KeyCode key) => keysDown.Add(key);
	public static void Invoke(Action action) {
		SynchronizationContext previous = SynchronizationContext.Current;
		SynchronizationContext.SetSynchronizationContext(context);
		try { action(); }
		catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
		finally { context.Drain(); SynchronizationContext.SetSynchronizationContext(previous); }
	}
	// Builds objects: their Awake runs once all of them have their fields set.
	public static void Build(Action build) {
		building++;
		try { build(); } finally { building--; }
		Awaken();
	}
	public static void Run(float seconds, float step = 0.02f) {
		for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / step)); i++) Step(step);
	}
	public static void Step(float step = 0.02f) => Invoke(() => {
		FrameCount++;
		if (nextScene != null) LoadScene();
		Time.deltaTime = step * Time.timeScale;
		Time.time += Time.deltaTime;
		foreach (MonoBehaviour mb in Behaviours())
			if (mb.awoken && !mb.started && mb.isActiveAndEnabled && Object.Alive(mb)) { mb.started = true; Call(mb, "Start"); }
		// Each frame runs only Start and Update on scripts; unlike Unity's player loop, Step never
		// calls FixedUpdate or LateUpdate.
		foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && Object.Alive(mb)) Call(mb, "Update");
		// Rigidbodies only move by velocity times the frame's delta time, with no gravity, drag,
		// collisions or fixed timestep as in Unity's physics.
		foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.transform.position += rb.velocity * Time.deltaTime;
		foreach (Coroutine co in coroutines.ToList())
			if (!Object.Alive(co.owner) || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
			else if (co.frame != FrameCount && Time.time >= co.waitUntil - 1e-4f) co.Advance();
		Tick?.Invoke();
		context.Drain();
		destroys.AddRange(timedDestroys.Where(d => d.time <= Time.time + 1e-4f).Select(d => d.obj));
		timedDestroys.RemoveAll(d => d.time <= Time.time + 1e-4f);
		foreach (Object obj in destroys.ToList()) DestroyNow(obj);
		destroys.Clear();
		// Key presses and axis values last one frame, so the host must feed them again before each
		// Step to hold an input, whereas Unity reads held device input every frame.
		keysDown.Clear();
		axes.Clear();
	});
	static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
	static void LoadScene() {
		string name = nextScene;
		nextScene = null;
		if (!scenes.TryGetValue(name, out Action build)) {
			Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
			return;
		}
		foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) DestroyNow(root);
		ActiveScene = name;
		Build(build);
		SceneLoaded?.Invoke(name);
	}
	internal static void Destroy(Object obj, float t) {
		if (!Object.Alive(obj)) return;
		if (t > 0) timedDestroys.Add((Time.time + t, obj)); else destroys.Add(obj);
	}
	static void DestroyNow(Object obj) {
		if (!Object.Alive(obj)) return;
		if (obj is GameObject go) {
			foreach (GameObject g in go.SelfAndDescendants().ToList()) {
				foreach (Component c in g.components.ToList()) DestroyComponent(c);
				g.destroyed = true;
				objects.Remove(g);
			}
			go.transform.SetParent(null, false);
		} else if (obj is Component c && c is not Transform) {
			DestroyComponent(c);
			c.gameObject.components.Remove(c);
		}
	}
	static void DestroyComponent(Component c) {
		if (c is MonoBehaviour mb) {
			mb.SetEnabledState(false);
			if (mb.awoken) Call(mb, "OnDestroy");
		}
		c.destroyed = true;
	}
	internal static void Awaken() {
		while (building == 0 && pending.Count > 0) {
			GameObject go = pending[0];
			pending.RemoveAt(0);
			if (!Object.Alive(go) || !go.activeInHierarchy) continue;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) {
				if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
				if (mb.enabled && go.activeInHierarchy && Object.Alive(mb)) mb.SetEnabledState(true);
			}
		}
	}
	// Calls a message as Unity does: the most-derived method of that name, public or not.
	internal static void Call(MonoBehaviour mb, string name, object arg = null) {
		var key = (mb.GetType(), name);
		if (!methods.TryGetValue(key, out MethodInfo method)) {
			for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				method = t.GetMethods(Declared).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			methods[key] = method;
		}
		if (method == null) return;
		try { method.Invoke(mb, method.GetParameters().Length == 0 ? null : [arg]); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}
	public static void Reset() {
		foreach (GameObject go in objects) {
			go.destroyed = true;
			go.components.ForEach(c => c.destroyed = true);
		}
		objects.Clear(); pending.Clear(); coroutines.Clear(); timedDestroys.Clear(); destroys.Clear(); axes.Clear(); keysDown.Clear(); Logs.Clear();
		nextScene = null; ActiveScene = ""; Time.time = 0; Time.timeScale = 1;
		Cursor.lockState = CursorLockMode.None; Cursor.visible = true; ExceptionCount = 0; QuitRequested = false;
		Unity.Services.Core.UnityServices.Reset();
		Unity.Services.Authentication.AuthenticationService.Reset();
		Unity.Services.Lobbies.LobbyService.Reset();
		Unity.Services.Relay.RelayService.Reset();
		Resetting?.Invoke();
	}
	// Runs async continuations and async void failures inside the frame loop.
	sealed class FrameContext : SynchronizationContext {
		readonly Queue<Action> posts = new();
		public override void Post(SendOrPostCallback d, object state) => posts.Enqueue(() => d(state));
		public void Drain() {
			while (posts.Count > 0) {
				Action post = posts.Dequeue();
				try { post(); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
