using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Virus's laser: a beam from the Virus towards the target that stops at the first cell and wears
/// it down, with laser types that multiply its damage.
/// </summary>
public class LaserController : MonoBehaviour
{
    public enum LaserType
    {
        Standard,
        Double
    }

    public enum ShieldType
    {
        Duration,
        Damage
    }

    [Serializable]
    public class LaserConfig
    {
        public LaserType Type;
        public float DamageMultiplier = 1f;
    }

    public List<LaserConfig> Configs;
    public LaserType CurrentLaserType;

    [SerializeField] private LineRenderer _lineRenderer;
    [SerializeField] private Transform _damageZone;
    [SerializeField] private float _maxDistance = 30f;

    public Vector2 LaserDamageZonePosition => _damageZone.position;

    /// <summary>
    /// Draws the beam up to the first cell hit, puts the damage zone there and damages the cell unless
    /// it is immune to the laser.
    /// </summary>
    public void CastRay(Vector2 target)
    {
        Vector2 origin = transform.position;
        var direction = (target - origin).normalized;
        var hit = Physics2D.Raycast(origin, direction, _maxDistance, LayerMask.GetMask("Cell"));
        var end = hit ? hit.point : origin + direction * _maxDistance;

        _lineRenderer.enabled = true;
        _lineRenderer.SetPosition(0, origin);
        _lineRenderer.SetPosition(1, end);
        _damageZone.gameObject.SetActive(true);
        _damageZone.position = end;

        var cell = hit ? hit.collider.GetComponent<BaseCell>() : null;
        if (cell != null && !cell.IsImmuneToLaser)
        {
            cell.OnTakeDamage(Container.Get<Virus>().CurrentDamage);
            Container.Get<AudioController>().PlayLoopSound(SoundName.LaserDealDamage);
        }
        else
        {
            Container.Get<AudioController>().StopLoopSound(SoundName.LaserDealDamage);
        }
    }

    public void DisableLaser()
    {
        _lineRenderer.enabled = false;
        _damageZone.gameObject.SetActive(false);
    }

    public void SetLaserType(LaserType laserType)
    {
        CurrentLaserType = laserType;
    }

    public void SetLaserColor(Gradient color)
    {
        _lineRenderer.colorGradient = color;
    }
}
