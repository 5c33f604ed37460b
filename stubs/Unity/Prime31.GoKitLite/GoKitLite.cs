// Stands in for the Prime31 GoKitLite tween library: position, rotation, float property and graphic colour tweens run each frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Prime31.GoKitLite
{
    public class GoKitLite : MonoBehaviour
    {
        static GoKitLite _instance;

        // Made on first use on its own object, kept across scene loads.
        public static GoKitLite instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("GoKitLite");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<GoKitLite>();
                }
                return _instance;
            }
        }

        [NonSerialized] readonly List<Tween> tweens = new List<Tween>();
        int lastId;

        public class Tween
        {
            internal int id;
            internal Transform transform;
            internal Object target;
            internal float duration, delay, elapsed;
            internal Func<float, float, float, float, float> ease = GoKitLiteEasing.Linear.EaseNone;
            internal Action<Transform> onComplete;
            // Called when the delay is over: reads the start value and returns the setter of the eased fraction (0..1).
            internal Func<Action<float>> begin;
            Action<float> set;

            public Tween setEaseFunction(Func<float, float, float, float, float> easeFunction) { ease = easeFunction; return this; }
            public Tween setDelay(float delay) { this.delay = delay; return this; }
            public Tween setCompletionHandler(Action<Transform> handler) { onComplete = handler; return this; }
            public int getId() { return id; }

            // Returns true when finished.
            internal bool Tick(float dt, bool toEnd)
            {
                elapsed += dt;
                if (!toEnd && elapsed < delay) return false;
                if (set == null) set = begin();
                float t = toEnd ? duration : Mathf.Min(elapsed - delay, duration);
                set(duration > 0 && t < duration ? ease(t, 0, 1, duration) : 1);
                return t >= duration;
            }
        }

        Tween Add(Transform transform, Object target, float duration, Func<Action<float>> begin)
        {
            var t = new Tween { id = ++lastId, transform = transform, target = target, duration = duration, begin = begin };
            tweens.Add(t);
            return t;
        }

        Tween Move(Transform tr, float duration, Vector3 target, bool relative, bool local)
        {
            return Add(tr, tr, duration, () =>
            {
                Vector3 from = local ? tr.localPosition : tr.position, to = relative ? from + target : target;
                return f =>
                {
                    Vector3 p = from + (to - from) * f;
                    if (local) tr.localPosition = p; else tr.position = p;
                };
            });
        }

        // Euler angles are eased per axis; an absolute target turns each axis the short way.
        Tween Turn(Transform tr, float duration, Vector3 target, bool relative, bool local)
        {
            return Add(tr, tr, duration, () =>
            {
                Vector3 from = local ? tr.localEulerAngles : tr.eulerAngles;
                Vector3 by = relative ? target : new Vector3(Mathf.DeltaAngle(from.x, target.x), Mathf.DeltaAngle(from.y, target.y), Mathf.DeltaAngle(from.z, target.z));
                return f =>
                {
                    Vector3 e = from + by * f;
                    if (local) tr.localEulerAngles = e; else tr.eulerAngles = e;
                };
            });
        }

        public Tween positionTo(Transform trans, float duration, Vector3 targetPosition, bool isRelativeTween = false) { return Move(trans, duration, targetPosition, isRelativeTween, false); }
        public Tween localPositionTo(Transform trans, float duration, Vector3 targetPosition, bool isRelativeTween = false) { return Move(trans, duration, targetPosition, isRelativeTween, true); }
        public Tween rotationTo(Transform trans, float duration, Vector3 targetEulers, bool isRelativeTween = false) { return Turn(trans, duration, targetEulers, isRelativeTween, false); }
        public Tween localRotationTo(Transform trans, float duration, Vector3 targetEulers, bool isRelativeTween = false) { return Turn(trans, duration, targetEulers, isRelativeTween, true); }

        public Tween propertyTween(FloatTweenProperty property, float duration)
        {
            var owner = property.target as Component;
            return Add(owner != null ? owner.transform : null, property.target as Object, duration, property.Begin);
        }

        public Tween GraphicColorTo(Graphic graphic, float duration, Color targetColor)
        {
            return Add(graphic.transform, graphic, duration, () =>
            {
                Color from = graphic.color;
                return f => graphic.color = from + (targetColor - from) * f;
            });
        }

        public bool isTweenActive(int id) { return tweens.Exists(t => t.id == id); }

        public bool stopTween(int id, bool bringToCompletion = false)
        {
            Tween t = tweens.Find(x => x.id == id);
            if (t == null) return false;
            Finish(t, bringToCompletion);
            return true;
        }

        public void stopAllTweens(bool bringToCompletion)
        {
            foreach (var t in tweens.ToArray()) Finish(t, bringToCompletion);
        }

        // Removes t; brought to completion it jumps to its end value and calls its completion handler.
        void Finish(Tween t, bool complete)
        {
            tweens.Remove(t);
            if (complete && (t.target is null || t.target != null))
            {
                t.Tick(0, true);
                if (t.onComplete != null) t.onComplete(t.transform);
            }
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                // A tween whose target was destroyed is dropped.
                if (!(t.target is null) && t.target == null) tweens.Remove(t);
                else if (t.Tick(Time.deltaTime, false)) Finish(t, true);
            }
        }
    }

    // A float property or field of target, set by reflection.
    public class FloatTweenProperty
    {
        internal readonly object target;
        readonly string propertyName;
        readonly float endValue;
        readonly bool isRelative;

        public FloatTweenProperty(object target, string propertyName, float endValue, bool isRelative)
        {
            this.target = target;
            this.propertyName = propertyName;
            this.endValue = endValue;
            this.isRelative = isRelative;
        }

        internal Action<float> Begin()
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo p = target.GetType().GetProperty(propertyName, all);
            FieldInfo f = p == null ? target.GetType().GetField(propertyName, all) : null;
            float from = Convert.ToSingle(p != null ? p.GetValue(target, null) : f.GetValue(target));
            float to = isRelative ? from + endValue : endValue;
            return x =>
            {
                float v = Mathf.LerpUnclamped(from, to, x);
                if (p != null) p.SetValue(target, v, null); else f.SetValue(target, v);
            };
        }
    }
}
