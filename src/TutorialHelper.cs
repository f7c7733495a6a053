/*
 * Sets IsLaserTouched on the first 2D trigger entry by an object tagged Laser. It then disposes
 * the subscription so later hits are ignored; TutorialLevel3 polls this flag.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class TutorialHelper : MonoBehaviour
{
    public bool IsLaserTouched;
    
    private IDisposable _waitForLaserDisposable;

    void Start()
    {
        _waitForLaserDisposable = this.OnTriggerEnter2DAsObservable()
            .Where(col => col.tag == "Laser").Subscribe(col =>
            {
                IsLaserTouched = true;
                _waitForLaserDisposable.Dispose();
            });
    }
}
