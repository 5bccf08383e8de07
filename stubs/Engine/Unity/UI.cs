// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.SceneManagement (Unity engine): UnityEvent with persistent listeners, Graphic, Text, Image, Button, Slider, ScrollRect, GraphicRaycaster.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        class PersistentCall { public Object target; public string method; public object argument; }
        readonly List<PersistentCall> persistent = new List<PersistentCall>();

        // Host-only: what the inspector stores (target object, method name, optional argument).
        public void AddPersistentListener(Object target, string method, object argument = null) =>
            persistent.Add(new PersistentCall { target = target, method = method, argument = argument });

        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (var p in persistent.ToArray())
                if (p.target != null) Host.CallPersistent(p.target, p.method, p.argument != null ? new[] { p.argument } : dynamicArgs);
        }

        internal UnityEventBase CloneWith(Func<object, object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in persistent)
                e.persistent.Add(new PersistentCall { target = (Object)remap(p.target), method = p.method, argument = remap(p.argument) });
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveListener(UnityAction a) => calls.Remove(a);
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var c in calls.ToArray()) c();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T0> a) => calls.Remove(a);
        public void Invoke(T0 arg)
        {
            InvokePersistent(new object[] { arg });
            foreach (var c in calls.ToArray()) c(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        [SerializeField] Material m_Material;
        Coroutine fade;
        /// <summary>
        /// On first read with none set, this creates and keeps a new Material, unlike Unity, which
        /// returns the shared default material without storing it.
        /// </summary>
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        // Fades the CanvasRenderer's alpha (not color) over the duration, as Unity's tween runner does.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var cr = canvasRenderer;
            StopCoroutine(fade);
            if (duration <= 0 || !gameObject.activeInHierarchy) { cr.SetAlpha(alpha); return; }
            fade = StartCoroutine(FadeAlpha(cr, cr.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        IEnumerator FadeAlpha(CanvasRenderer cr, float from, float to, float duration, bool real)
        {
            for (float t = 0; t < duration;)
            {
                yield return null;
                t += real ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetAlpha(Mathf.Lerp(from, to, t / duration));
            }
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public float minValue, maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
        public static void LoadScene(string sceneName) => Host.sceneToLoad = sceneName;
    }
}
