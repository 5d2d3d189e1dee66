// Stand-in for the engine's UI toolkit (UnityEngine.UI and UnityEngine.Events): the widgets the
// game binds, holding their state; nothing is drawn, the console player prints them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() => Array.ForEach(listeners.ToArray(), call => call());
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => listeners.Add(call);
        public void Invoke(T value) => Array.ForEach(listeners.ToArray(), call => call(value));
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        internal static readonly Material defaultMaterial = new Material();
        private Material assigned;
        public Sprite sprite;
        public Color color = Color.white;

        /// <summary>As in the engine, no material set means the default one.</summary>
        public Material material { get => assigned ?? defaultMaterial; set => assigned = value; }

        /// <summary>Sizes are the renderer's business; there is no renderer here.</summary>
        public void SetNativeSize() { }
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public readonly UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        private float current;
        public readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Kept between 0 and 1; a change tells the listeners.</summary>
        public float value
        {
            get => current;
            set
            {
                value = Math.Clamp(value, 0f, 1f);
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        /// <summary>Set in the engine's editor; here the first child, as the layouts put it.</summary>
        public RectTransform content => (RectTransform)transform.GetChild(0);
    }
}
