// The host's builders: GameObjects, colliders, UI widgets and blank art.
using UnityEngine;
using UnityEngine.UI;

public static class Make
{
    /// <summary>
    /// Each layer index becomes a one-bit mask in WallMask and MazeMask. For example, layer 8 gives
    /// 1 &lt;&lt; 8 = 256, a mask that matches that layer alone.
    /// </summary>
    public const int WallLayer = 8, MazeLayer = 9;
    public static LayerMask WallMask { get { return 1 << WallLayer; } }
    public static LayerMask MazeMask { get { return 1 << MazeLayer; } }

    /// <summary>A new object under parent, at local position at; under a prefab it is part of the asset.</summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true, Vector3 at = default(Vector3))
    {
        // A new GameObject starts active and at the world origin.
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent);
        // The position is set after SetParent, so `at` is relative to the parent. With no parent
        // it is a world position.
        g.transform.localPosition = at;
        // The object is switched off only after it is placed, so even an inactive object ends up
        // at `at`.
        if (!active) g.SetActive(false);
        return g;
    }
    public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        // Each call makes a GameObject of its own, named `name`, holding just this one component.
        return Go(name, parent, active).AddComponent<T>();
    }
    public static PhotonView View(Component c) { return c.gameObject.AddComponent<PhotonView>(); }

    public static Sprite Art(string name)
    {
        // The blank sprite is a 1×1 texture named after the art it replaces. Its rect covers the
        // whole texture and its pivot is the bottom-left corner.
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
    }
    /// <summary>
    /// A clip of 44100 × 60 samples at 44100 Hz on one channel, which is sixty seconds long.
    /// </summary>
    public static AudioClip Clip(string name) { return AudioClip.Create(name, 44100 * 60, 1, 44100, false); }
    public static MeshRenderer Mesh(Transform parent, string name)
    {
        var r = Add<MeshRenderer>(name, parent);
        // Each renderer gets a new material of its own, named like the renderer.
        r.sharedMaterial = new Material { name = name };
        return r;
    }
    public static void Box(GameObject g, Vector3 center, Vector3 size, bool trigger = false)
    {
        var c = g.AddComponent<BoxCollider>();
        c.center = center; c.size = size; c.isTrigger = trigger;
    }
    public static void Ball(GameObject g, float radius, bool trigger, float y = 0)
    {
        var c = g.AddComponent<SphereCollider>();
        c.center = new Vector3(0, y, 0); c.radius = radius; c.isTrigger = trigger;
    }

    /// <summary>
    /// Txt, Img, Word, Tog and Slide each make one new child object through Add and set its first
    /// value.
    /// </summary>
    public static Text Txt(Transform p, string name, string text = "") { var t = Add<Text>(name, p); t.text = text; return t; }
    public static Image Img(Transform p, string name, bool active = true) { var i = Add<Image>(name, p, active); i.sprite = Art(name); return i; }
    public static Translator Word(Transform p, string text) { var t = Add<Translator>(text, p); t.LastText = text; return t; }
    public static Toggle Tog(Transform p, string name, bool on = false) { var t = Add<Toggle>(name, p); t.isOn = on; return t; }
    public static Slider Slide(Transform p, string name, float value = 0) { var s = Add<Slider>(name, p); s.value = value; return s; }
    public static InputField Field(Transform p, string name, string text = "")
    {
        var f = Add<InputField>(name, p);
        // The field's display text is a child named "Text". It is wired in before the field's text
        // is assigned.
        f.textComponent = Txt(f.transform, "Text", text);
        f.text = text;
        return f;
    }
    public static RectTransform Rect(Transform p, string name)
    {
        // The object is made with a RectTransform from the start, so the cast of its transform
        // holds. Unlike Go, this leaves the position and the active state untouched.
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(p);
        return (RectTransform)g.transform;
    }
}
