/*
 * A pooled projectile that flies a precomputed chain of line segments. Launch aims from an origin
 * toward a target point, and CalculatePath raycasts ahead. On each Mirror hit, ReflectFurther
 * bounces the ray recursively until it meets a non-mirror hit, a miss or the reflection limit. A
 * DOTween sequence then moves the missile along each segment at constant Speed. Touching any
 * non-Mirror trigger or finishing the path deactivates the missile through IsActive, which also
 * cancels its movement.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class VirusMissile : MonoBehaviour, IPoolable
{
    [SerializeField]
    private int _maxReflections = 2;

    [SerializeField]
    private LayerMask _layerMask;

    public float Speed = .5f;

    private List<Vector2> _movementPath;
    private Vector2 _currentDirection;
    private Vector2 _lastHitPoint;
    private int _currentReflections;
    private int _currentPointOnPath;

    private Sequence movementSequence;
    private IDisposable _moveInDirectionDisposable;

    private bool _isActive;

    /// <summary>
    /// Setting IsActive toggles the GameObject, and setting it false also stops the movement tween
    /// and timer so a deactivated missile does not keep moving.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return _isActive;
        }

        set
        {
            _isActive = value;
            gameObject.SetActive(value);

            if (!value)
            {
                _moveInDirectionDisposable?.Dispose();
                if (movementSequence.IsPlaying()) movementSequence.Kill();
            }
        }
    }

    private void Start()
    {
        // Mirrors are passed through here because their bounces are already part of the path.
        this.OnTriggerEnter2DAsObservable().Subscribe((col) =>
        {
            if (col.gameObject.layer != LayerMask.NameToLayer("Mirror"))
                IsActive = false;
        });
    }

    public void Launch(Vector2 origin, Vector2 direction)
    {
        IsActive = true;
        transform.position = origin;
        _lastHitPoint = origin;
        // The second argument is a target position, not a direction; only the normalized offset is
        // kept.
        _currentDirection = (direction - origin).normalized;
        CalculatePath(origin, direction);
        // The origin is prepended so the path lists every segment endpoint from the start, such as
        // [origin, mirror hit, wall hit].
        _movementPath.Insert(0, origin);

        List<float> speeds = new List<float>();
        for (int i = 0; i < _movementPath.Count - 1; i++)
        {
            // Each segment's duration is its length divided by Speed: a 4-unit segment at Speed
            // 0.5 takes 8 seconds, so travel speed stays constant.
            speeds.Add(Vector2.Distance(_movementPath[i], _movementPath[i + 1]) / Speed);
        }

        movementSequence = DOTween.Sequence();
        for (int i = 1; i < _movementPath.Count; i++)
        { movementSequence.Append(transform.DOMove(_movementPath[i], speeds[i - 1]).SetEase(Ease.Linear)).OnComplete(() => IsActive = false); }
        movementSequence.Play();
    }

    private void CalculatePath(Vector2 startPoint, Vector2 direction)
    {
        _movementPath = new List<Vector2>();
        _currentReflections = 0;

        // Rays reach 100 units, and a miss sends the missile 100 units straight ahead.
        RaycastHit2D hitData = Physics2D.Raycast(startPoint, (direction - startPoint).normalized, 100f, _layerMask);
        if (hitData)
        {
            if (hitData.collider.gameObject.layer == LayerMask.NameToLayer("Mirror"))
            {
                ReflectFurther(startPoint, hitData);
            }
            else
            {
                _movementPath.Add(hitData.point);
                _currentReflections++;
            }
        }
        else _movementPath.Add(startPoint + (direction - startPoint).normalized * 100f);
    }

    private void ReflectFurther(Vector2 origin, RaycastHit2D hitData)
    {
        _currentReflections++;
        _movementPath.Add(hitData.point);
        // With the default limit of 2, the third mirror hit ends the path at that mirror.
        if (_currentReflections > _maxReflections)
        {
            return;
        }

        // The incoming direction from the previous point is mirrored about the surface normal.
        Vector2 reflectDir = Vector2.Reflect((hitData.point - origin).normalized, hitData.normal);
        // Starting a tiny step off the surface keeps the new ray from hitting the mirror it just
        // left.
        var newHitData = Physics2D.Raycast(hitData.point + reflectDir * .0002f, reflectDir * 100f, 100f, _layerMask);
        if (newHitData)
        {
            if (newHitData.collider.gameObject.layer == LayerMask.NameToLayer("Mirror"))
            {
                ReflectFurther(hitData.point, newHitData);
            }
            else
            {
                _movementPath.Add(newHitData.point);
                _currentReflections++;
            }
        }
        else _movementPath.Add(hitData.point + reflectDir * 100f);
    }
}
