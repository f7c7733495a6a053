// Stand-in for the Unity engine's object model (not the real engine): Object, GameObject, Component,
// Behaviour, MonoBehaviour and Transform, with only the members the project calls. Engine.cs runs them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal int id = ++Engine.lastId;
    private string _name;
    public virtual string name { get => _name; set => _name = value; }

    public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var copy = Engine.Clone(original, null);
        var transform = Engine.GameObjectOf(copy).transform;
        transform.position = position;
        transform.rotation = rotation;
        return copy;
    }

    /// <summary>
    /// Takes effect at once in this stub, while Unity destroys the object after the current Update
    /// loop.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is Component component) component.gameObject.components.Remove(component);
        else ((GameObject)obj).Destroy();
    }

    /// <summary>Keeps the whole hierarchy of the target across scene loads.</summary>
    public static void DontDestroyOnLoad(Object target)
    {
        // Walks up to the root and keeps that, while Unity only warns and keeps nothing when the
        // target is not a root object.
        var transform = Engine.GameObjectOf(target).transform;
        while (transform.parent != null) transform = transform.parent;
        transform.gameObject.keep = true;
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    public static T[] FindObjectsOfType<T>() where T : Object =>
        Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool keep, inScene = true, destroyed;
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new() => (T)new T().Attach(this);

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    /// <summary>
    /// Also returns components on inactive children, while Unity's default skips inactive objects.
    /// </summary>
    public T[] GetComponentsInChildren<T>() =>
        components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    internal void Destroy()
    {
        transform.SetParent(null);
        foreach (var o in GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToList())
        {
            o.destroyed = true;
            o.inScene = false;
            Engine.objects.Remove(o);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; private set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

    internal Component Attach(GameObject owner)
    {
        gameObject = owner;
        owner.components.Add(this);
        if (this is MonoBehaviour behaviour) Engine.toAwake.Add(behaviour);
        return this;
    }

    internal Component CopyTo(GameObject owner)
    {
        var copy = (Component)MemberwiseClone();
        copy.id = ++Engine.lastId;
        return copy.Attach(owner);
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
    public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    /// <summary>Runs the routine up to its first yield now, then once a frame while this object is active.</summary>
    public void StartCoroutine(IEnumerator routine)
    {
        // The method returns nothing here, unlike Unity's StartCoroutine, which returns a
        // Coroutine handle.
        var running = new Engine.Routine { Owner = this, Steps = routine };
        Engine.routines.Add(running);
        running.Next();
    }
}

/// <summary>Positions are world positions; moving a transform moves its children with it.</summary>
public class Transform : Component
{
    private Vector3 _position;
    internal readonly List<Transform> children = new List<Transform>();
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1f, 1f, 1f);
    public Transform parent { get; private set; }

    public Vector3 position
    {
        get => _position;
        set
        {
            var delta = value - _position;
            foreach (var t in GetComponentsInChildren<Transform>()) t._position += delta;
        }
    }

    public void SetParent(Transform newParent)
    {
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
    }
}
