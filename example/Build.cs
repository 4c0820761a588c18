using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers for building scene objects and prefabs in the host.
/// </summary>
public static class Build
{
    /// <summary>A scene object with the given components, under the parent when one is given.</summary>
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A prefab (template kept out of the scene) with the given components, under the parent when one is given.</summary>
    public static GameObject Prefab(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = Engine.Prefab(name);
        foreach (Type t in components) go.AddComponent(t);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    public static Text Txt(string name, Transform parent = null) { return Add<Text>(name, parent); }

    public static Image Img(string name, Transform parent = null) { return Add<Image>(name, parent); }

    /// <summary>A button whose onClick calls the handler, as a scene wires it.</summary>
    public static Button Btn(string name, UnityAction onClick, Transform parent = null)
    {
        GameObject go = Obj(name, parent, typeof(Image), typeof(Button));
        Button b = go.GetComponent<Button>();
        b.targetGraphic = go.GetComponent<Image>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>An inactive scene object (a panel that the code opens).</summary>
    public static GameObject Panel(string name, Transform parent = null)
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    public static Sprite Sprite(string name) { return new Sprite { name = name }; }

    public static AudioClip Clip(string name) { return new AudioClip { name = name }; }
}
