/*
 * The player's virus holds health, sits on a cell, and aims a laser at the pointer through a
 * LaserController. Each level start resets health and rotation, moves the laser to the scene's
 * InitialCell, and rebuilds the input subscriptions. In constant-laser levels, the first click
 * turns the laser on and it keeps firing at the last held position. Otherwise it fires only while
 * the button is held and the level is active, with no tutorial or section setup running.
 * DecreaseHealth ends the level as a loss at zero health unless a shield absorbs the hit.
 * Temporary bonuses swap the laser type for a timed period and grant a shield that ends after a
 * set time or a set number of hits.
 */
using UniRx.Triggers;
using UnityEngine;
using System;
using UniRx;
using static LaserController;

public class Virus : MonoBehaviour, IController
{
    public float MaxHealth = 100f;
    public float CurrentHealth = 100f;

    [SerializeField]
    private LaserController _laserController;
    [SerializeField]
    private VirusMissilesController _virusMissilesController;
    [NonSerialized]
    public BaseCell CurrentLocatedCell;


    [Header("Virus info")]
    public bool UseVirusMissiles;

    [Header("Laser Damage")]
    [SerializeField]
    private GameObject _laserInitialSparks;
    public bool LaserCanBeEnabled = true;
    private bool _isLaserEnabled = true;
    public float LaserBaseDamage = 1f;
    public float CurrentDamageMultiplier = 1f;
    /// <summary>
    /// Base 1 with a multiplier of 2 from SetLaserType gives 2.
    /// </summary>
    public float CurrentDamage => LaserBaseDamage * CurrentDamageMultiplier;

    private IDisposable _bonusDecreaseTimer;
    private IDisposable _enableLaserOnce;
    /// <summary>
    /// Pending revert to the Standard laser; disposing it cancels that revert.
    /// </summary>
    private IDisposable _laserTypeTimer;
    /// <summary>
    /// Holds every input subscription made by InitLaser, so the next level load can drop them
    /// together.
    /// </summary>
    private readonly CompositeDisposable _laserSubscriptions = new CompositeDisposable();

    /// <summary>
    /// In constant-laser mode, the world point the laser keeps aiming at after the button is
    /// released.
    /// </summary>
    Vector2 lastTapPosition;

    [Header("Shield")]
    public bool IsVirusInvulnerable;
    [SerializeField]
    private float _shieldDuration = 5f;
    /// <summary>
    /// With ShieldType.Damage, the number of blocked hits after which the shield breaks.
    /// </summary>
    [SerializeField]
    private int _damageEntries = 5;
    [SerializeField]
    private GameObject _shield;
    [SerializeField]
    private ShieldType _shieldType;
    /// <summary>
    /// Counts hits blocked by a Damage shield; it returns to 0 when the shield breaks.
    /// </summary>
    private int _currentDamageEntries;

    private IDisposable _shieldBlinkDisposable;
    /// <summary>
    /// Steps the three-phase blink and is never reset, so a new blink starts wherever the last one
    /// stopped.
    /// </summary>
    private int _shieldBlinkCounter;
    /// <summary>
    /// Both Duration-shield timers, cleared together when a new shield replaces an active one.
    /// </summary>
    private readonly CompositeDisposable _shieldTimers = new CompositeDisposable();

    public Vector2 LaserDamageZonePosition => _laserController.LaserDamageZonePosition;

    public Type ControllerType => typeof(Virus);

    public void Initialize()
    {
        // OnLevelLoad then runs on each level start.
        Container.Get<LevelController>().OnLevelStart += OnLevelLoad;
    }

    public void OnLevelLoad()
    {
        // The Virus outlives the level, so each load replaces the last level's laser subscriptions.
        InitLaser();

        var initCell = FindObjectOfType<InitialCell>();
        if (initCell == null)
        {
            Debug.LogError("There is no Initial Cell on the scene.");
        }
        else
        {
            initCell.TransferLaserToInitialCell();
        }
        // Health is refilled to MaxHealth before the UI is updated, so the bar shows full at level
        // start.
        CurrentHealth = MaxHealth;
        Container.Get<LevelUIController>().SetVirusHealth(CurrentHealth);

        transform.rotation = Quaternion.Euler(Vector3.zero);

        // InitLaser already set _isLaserEnabled to false; this call also turns off the sparks and
        // laser sounds, plays the end sound and switches off the LaserController's laser.
        if (Container.Get<LevelController>().IsLaserConstant)
            DisableLaser();
    }

    public void EnableController()
    {
        gameObject.SetActive(true);
    }

    public void DisableController()
    {
        gameObject.SetActive(false);
    }

    private void InitLaser()
    {
        // Clear disposes the previous level's subscriptions and keeps the collection usable for
        // the new ones.
        _laserSubscriptions.Clear();
        if (Container.Get<LevelController>().IsLaserConstant)
        {
            _isLaserEnabled = false;
            // LaserCanBeEnabled lets only the first click of the level switch the laser on; later
            // clicks only move the target.
            LaserCanBeEnabled = true;
            this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).Subscribe(x =>
            {
                if (LaserCanBeEnabled)
                {
                    LaserCanBeEnabled = false;
                    _isLaserEnabled = true;
                }
            }).AddTo(_laserSubscriptions);

            this.UpdateAsObservable().Where(_ => Input.GetMouseButton(0)).Subscribe(x =>
            {
           // Updated only while the button is held, so after release the laser keeps aiming at the
           // last held point.
           lastTapPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }).AddTo(_laserSubscriptions);

            this.UpdateAsObservable().Subscribe(x =>
            {
                if (!_isLaserEnabled) return;
                // Atan2 gives the world angle to the target, and subtracting 90 turns the object's
                // up axis toward it. A target straight to the right gives 0 degrees and a rotation
                // of -90.
                float angle = Mathf.Atan2(lastTapPosition.y - transform.position.y, lastTapPosition.x - transform.position.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0, 0, angle - 90);
                _laserController.CastRay(lastTapPosition);
         
            }).AddTo(_laserSubscriptions);
            return;
        }

        // Press, hold and release share the same three gates, so input during a tutorial, an
        // inactive level or section setup is ignored.
        this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0) && !Container.Get<LevelController>().IsTutorialInProgress && Container.Get<LevelController>().IsLevelActive && !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress).Subscribe(x =>
        {
            _isLaserEnabled = true;

            if (UseVirusMissiles) _virusMissilesController.EnableMissileLauncher();

            _laserInitialSparks.SetActive(true);
            Container.Get<AudioController>().PlaySound(SoundName.LaserStart);
            Container.Get<AudioController>().PlayLoopSound(SoundName.LaserMoving);
        }).AddTo(_laserSubscriptions);

        this.UpdateAsObservable().Where(_ => Input.GetMouseButton(0) && !Container.Get<LevelController>().IsTutorialInProgress && Container.Get<LevelController>().IsLevelActive && !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress).Subscribe(x =>
        {
            // A hold fires only after a press enabled the laser or EnableLaser was called.
            if (!_isLaserEnabled) return;
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float angle = Mathf.Atan2(mousePos.y - transform.position.y, mousePos.x - transform.position.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, 0, angle - 90);
            _laserController.CastRay(mousePos);
        }).AddTo(_laserSubscriptions);

        this.UpdateAsObservable().Where(_ => Input.GetMouseButtonUp(0) && !Container.Get<LevelController>().IsTutorialInProgress && Container.Get<LevelController>().IsLevelActive && !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress).Subscribe(x =>
        {
            DisableLaser();

            if (UseVirusMissiles) _virusMissilesController.DisableMissileLauncher();
        }).AddTo(_laserSubscriptions);
    }

    public void DecreaseHealth(float amount)
    {
        // Only positive amounts meet the shield; a negative amount heals, up to MaxHealth.
        if (IsVirusInvulnerable && amount > 0)
        {
            // A Duration shield blocks every hit until its timer ends.
            if (_shieldType == ShieldType.Duration) return;
            if (_shieldType == ShieldType.Damage)
            {
                // A Damage shield blocks each hit and breaks on the _damageEntries-th one. With 5,
                // the fifth hit is still blocked and it removes the shield.
                _currentDamageEntries++;
                if (_currentDamageEntries >= _damageEntries)
                {
                    _currentDamageEntries = 0;
                    SetLaserInvulnerability(false);
                }
                return;
            }
        }

        // The clamp keeps health within 0 to MaxHealth, so the equality check below is met
        // whenever damage takes health to or below zero.
        CurrentHealth = Mathf.Clamp(CurrentHealth - amount, 0f, MaxHealth);
        Container.Get<LevelUIController>().SetVirusHealth(CurrentHealth);
        if (CurrentHealth == 0f)
        {
            DisableLaser();
            Container.Get<AudioController>().PlaySound(SoundName.VirusDead);
            Container.Get<LevelController>().OnLevelEnd(false);
        }
    }

    public void SetNewPosition(Vector2 newPos, BaseCell newLocatedCell, bool playSound = true)
    {
        // Moving to the cell already occupied does nothing, not even the sound.
        if (newLocatedCell == CurrentLocatedCell) return;
        if (playSound) Container.Get<AudioController>().PlaySound(SoundName.VirusMove);

        // The new cell's sprite is hidden and its layer changed, so it stops matching "Cell"-layer
        // queries such as the explosion's; the old cell goes back to "Cell".
        newLocatedCell.GetComponent<SpriteRenderer>().enabled = false;
        newLocatedCell.SetLayer("Virus Location");
        if (CurrentLocatedCell != null)
        {
            CurrentLocatedCell.SetLayer("Cell");
        }
        CurrentLocatedCell = newLocatedCell;

        transform.position = newPos;
    }

    public void EnableLaser()
    {
        _isLaserEnabled = true;
    }

    public void DisableLaser()
    {
        _isLaserEnabled = false;

        _laserInitialSparks.SetActive(false);
        Container.Get<AudioController>().StopLoopSound(SoundName.LaserDealDamage);
        Container.Get<AudioController>().StopLoopSound(SoundName.LaserMoving);

        Container.Get<AudioController>().PlaySound(SoundName.LaserEnd);
        _laserController.DisableLaser();
    }

    public void DisableMissileLauncher()
    {
        _virusMissilesController.DisableMissileLauncher();
    }

    #region Temporary Bonuses

    public void SetLaserType(LaserType newType, float duration)
    {
        // Cancelling the pending revert lets a new bonus restart the countdown instead of being
        // ended early by the old timer.
        _laserTypeTimer?.Dispose();
        _laserController.SetLaserType(newType);

        CurrentDamageMultiplier = _laserController.Configs.Find(laserType => laserType.Type == newType).DamageMultiplier;

        // The duration is truncated to whole seconds, so 7.9 becomes 7.
        _laserTypeTimer = Observable.Timer(new TimeSpan(0, 0, 0, (int)duration)).Subscribe(x =>
        {
            _laserController.SetLaserType(LaserType.Standard);
            CurrentDamageMultiplier = 1f;
        });
    }

    public void SetLaserColor(Gradient newColor)
    {
        _laserController.SetLaserColor(newColor);
    }

    public void SetLaserInvulnerability(bool isInvulnerable)
    {
        IsVirusInvulnerable = isInvulnerable;
        _shield.SetActive(isInvulnerable);
        // The collider radius grows from 0.8 to 1.5 while the shield is up.
        GetComponent<CircleCollider2D>().radius = isInvulnerable ? 1.5f : .8f;
        // Only granting a shield starts timers; removing one stops here.
        if (!isInvulnerable) return;

        if (_shieldType == ShieldType.Duration)
        {
            // A new pickup restarts the shield: the last one's timers and blinking stop.
            _shieldTimers.Clear();
            _shieldBlinkDisposable?.Dispose();
            _shield.GetComponent<SpriteRenderer>().color = Color.white;
            // Ends the shield after _shieldDuration seconds, which is 5 by default.
            Observable.Timer(TimeSpan.FromSeconds(_shieldDuration)).Subscribe(x =>
            {
                _shieldBlinkDisposable?.Dispose();
                SetLaserInvulnerability(false);
                _shield.GetComponent<SpriteRenderer>().color = Color.white;
            }).AddTo(_shieldTimers);

            // Blinking starts 2 seconds before the end, at 3 seconds with the default 5-second
            // duration.
            Observable.Timer(TimeSpan.FromSeconds(_shieldDuration - 2f)).Subscribe(x =>
            {
                // Every 0.1 seconds the counter steps the shield through opaque, half-transparent
                // and invisible, a full cycle every 0.3 seconds.
                _shieldBlinkDisposable = Observable.Timer(TimeSpan.FromSeconds(.1f)).RepeatSafe().Subscribe(y =>
                {
                    _shieldBlinkCounter++;
                    if (_shieldBlinkCounter % 3 == 0) _shield.GetComponent<SpriteRenderer>().color = Color.white;
                    else if (_shieldBlinkCounter % 3 == 1) _shield.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, .5f);
                    else if (_shieldBlinkCounter % 3 == 2) _shield.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                });
            }).AddTo(_shieldTimers);
        }
    }
    #endregion
}
