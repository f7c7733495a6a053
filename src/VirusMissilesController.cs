/*
 * Fires pooled VirusMissiles from the virus toward the mouse's world position. Enabling launches
 * one at once, then one every _launchRate milliseconds until disabled or this component is
 * disabled. The pool is created in Start with _initialPoolSize missiles.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class VirusMissilesController : MonoBehaviour
{
    [SerializeField]
    private GameObject _virusMissilePrefab;
    [SerializeField]
    private int _initialPoolSize = 10;
    [Tooltip("Launch Rate in milliseconds")]
    [SerializeField]
    private int _launchRate = 300;

    private IDisposable _missileLauncherRoutine;

    private void Start()
    {
        Container.Get<PoolController>().CreatePool<VirusMissile>(_virusMissilePrefab, _initialPoolSize);
    }

    public void EnableMissileLauncher()
    {
        // Disposing first keeps repeated enables from stacking several launch timers.
        _missileLauncherRoutine?.Dispose();

        Container.Get<PoolController>().GetPoolObject<VirusMissile>().Launch(Container.Get<Virus>().transform.position, Container.Get<CameraController>().WorldMousePos);
        // RepeatSafe restarts the one-shot timer after each tick, giving a steady launch every 300
        // ms by default.
        _missileLauncherRoutine = Observable.Timer(new TimeSpan(0, 0, 0, 0, _launchRate)).RepeatSafe().RepeatUntilDisable(this).Subscribe(x =>
      {
          Container.Get<PoolController>().GetPoolObject<VirusMissile>().Launch(Container.Get<Virus>().transform.position, Container.Get<CameraController>().WorldMousePos);
      });
    }

    public void DisableMissileLauncher()
    {
        _missileLauncherRoutine?.Dispose();
    }
}
