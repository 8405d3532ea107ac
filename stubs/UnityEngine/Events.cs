// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents holding runtime listeners and the
// persistent calls that a scene wires (serialised, so Instantiate copies them, pointed at the clones).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A call wired in the scene: a public method of the target, with a fixed argument or the event's own.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public Object objectArgument;
        public string stringArgument;

        internal void Invoke(object eventArgument)
        {
            if (target == null) return;
            var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == methodName
                && x.GetParameters().Length == (hasArgument || eventArgument != null ? 1 : 0)) ?? target.GetType().GetMethod(methodName, Type.EmptyTypes);
            var ps = m.GetParameters();
            object arg = ps.Length == 0 ? null : !hasArgument ? eventArgument : objectArgument != null ? objectArgument
                : ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, stringArgument, true)
                : Convert.ChangeType(stringArgument, ps[0].ParameterType, CultureInfo.InvariantCulture);
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, ps.Length == 0 ? null : new[] { arg }, null);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> listeners = new();
        [SerializeField] internal List<PersistentCall> persistentCalls = new();
        public void RemoveAllListeners() => listeners.Clear();
        internal void InvokePersistent(object argument) { foreach (var c in persistentCalls.ToArray()) c.Invoke(argument); }
    }

    // Listeners run in the order they were added; one added or removed during Invoke takes effect next time.
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { InvokePersistent(null); foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}
