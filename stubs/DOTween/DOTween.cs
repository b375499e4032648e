// Stand-in for DOTween (DG.Tweening): tweens, sequences, loops, relative tweens, the default OutQuad ease and
// completion callbacks, run in the player loop (Update, scaled time) by a hidden "[DOTween]" runner object.
// Only what the game calls. Safe mode: a tween whose target was destroyed or whose setter throws is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool isRelative, started, completed, killed, isSequenced;
        internal float position;              // elapsed time over all loops
        internal TweenCallback onComplete;
        internal object target;               // safe mode: killed once a destroyed UnityEngine.Object

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        // Moves the tween to an elapsed time (over all loops) and applies its value.
        internal void Goto(float pos)
        {
            position = Math.Min(pos, FullDuration);
            if (!started) { started = true; Startup(); }
            int loop; float t;
            if (duration <= 0f) { loop = Math.Max(loops, 1) - 1; t = 1f; }
            else
            {
                loop = (int)(position / duration);
                float inLoop = position - loop * duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; inLoop = duration; }
                t = inLoop / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(t, loopType == LoopType.Incremental ? loop : 0);
        }

        internal abstract void Startup();
        internal abstract void Apply(float t, int increments);
    }

    public abstract class Tweener : Tween { }

    // A tween of one value between its start (read when it starts) and its end, eased OutQuad (DOTween's default).
    internal sealed class TweenerCore<T> : Tweener
    {
        internal DOGetter<T> getter;
        internal DOSetter<T> setter;
        internal T startValue, endValue, changeValue;
        internal Func<T, T, T> add, sub;
        internal Func<T, float, T> scale;
        internal Action<TweenerCore<T>> onStartup;

        internal override void Startup()
        {
            startValue = getter();
            if (isRelative) endValue = add(startValue, endValue);
            if (onStartup != null) onStartup(this);
            changeValue = sub(endValue, startValue);
        }

        internal override void Apply(float t, int increments)
        {
            float eased = -t * (t - 2f);
            T value = add(startValue, scale(changeValue, eased + increments));
            setter(value);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
        internal float lastInsert;

        internal override void Startup() { }

        internal override void Apply(float t, int increments)
        {
            float local = t * duration;
            foreach (var c in children)
            {
                if (local < c.Key && !c.Value.started) continue;
                c.Value.Goto(Mathf.Clamp(local - c.Key, 0f, c.Value.FullDuration));
            }
        }

        internal void Add(float at, Tween t)
        {
            DOTween.s_Tweens.Remove(t);
            t.isSequenced = true;
            children.Add(new KeyValuePair<float, Tween>(at, t));
            lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Runner;

        /// <summary>
        /// All three settings are ignored in this stub, and safe mode is always on, whereas
        /// DOTween.Init applies the recycling, safe mode and log behaviour passed to it.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { Runner(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float> { getter = getter, setter = setter, endValue = endValue, duration = duration,
                add = (a, b) => a + b, sub = (a, b) => a - b, scale = (a, s) => a * s });
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3> { getter = getter, setter = setter, endValue = endValue, duration = duration,
                add = (a, b) => a + b, sub = (a, b) => a - b, scale = (a, s) => a * s });
        }

        /// <summary>
        /// Internal in this stub, whereas DOTween's Color overload of To is public, so game code
        /// here reaches Color tweens only through DOColor.
        /// </summary>
        internal static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new TweenerCore<Color> { getter = getter, setter = setter, endValue = endValue, duration = duration,
                add = (a, b) => a + b, sub = (a, b) => a - b, scale = (a, s) => a * s });
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        static T Add<T>(T t) where T : Tween { Runner(); s_Tweens.Add(t); return t; }

        // The runner lives as long as the engine keeps it; after an engine reset the old tweens go with it.
        static void Runner()
        {
            if (s_Runner != null) return;
            s_Tweens.Clear();
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<DOTweenComponent>();
        }

        internal static void Update(float dt)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.killed) continue;
                var o = t.target as UnityEngine.Object;
                if (!ReferenceEquals(o, null) && o == null) { t.Kill(); continue; }
                try { t.Goto(t.position + dt); }
                catch (Exception e) { Debug.LogWarning("DOTween safe mode: tween killed: " + e.Message); t.Kill(); continue; }
                if (t.position >= t.FullDuration) Complete(t);
            }
        }

        internal static void Complete(Tween t)
        {
            t.completed = true;
            t.Kill();
            if (t.onComplete != null) t.onComplete();
        }
    }

    [AddComponentMenu("")]
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.isRelative = true; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, t.loopType); }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Add(s.lastInsert, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            if (complete && !t.completed) { t.Goto(t.FullDuration); DOTween.Complete(t); return; }
            t.killed = true;
            DOTween.s_Tweens.Remove(t);
            if (t is Sequence s) foreach (var c in s.children) c.Value.killed = true;
        }

        public static float Duration(this Tween t, bool includeLoops = true) { return includeLoops ? t.FullDuration : t.duration; }
    }

    public static class ShortcutExtensions
    {
        static Tweener On(Tweener t, object target) { t.target = target; return t; }

        /// <summary>
        /// snapping is ignored in this stub, whereas DOTween rounds the tweened values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return On(DOTween.To(() => target.position, x => target.position = x, endValue, duration), target); }

        /// <summary>
        /// As with DOMove, snapping is ignored here.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return On(DOTween.To(() => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration), target); }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return On(DOTween.To(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration), target); }

        // Fast: each Euler angle turns the short way to its end.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = (TweenerCore<Vector3>)DOTween.To(() => target.rotation.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration);
            // Only Fast is honoured in this stub, and the other modes tween the Euler angles
            // straight to endValue. In DOTween, FastBeyond360 can turn past 360 degrees, and
            // WorldAxisAdd and LocalAxisAdd add the rotation about world or local axes.
            if (mode == RotateMode.Fast)
                t.onStartup = c =>
                {
                    var d = c.endValue - c.startValue;
                    c.endValue = c.startValue + new Vector3(Mathf.DeltaAngle(0, d.x), Mathf.DeltaAngle(0, d.y), Mathf.DeltaAngle(0, d.z));
                };
            return On(t, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        { return On(DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(endValue, endValue, endValue), duration), target); }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        { return On(DOTween.To(() => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration), target); }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        { return On(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target); }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        { return On(DOTween.To(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration), target); }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        { return On(DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration), target); }
    }
}
