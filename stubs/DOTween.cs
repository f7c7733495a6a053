// Stand-in for the DOTween library (DG.Tweening), not the real one: position and colour tweens,
// sequences and completion callbacks. Every tween plays at once and moves linearly on scaled frame
// time; the engine stand-in advances them each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public enum Ease { Linear }

public abstract class Tween
{
    internal bool isActive = true;
    private Action _onComplete;

    public Tween OnComplete(Action action)
    {
        _onComplete = action;
        return this;
    }

    /// <summary>Every tween here is linear.</summary>
    public Tween SetEase(Ease ease) => this;
    public Tween Play() => this;
    public void Kill() => isActive = false;

    /// <summary>Advances the tween; true when it has reached its end.</summary>
    internal abstract bool Tick(float deltaTime);

    internal void Finish()
    {
        isActive = false;
        _onComplete?.Invoke();
    }
}

public class Tweener : Tween
{
    private readonly float _duration;
    private readonly Func<Action<float>> _start;
    private Action<float> _apply;
    private float _elapsed;

    /// <summary>start reads the starting value when the tween first runs and returns the setter for progress 0 to 1.</summary>
    internal Tweener(float duration, Func<Action<float>> start)
    {
        _duration = duration;
        _start = start;
    }

    internal override bool Tick(float deltaTime)
    {
        _apply = _apply ?? _start();
        _elapsed += deltaTime;
        var done = _elapsed >= _duration - 1e-4f;
        _apply(done ? 1f : _elapsed / _duration);
        return done;
    }
}

/// <summary>Plays its tweens one after another.</summary>
public class Sequence : Tween
{
    private readonly Queue<Tween> _tweens = new Queue<Tween>();

    public Sequence Append(Tween tween)
    {
        DOTween.tweens.Remove(tween);
        _tweens.Enqueue(tween);
        return this;
    }

    internal override bool Tick(float deltaTime)
    {
        while (_tweens.Count > 0 && _tweens.Peek().Tick(deltaTime))
        {
            _tweens.Dequeue().Finish();
            deltaTime = 0f;
        }
        return _tweens.Count == 0;
    }
}

public static class DOTween
{
    internal static readonly List<Tween> tweens = new List<Tween>();

    public static Sequence Sequence() => Add(new Sequence());

    internal static T Add<T>(T tween) where T : Tween
    {
        tweens.Add(tween);
        return tween;
    }

    internal static void Update(float deltaTime)
    {
        foreach (var tween in tweens.ToList())
            if (tween.isActive && tween.Tick(deltaTime)) tween.Finish();
        tweens.RemoveAll(t => !t.isActive);
    }
}

public static class TweenExtensions
{
    /// <summary>False for a null tween too.</summary>
    public static bool IsPlaying(this Tween tween) => tween != null && tween.isActive;
}

public static class ShortcutExtensions
{
    public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
        DOTween.Add(new Tweener(duration, () =>
        {
            var from = target.position;
            return p => target.position = from + (endValue - from) * p;
        }));

    public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
        ToColor(() => target.color, c => target.color = c, endValue, duration);

    public static Tweener DOColor(this Image target, Color endValue, float duration) =>
        ToColor(() => target.color, c => target.color = c, endValue, duration);

    private static Tweener ToColor(Func<Color> get, Action<Color> set, Color endValue, float duration) =>
        DOTween.Add(new Tweener(duration, () =>
        {
            var from = get();
            return p => set(Color.Lerp(from, endValue, p));
        }));
}
