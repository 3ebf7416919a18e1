// Stand-in for Unity's engine modules (UnityEngine): time, logging, input, cursor, cameras, animation,
// materials and renderers, a plain physics with flat ground at y = 0, and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
public static class Time {
	public static float deltaTime { get; internal set; }
	public static float time { get; internal set; }
	public static float timeScale { get; set; } = 1f;
}

public static class Debug {
	static string Text(object message) => message is Exception e ? $"{e.GetType().FullName}: {e.Message}" : message?.ToString() ?? "Null";
	public static void Log(object message) => EngineHost.Write(Text(message));
	public static void LogWarning(object message) => EngineHost.Write("Warning: " + Text(message));
	public static void LogError(object message) => EngineHost.Write("Error: " + Text(message));
	public static void LogException(Exception exception) {
		EngineHost.ExceptionCount++;
		// Only the first stack trace line is written, and each call is counted in
		// EngineHost.ExceptionCount, while Unity's console keeps the whole trace.
		EngineHost.Write($"Exception: {Text(exception)} {exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
	}
}

public enum KeyCode { None, I }
public static class Input {
	public static float GetAxis(string axisName) => EngineHost.axes.GetValueOrDefault(axisName);
	public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
}
public enum CursorLockMode { None, Locked }
public static class Cursor {
	public static CursorLockMode lockState { get; set; }
	public static bool visible { get; set; } = true;
}
public static class Application { public static void Quit() => EngineHost.QuitRequested = true; }

public class ScriptableObject : Object { }
public class Texture2D : Object { }
public class Sprite : Object { }
public class Avatar : Object { }
public class Camera : Behaviour {
	public static Camera main => EngineHost.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
}
public class AudioListener : Behaviour { }

public class Animator : Behaviour {
	public Avatar avatar;
	public float speed = 1f;
	public bool applyRootMotion;
	readonly Dictionary<string, float> floats = [];
	readonly Dictionary<string, bool> bools = [];
	public void SetFloat(string name, float value) => floats[name] = value;
	public float GetFloat(string name) => floats.GetValueOrDefault(name);
	public void SetBool(string name, bool value) => bools[name] = value;
}

public class Material : Object {
	readonly Dictionary<string, float> floats = [];
	readonly Dictionary<string, Vector4> vectors = [];
	public Material(string name) => this.name = name;
	public Material(Material source) : this(source.name + " (Instance)") {
		foreach (var p in source.floats) floats[p.Key] = p.Value;
		foreach (var p in source.vectors) vectors[p.Key] = p.Value;
	}
	public void SetFloat(string name, float value) => floats[name] = value;
	public float GetFloat(string name) => floats.GetValueOrDefault(name);
	public void SetVector(string name, Vector4 value) => vectors[name] = value;
	public Vector4 GetVector(string name) => vectors.GetValueOrDefault(name);
	// The name and every value set, for the host's show command.
	public override string ToString() => $"{name} {{{string.Join(", ", floats.Select(p => $"{p.Key} = {p.Value:F2}").Concat(vectors.Select(p => $"{p.Key} = {p.Value}")))}}}";
}

public class Renderer : Component {
	public Material[] sharedMaterials = [];
	bool instanced;
	// The renderer's own copies, made on first use, as Unity does.
	public Material[] materials {
		get {
			if (!instanced) { sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray(); instanced = true; }
			return sharedMaterials.ToArray();
		}
	}
	public Material material => materials.FirstOrDefault();
}
public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }

public enum ForceMode { Force }
public class Rigidbody : Component {
	public float mass = 1f;
	public Vector3 velocity;
	/// <summary>
	/// Velocity changes at once by force / mass × deltaTime and mode is ignored, while Unity
	/// applies the force in its next physics step.
	/// </summary>
	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += force / mass * Time.deltaTime;
}

public class Collider : Component { }
[Flags] public enum CollisionFlags { None = 0, Sides = 1, Below = 4 }
public class CharacterController : Collider {
	public CollisionFlags collisionFlags { get; private set; }
	// Flat ground at y = 0: a move stops there.
	public CollisionFlags Move(Vector3 motion) {
		Vector3 p = transform.position + motion;
		collisionFlags = p.y <= 0f ? CollisionFlags.Below : CollisionFlags.None;
		p.y = Math.Max(p.y, 0f);
		transform.position = p;
		return collisionFlags;
	}
}
public class ControllerColliderHit {
	public ControllerColliderHit(CharacterController controller, Collider collider) => this.collider = collider;
	public Collider collider { get; }
	public GameObject gameObject => collider.gameObject;
}

public struct LayerMask {
	[SerializeField] private int m_Mask;
	public static implicit operator int(LayerMask mask) => mask.m_Mask;
}
public static class Physics {
	/// <summary>
	/// Only tests whether the sphere reaches the ground at y = 0 and ignores layerMask, while
	/// Unity's CheckSphere tests against colliders in the masked layers.
	/// </summary>
	public static bool CheckSphere(Vector3 position, float radius, int layerMask) => position.y - radius <= 0f;
}
}

namespace UnityEngine.SceneManagement {
public enum LoadSceneMode { Single }
public struct Scene { public string name { get; internal set; } }
public static class SceneManager {
	public static void LoadScene(string sceneName) => EngineHost.nextScene = sceneName;
	public static Scene GetActiveScene() => new() { name = EngineHost.ActiveScene };
}
}
