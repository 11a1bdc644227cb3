// Stand-in for DOTween's Sequence (Demigiant DOTween).
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens laid out on one timeline. Nested tweens are driven by the sequence only; each reads
    /// its start value when the timeline first reaches it.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void InsertAt(float atPosition, Tween tween)
        {
            if (tween == null || !tween.active || tween.isSequenced)
            {
                return;
            }
            DOTween.RemoveActive(tween);
            tween.isSequenced = true;
            _items.Add(new KeyValuePair<float, Tween>(atPosition, tween));
            _items.Sort((a, b) => a.Key.CompareTo(b.Key));
            float end = atPosition + tween.delay + tween.duration;
            if (end > duration)
            {
                duration = end;
            }
        }

        internal void PrependTween(Tween tween)
        {
            if (tween == null || !tween.active || tween.isSequenced)
            {
                return;
            }
            float shift = tween.delay + tween.duration;
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i] = new KeyValuePair<float, Tween>(_items[i].Key + shift, _items[i].Value);
            }
            duration += shift;
            InsertAt(0f, tween);
        }

        internal override bool Startup()
        {
            return true;
        }

        /// <summary>
        /// Each nested tween gets the raw timeline position less its insert point and delay, so the
        /// sequence's own ease (Linear unless SetEase changes it) is never applied here, unlike
        /// DOTween, where a sequence's ease reshapes its whole timeline.
        /// </summary>
        internal override void ApplyPosition(float atPosition)
        {
            foreach (var item in _items.ToArray())
            {
                Tween nested = item.Value;
                float local = atPosition - item.Key - nested.delay;
                if (local < 0f || nested.isComplete || !nested.active)
                {
                    continue;
                }
                nested.Goto(local);
            }
        }

        internal void KillNested()
        {
            foreach (var item in _items)
            {
                item.Value.active = false;
                item.Value.isPlaying = false;
            }
        }
    }
}
