// Stands in for the Input System package (UnityEngine.InputSystem): PlayerInput and callback contexts.
namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Started = 1, Performed, Canceled }

    public class InputActionMap
    {
        public string name;
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionMap currentActionMap { get; private set; }

        /// <summary>
        /// Any name is accepted and becomes a new map holding only that name; the package looks the
        /// map up in its actions asset.
        /// </summary>
        public void SwitchCurrentActionMap(string mapName)
        {
            currentActionMap = new InputActionMap { name = mapName };
        }
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly InputActionPhase phase;
            private readonly object value;

            public CallbackContext(InputActionPhase phase, object value)
            {
                this.phase = phase;
                this.value = value;
            }

            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public T ReadValue<T>() where T : struct
            {
                return value == null ? default(T) : (T)value;
            }
        }
    }
}
