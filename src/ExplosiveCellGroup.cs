using UnityEngine;

/// <summary>
/// A cell group that blows up when captured, damaging the cells around it but its own.
/// </summary>
public class ExplosiveCellGroup : BaseCellGroup
{
    [SerializeField] private Explosion _explosion;
    [SerializeField] private float _radius = 2f;
    [SerializeField] private float _damage = 50f;
    [SerializeField] private float _force;

    public override void OnCapture()
    {
        if (IsCaptured) return;
        base.OnCapture();
        _explosion.Explode(transform.position, _radius, _damage, _force, this);
    }
}
