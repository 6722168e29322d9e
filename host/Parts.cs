/*
 * Small builders for the example's scenes: plain objects, world sprites, UI images, labels and
 * buttons. The game's art is missing, so every sprite is a blank placeholder known by its name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Imported through `using static Parts`, so both scene builders call these helpers unqualified.
/// </summary>
public static class Parts
{
    public static GameObject Node(string name, Transform parent, params Type[] types)
    {
        // The types are added as the object is created; a null or empty list leaves only its
        // Transform.
        var go = new GameObject(name, types);
        if (parent != null)
        {
            // Passing false keeps the values set later as local ones; with a null parent the
            // object stays at the root.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    public static SpriteRenderer World(string name, Transform parent, float x, float y, string sprite, int order)
    {
        var renderer = Node(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        renderer.transform.localPosition = new Vector3(x, y);
        // A null name leaves the renderer with no sprite, and PrintScreen skips renderers like
        // that.
        renderer.sprite = sprite == null ? null : Sprite.Named(sprite);
        renderer.sortingOrder = order;
        return renderer;
    }

    public static GameObject Ui(string name, Transform parent, float x, float y, params Type[] types)
    {
        // Putting RectTransform first means every UI object gets one ahead of the caller's types.
        GameObject go = Node(name, parent, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        // Positions are local to the parent, so for canvas children they are pixel offsets from
        // the parent's position.
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    public static Image Picture(string name, Transform parent, float x, float y, string sprite)
    {
        var image = Ui(name, parent, x, y, typeof(Image)).GetComponent<Image>();
        image.sprite = sprite == null ? null : Sprite.Named(sprite);
        return image;
    }

    /// <summary>A text the game fills in itself.</summary>
    public static Text Value(string name, Transform parent, float x, float y)
    {
        return Ui(name, parent, x, y, typeof(Text)).GetComponent<Text>();
    }

    /// <summary>A fixed text in the device's language.</summary>
    public static Text Label(string name, Transform parent, float x, float y, string localizedId)
    {
        Text text = Value(name, parent, x, y);
        text.gameObject.AddComponent<LocalizedText>().localizedID = localizedId;
        return text;
    }

    public static Button Button(string name, Transform parent, float x, float y, UnityAction onClick, string localizedId = null, string sprite = "button")
    {
        var button = Ui(name, parent, x, y, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The sprite defaults to "button", and callers pass null only for the earlier arguments.
        button.image.sprite = Sprite.Named(sprite);
        // A null handler adds no listener, so Program's Click on such a button invokes an empty
        // onClick.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        if (localizedId != null)
        {
            // The label child is always named "Label", the same name DialogPanel gives its own
            // text children.
            Label("Label", button.transform, 0, 0, localizedId);
        }
        return button;
    }

    /// <summary>An option's on/off switch, with the check mark the options dialog looks for.</summary>
    public static Button Switch(string name, Transform parent, float y, string localizedId, bool checkMark = true)
    {
        // The label goes at x -150 and the button at x 250 on the same row; the button starts with
        // the switch_off sprite.
        Label(name + "Label", parent, -150, y, localizedId);
        Button button = Button(name, parent, 250, y, null, null, "switch_off");
        if (checkMark)
        {
            Picture("CheckImage", button.transform, 0, 0, "check");
        }
        return button;
    }

    public static AudioSource Audio(string name, Transform parent, string tag = null)
    {
        var audio = Node(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
        // The clip is looked up by the object's name, not by its tag.
        audio.clip = AudioClip.Named(name);
        if (tag != null)
        {
            audio.gameObject.tag = tag;
        }
        return audio;
    }

    public static T Hidden<T>(T component) where T : Component
    {
        // The object is deactivated and the same component is returned, so the call can wrap a
        // creation inline.
        component.gameObject.SetActive(false);
        return component;
    }

    public static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    public static Sprite Art(string name)
    {
        return Sprite.Named(name);
    }
}
