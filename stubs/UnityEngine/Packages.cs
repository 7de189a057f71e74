// Stand-in for the Unity engine's packages (not Unity's code): input actions read from the
// project-wide actions file, timeline directors and UnityEvent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static InputActionAsset loaded;

        /// <summary>The project-wide actions, from InputSystem_Actions.inputactions beside the program.</summary>
        public static InputActionAsset actions => loaded ??=
            InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions")));
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputAction> actions = new();

        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            foreach (var map in JsonDocument.Parse(json).RootElement.GetProperty("maps").EnumerateArray())
                foreach (var action in map.GetProperty("actions").EnumerateArray())
                    asset.actions.Add(new InputAction(action.GetProperty("name").GetString()));
            return asset;
        }

        /// <summary>
        /// Only an exact action name matches here, and a miss gives null; Unity's FindAction also
        /// takes a "map/action" path or an action ID and ignores case.
        /// </summary>
        public InputAction FindAction(string actionNameOrId) => actions.FirstOrDefault(a => a.name == actionNameOrId);
    }

    public class InputAction(string name)
    {
        public string name { get; } = name;
        object value;
        public event Action<CallbackContext> performed;
        public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;

        /// <summary>For the host: what a device bound to this action does.</summary>
        public void SetValue<TValue>(TValue newValue) where TValue : struct => value = newValue;
        public void Perform() => performed?.Invoke(new CallbackContext());

        public struct CallbackContext { }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        /// <summary>
        /// Only marks the director as playing; no timeline is evaluated, unlike Unity.
        /// </summary>
        public void Play() => state = PlayState.Playing;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => call());
    }
}
