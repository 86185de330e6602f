// Stand-in for Unity's engine and its bridge to Java, which can't run here: only the members that the
// project's scripts and their host call, doing what Unity does. Engine plays the player's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// The host's side of the stand-in: the frame loop, the platform, and what was printed.
/// </summary>
public static class Engine
{
    // Each printed line is kept too, for tests to read.
    public static readonly List<string> Log = new();
    public static bool QuitRequested { get; internal set; }

    internal static RuntimePlatform platform;
    internal static int activeScene;
    internal static readonly List<GameObject> objects = new();
    // Invoke and InvokeRepeating calls waiting for their time; a rate of 0 fires once.
    internal static readonly List<(MonoBehaviour target, string method, double due, float rate)> invokes = new();
    internal static double time;

    // State is static, so each run starts by destroying what an earlier run left behind.
    public static void Reset(RuntimePlatform platform = RuntimePlatform.Android)
    {
        objects.ToList().ForEach(Object.DestroyImmediate);
        invokes.Clear();
        Log.Clear();
        time = 0;
        activeScene = 0;
        QuitRequested = false;
        Engine.platform = platform;
    }

    // One frame as Unity's player runs it: Start before a behaviour's first Update, then
    // Update, then the Invoke calls that have fallen due.
    public static void Frame(float deltaTime, params KeyCode[] keysDown)
    {
        Time.deltaTime = deltaTime;
        Input.keysDown = keysDown;
        foreach (var behaviour in objects.SelectMany(o => o.components).ToList())
        {
            if (behaviour && !behaviour.started)
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            if (behaviour)
            {
                Send(behaviour, "Update");
            }
        }
        time += deltaTime;
        // Destroyed behaviours lose their pending calls, as in Unity.
        invokes.RemoveAll(i => !i.target);
        foreach (var invocation in invokes.Where(i => i.due <= time + 1e-4).ToList())
        {
            invokes.Remove(invocation);
            if (invocation.rate > 0)
            {
                invokes.Add(invocation with { due = invocation.due + invocation.rate });
            }
            Send(invocation.target, invocation.method);
        }
    }

    internal static void Print(string line)
    {
        Console.WriteLine(line);
        Log.Add(line);
    }

    // Unity calls a script's messages by name, private ones too.
    internal static void Send(object target, string method, params object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        target.GetType().GetMethod(method, flags)?.Invoke(target, args);
    }
}

/// <summary>
/// Base of everything the engine makes. One that was destroyed, or made with new instead of by
/// the engine, counts as null.
/// </summary>
public class Object
{
    internal bool alive;

    public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && obj.alive;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    // A GameObject goes with its components.
    public static void DestroyImmediate(Object obj)
    {
        obj.alive = false;
        if (obj is GameObject gameObject)
        {
            gameObject.components.ForEach(c => c.alive = false);
            Engine.objects.Remove(gameObject);
        }
    }

    public static T FindObjectOfType<T>() where T : Object => Engine.objects.SelectMany(o => o.components)
        .OfType<T>().FirstOrDefault();

    public static void DontDestroyOnLoad(Object target)
    {
        ((GameObject)target).keptOnLoad = true;
    }
}

/// <summary>
/// A named object in the scene, holding its components.
/// </summary>
public sealed class GameObject : Object
{
    public string name;
    internal bool keptOnLoad;
    internal readonly List<MonoBehaviour> components = new();

    public GameObject(string name)
    {
        this.name = name;
        alive = true;
        Engine.objects.Add(this);
    }

    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    // The engine makes the component whatever its constructor's access, and calls Awake at once.
    public T AddComponent<T>() where T : MonoBehaviour
    {
        var component = (T)Activator.CreateInstance(typeof(T), true);
        component.gameObject = this;
        component.alive = true;
        components.Add(component);
        Engine.Send(component, "Awake");
        return component;
    }

    public void SendMessage(string methodName, object value)
    {
        components.ForEach(c => Engine.Send(c, methodName, value));
    }
}

/// <summary>
/// Base of the project's scripts.
/// </summary>
public class MonoBehaviour : Object
{
    public GameObject gameObject { get; internal set; }
    internal bool started;

    public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

    public void InvokeRepeating(string methodName, float time, float repeatRate)
    {
        Engine.invokes.Add((this, methodName, Engine.time + time, repeatRate));
    }
}

public enum RuntimePlatform
{
    WindowsEditor,
    Android
}

public enum KeyCode
{
    Escape
}

/// <summary>
/// The running player.
/// </summary>
public static class Application
{
    public static RuntimePlatform platform => Engine.platform;

    public static void Quit()
    {
        Engine.QuitRequested = true;
        Engine.Print("Application.Quit()");
    }
}

/// <summary>
/// The keys down in this frame.
/// </summary>
public static class Input
{
    internal static KeyCode[] keysDown = new KeyCode[0];

    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

/// <summary>
/// The frame's time step.
/// </summary>
public static class Time
{
    public static float deltaTime { get; internal set; }
}

/// <summary>
/// The console log.
/// </summary>
public static class Debug
{
    public static void Log(object message) => Engine.Print(message.ToString());
}

public delegate void AndroidJavaRunnable();

/// <summary>
/// A handle on a Java object, reached by method and field name.
/// </summary>
public class AndroidJavaObject : IDisposable
{
    readonly Type type;
    readonly object target;

    internal AndroidJavaObject(Type type, object target)
    {
        this.type = type;
        this.target = target;
    }

    public void Call(string methodName, params object[] args) => Invoke(methodName, target, args);

    public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
    {
        return Wrap<ReturnType>(Invoke(methodName, null, args));
    }

    public FieldType GetStatic<FieldType>(string fieldName)
    {
        var field = type.GetField(fieldName);
        return Wrap<FieldType>(field.GetValue(null));
    }

    public void Dispose() { }

    // As in JNI, a handle passed as an argument arrives as the object it wraps.
    object Invoke(string methodName, object self, object[] args)
    {
        var method = type.GetMethods().FirstOrDefault(m => m.Name == methodName
            && m.IsStatic == (self == null) && m.GetParameters().Length == args.Length);
        return method.Invoke(self, args.Select(a => a is AndroidJavaObject o ? o.target : a).ToArray());
    }

    static T Wrap<T>(object value)
    {
        return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value.GetType(), value) : (T)value;
    }
}

/// <summary>
/// A handle on a Java class, for its static members.
/// </summary>
public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(typeof(Engine).Assembly.GetType(className), null) { }
}
