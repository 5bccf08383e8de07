// Stand-in for UnityEngine objects (Unity engine): Object, GameObject, Component, Transform, MonoBehaviour, coroutines, camera, audio, textures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    string m_Name;
    public virtual string name { get => m_Name; set => m_Name = value; }
    static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => $"{name} ({GetType().FullName})";

    public static void Destroy(Object o, float t = 0f) => Host.Destroy(o, t);
    public static void DontDestroyOnLoad(Object o) => ((o as Component)?.go ?? (GameObject)o).transform.root.gameObject.ddol = true;
    public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, false, null, default);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object => (T)Host.Clone(original, parent, worldPositionStays, null, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => (T)Host.Clone(original, parent, true, position, rotation);
    public static T FindObjectOfType<T>() where T : Object => (T)(Object)Host.ActiveComponents(typeof(T)).FirstOrDefault();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new List<Component>();
    internal bool activeSelf_ = true, ddol;
    public string tag = "Untagged";
    public Transform transform { get; }
    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        // Each object gets a RectTransform here, so rect, sizeDelta and pivot exist on every
        // object, whereas in Unity a new GameObject gets a plain Transform.
        comps.Add(transform = new RectTransform { go = this });
        Host.Register(this);
    }
    public GameObject gameObject => this;
    public bool activeSelf => activeSelf_;
    public bool activeInHierarchy => activeSelf_ && (transform.parentT == null || transform.parentT.go.activeInHierarchy);
    public void SetActive(bool value)
    {
        if (value == activeSelf_) return;
        bool was = activeInHierarchy;
        activeSelf_ = value;
        Host.ActiveChanged(this, was);
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type t)
    {
        if (typeof(Transform).IsAssignableFrom(t)) return transform;
        var c = (Component)Activator.CreateInstance(t, true);
        c.go = this;
        comps.Add(c);
        Host.Added(c);
        return c;
    }
    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
    IEnumerable<Component> Below(bool inactive) => !inactive && !activeInHierarchy ? new Component[0]
        : comps.Concat(transform.children.ToArray().SelectMany(c => c.go.Below(inactive)));
    public T GetComponentInChildren<T>(bool includeInactive = false) => Below(includeInactive).OfType<T>().FirstOrDefault();
    public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) =>
        Host.SendMessage(this, method, value == null ? new object[0] : new[] { value }, o == SendMessageOptions.RequireReceiver);

    public static GameObject Find(string name) => name.Contains('/') ? Host.FindPath(name.TrimStart('/'), true)
        : Host.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    public static GameObject FindGameObjectWithTag(string tag) => Host.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public string tag { get => go.tag; set => go.tag = value; }
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.SendMessage(method, value, o);
}

// Positions add up along the parents; rotation and scale never move children here.
public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    [SerializeField] Vector3 m_LocalPosition, m_LocalEuler, m_LocalScale = Vector3.one;
    public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
    public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
    public Vector3 localEulerAngles { get => m_LocalEuler; set => m_LocalEuler = value; }
    public Vector3 position
    {
        get => parentT == null ? m_LocalPosition : parentT.position + m_LocalPosition;
        set => m_LocalPosition = parentT == null ? value : value - parentT.position;
    }
    public Vector3 eulerAngles
    {
        // World angles are the parent's Euler angles plus the local ones, added axis by axis,
        // whereas Unity composes rotations, which gives the same result only for turns about one
        // axis.
        get => parentT == null ? m_LocalEuler : parentT.eulerAngles + m_LocalEuler;
        set => m_LocalEuler = parentT == null ? value : value - parentT.eulerAngles;
    }
    public Quaternion localRotation { get => Quaternion.Euler(m_LocalEuler); set => m_LocalEuler = value.eulerAngles; }
    public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
    /// <summary>
    /// This is private here, while Unity's lossyScale is public; it multiplies local scales axis by
    /// axis and ignores rotation.
    /// </summary>
    Vector3 lossyScale => parentT == null ? m_LocalScale : Mul(parentT.lossyScale, m_LocalScale, false);
    static Vector3 Mul(Vector3 a, Vector3 b, bool div) => div ? new Vector3(b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0) : new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public Transform parent { get => parentT; set => SetParent(value, true); }
    public Transform root => parentT == null ? this : parentT.root;
    public int childCount => children.Count;
    public Transform GetChild(int i) => children[i];
    /// <summary>
    /// This adds to the local Euler angles, whereas Unity's Rotate composes the turn about the
    /// object's own axes.
    /// </summary>
    public void Rotate(Vector3 eulers) => m_LocalEuler += eulers;
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/'))
            if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
        return t;
    }
    public int GetSiblingIndex() => Host.Children(parentT).ToList().IndexOf(this);
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        bool was = go.activeInHierarchy;
        Vector3 wp = position, we = eulerAngles, ws = lossyScale;
        parentT?.children.Remove(this);
        (parentT = p)?.children.Add(this);
        if (worldPositionStays) { position = wp; eulerAngles = we; m_LocalScale = p == null ? ws : Mul(ws, p.lossyScale, true); }
        Host.ActiveChanged(go, was);
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta, pivot = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// The rect is built from sizeDelta and pivot alone, as if all anchors met at one point,
    /// whereas Unity's rect also spans the distance between the anchors.
    /// </summary>
    public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
}

public class Behaviour : Component
{
    [SerializeField] internal bool m_Enabled = true;
    public bool enabled { get => m_Enabled; set { if (m_Enabled != value) { m_Enabled = value; Host.EnabledChanged(this); } } }
    public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, onEnabled;
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (go.activeInHierarchy) return Host.StartRoutine(this, routine);
        Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
        return null;
    }
    public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
    public void StopAllCoroutines() => Host.StopRoutines(this);
}

public class ScriptableObject : Object { }

public class YieldInstruction { }
public class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public class WaitForSecondsRealtime : YieldInstruction { internal float s; public WaitForSecondsRealtime(float seconds) { s = seconds; } }
public class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done, eof;
    internal object wait;
    internal double until;
    internal int frame;
}

public class Camera : Behaviour
{
    static Camera fallback;
    // No renderer: one screen pixel is one world unit; a scene without a camera still gets one.
    public static Camera main => Host.ActiveComponents(typeof(Camera)).Cast<Camera>().OrderBy(c => c.tag == "MainCamera" ? 0 : 1).FirstOrDefault() ?? (fallback ??= new Camera());
    /// <summary>
    /// Camera position and depth are ignored: the point comes back unchanged.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 p) => p;
}

public class AudioClip : Object
{
    public AudioClip(string name = null) { this.name = name; }
}

public class AudioSource : Behaviour
{
    /// <summary>
    /// Nothing plays and volumeScale is ignored; only the clip name is logged.
    /// </summary>
    public void PlayOneShot(AudioClip c, float volumeScale = 1f) => Debug.Log("[Audio] " + c?.name);
}

public class Animator : Behaviour
{
    public void SetTrigger(string n) => Debug.Log("[Animator] " + n);
}

public class LineRenderer : Component
{
    [SerializeField] Vector3[] m_Positions = new Vector3[0];
    public string sortingLayerName = "Default";
    public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
    public void SetPositions(Vector3[] ps) => Array.Copy(ps, m_Positions, Math.Min(ps.Length, m_Positions.Length));
}

public class Texture : Object
{
    public int width, height;
}

// Holds pixels only; ReadPixels reads a blank (black) screen; EncodeToPNG writes 8-bit RGB rows, top row first.
public class Texture2D : Texture
{
    readonly Color[] px;
    public Texture2D(int width, int height) { this.width = width; this.height = height; px = new Color[width * height]; }
    /// <summary>
    /// The format and mipChain arguments are ignored, and pixels are kept as Color values either
    /// way.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
    public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = c; }
    public void Apply() { }
    public void ReadPixels(Rect source, int destX, int destY)
    {
        for (int y = 0; y < (int)source.height; y++)
            for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
    }
    /// <summary>
    /// Alpha is dropped even for formats that have it, whereas Unity's PNG keeps an alpha channel.
    /// </summary>
    public byte[] EncodeToPNG()
    {
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            for (int y = height - 1; y >= 0; y--)
            {
                zs.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = px[y * width + x]; zs.Write(new[] { c.r, c.g, c.b }); }
            }
        var o = new MemoryStream();
        o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(o, "IHDR", BE((uint)width).Concat(BE((uint)height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk(o, "IDAT", z.ToArray());
        Chunk(o, "IEND", new byte[0]);
        return o.ToArray();
    }
    static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    static void Chunk(Stream s, string type, byte[] data)
    {
        var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint c = 0xFFFFFFFF;
        foreach (var b in td) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
        s.Write(BE((uint)data.Length)); s.Write(td); s.Write(BE(~c));
    }
}

public class Sprite : Object
{
    public Texture2D texture;
    public Sprite(string name = null) { this.name = name; }
    /// <summary>
    /// The rect, pivot and pixelsPerUnit arguments are ignored, and the sprite keeps only the
    /// texture and its name.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite(texture?.name) { texture = texture };
}

public class Material : Object
{
    public Texture mainTexture;
}

public class Canvas : Behaviour
{
    public bool overrideSorting;
    public string sortingLayerName = "Default";
    public int sortingOrder;
}

public class CanvasRenderer : Component
{
    [SerializeField] float m_Alpha = 1f;
    public void SetAlpha(float a) => m_Alpha = a;
    public float GetAlpha() => m_Alpha;
}
