// Stand-in for DOTween (DG.Tweening + DOTweenModuleUI): tweens and sequences run on the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float m_duration;
        internal int m_loops = 1;
        internal TweenCallback m_onComplete;
        internal bool m_killed;
        internal bool m_finished;
        internal bool m_nested;
        internal int m_loopsDone;
        float m_elapsed;

        static readonly List<Tween> s_running = new List<Tween>();
        static readonly List<Tween> s_new = new List<Tween>();

        static Tween()
        {
            EngineHost.FrameHook += UpdateAll;
        }

        protected Tween()
        {
            s_new.Add(this);
        }

        static void UpdateAll()
        {
            s_running.RemoveAll(t => t.m_nested || t.m_finished);
            foreach (Tween t in s_running.ToArray())
            {
                if (!t.m_nested && !t.m_finished)
                {
                    t.m_elapsed += Time.deltaTime;
                    t.Run(t.m_elapsed);
                }
            }
            s_running.AddRange(s_new);
            s_new.Clear();
        }

        // t = time since this tween started, loops included
        internal void Run(float t)
        {
            while (!m_finished)
            {
                float local = t - m_loopsDone * m_duration;
                Render(Math.Min(local, m_duration));
                if (m_killed)
                {
                    m_finished = true;
                    return;
                }
                if (local < m_duration)
                {
                    return;
                }
                if (++m_loopsDone < m_loops && m_duration > 0)
                {
                    Rewind();
                    continue;
                }
                m_finished = true;
                if (m_onComplete != null)
                {
                    m_onComplete();
                }
            }
        }

        // back to the start of a loop: the parts of a sequence start again
        internal virtual void Rewind()
        {
        }

        internal abstract void Render(float t);
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object m_target;
        readonly Func<Action<float>> m_begin;
        Action<float> m_apply;

        // begin captures the start value when the tween starts and returns the setter for progress 0..1
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            m_target = target;
            m_duration = duration;
            m_begin = begin;
        }

        internal override void Render(float t)
        {
            if ((object)m_target != null && !m_target)
            {
                m_killed = true;
                return;
            }
            if (m_apply == null)
            {
                m_apply = m_begin();
            }
            // Progress is applied linearly in this stub, whereas DOTween eases tweens with OutQuad
            // unless another ease is set.
            m_apply(m_duration > 0 ? t / m_duration : 1f);
        }
    }

    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> m_parts = new List<KeyValuePair<float, Tween>>();

        public Sequence Append(Tween tween)
        {
            return Insert(m_duration, tween);
        }

        public Sequence AppendInterval(float interval)
        {
            m_duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return Append(new Tweener(null, 0f, () => p => { }) { m_onComplete = callback });
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.m_nested = true;
            int i = m_parts.FindIndex(p => p.Key > atPosition);
            m_parts.Insert(i < 0 ? m_parts.Count : i, new KeyValuePair<float, Tween>(atPosition, tween));
            m_duration = Math.Max(m_duration, atPosition + tween.m_duration * tween.m_loops);
            return this;
        }

        public Sequence SetLoops(int loops)
        {
            // A count of -1 gives one pass in this stub, as Run only loops while m_loopsDone is
            // below m_loops; in DOTween -1 loops forever.
            m_loops = loops;
            return this;
        }

        internal override void Render(float t)
        {
            foreach (KeyValuePair<float, Tween> part in m_parts)
            {
                if (part.Key > t)
                {
                    break;
                }
                part.Value.Run(t - part.Key);
                if (part.Value.m_killed)
                {
                    m_killed = true;
                    return;
                }
            }
        }

        internal override void Rewind()
        {
            foreach (KeyValuePair<float, Tween> part in m_parts)
            {
                part.Value.m_loopsDone = 0;
                part.Value.m_finished = false;
                part.Value.Rewind();
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.m_onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }

        /// <summary>
        /// snapping is ignored in this stub; in DOTween true rounds the tweened values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.position;
                return p => target.position = Lerp(start, endValue, p);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return p => target.localScale = Lerp(start, endValue, p);
            });
        }

        // oscillates vibrato half-waves around the start scale, decaying to it; elasticity scales the backward swings
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return p =>
                {
                    float s = (float)Math.Sin(p * Math.PI * vibrato) * (1f - p);
                    target.localScale = p >= 1f ? start : Lerp(start, start + punch, s < 0 ? s * elasticity : s);
                };
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color a = target.color;
                return p => target.color = new Color(a.r + (endValue.r - a.r) * p, a.g + (endValue.g - a.g) * p,
                    a.b + (endValue.b - a.b) * p, a.a + (endValue.a - a.a) * p);
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float a = target.color.a;
                return p =>
                {
                    Color c = target.color;
                    target.color = new Color(c.r, c.g, c.b, a + (endValue - a) * p);
                };
            });
        }
    }
}
