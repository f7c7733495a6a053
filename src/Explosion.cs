/*
 * Drives a reusable blast object. Explode starts a coroutine that moves the object to the blast
 * point and enables a trigger circle and point effector sized to the blast. It then damages cells
 * in range and plays an effect. After Time seconds it disables the trigger and parks the object at
 * InitialPos. IsExploding stays true for that whole window, so callers can tell whether this
 * instance is busy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _explosionNoDamage;
    [SerializeField]
    private ParticleSystem _explosionWithDamage;
    public float ExplosionForce = 100f;
    public float Time = 1f;

    private PointEffector2D _pointEffector2D;
    private CircleCollider2D _circleCollider2D;

    /// <summary>
    /// Position the object returns to after each blast, while its trigger is disabled.
    /// </summary>
    private static readonly Vector3 InitialPos = new Vector3(-100f, -200f);

    public bool IsExploding;
    private static readonly float RadiusModifier = 1.2f;

    private void Awake()
    {
        _pointEffector2D = GetComponent<PointEffector2D>();
        _circleCollider2D = GetComponent<CircleCollider2D>();
    }

    /// <summary>
    /// Members of the exploding group are not damaged by its blast.
    /// </summary>
    public void Explode(Vector3 position, float radius, float damageAmount, float force, ExplosiveCellGroup explosiveGroup)
    {
        StartCoroutine(ExplosionInProgress(position, radius, damageAmount, force, explosiveGroup));
    }

    public IEnumerator ExplosionInProgress(Vector3 position, float radius, float damageAmount, float force, ExplosiveCellGroup explosiveGroup = null)
    {
        IsExploding = true;
        transform.position = position;

        _circleCollider2D.enabled = true;
        // The trigger is 20% larger than the requested radius: radius 2 gives 2.4.
        _circleCollider2D.radius = radius * RadiusModifier;
        // A force of exactly zero falls back to the ExplosionForce field, which is 100 by default.
        _pointEffector2D.forceMagnitude = force == 0f ? ExplosionForce : force;

        if (damageAmount > 0f)
        {
            var cellMask = LayerMask.GetMask("Cell");
            // The damage query uses the trigger's radius scaled by localScale.x.
            IEnumerable<BaseCell> cells = Physics2D.OverlapCircleAll(transform.position, _circleCollider2D.radius * transform.localScale.x, cellMask).Select(x => x.GetComponent<BaseCell>());
            // The query is lazy, so the overlap result is filtered only when the foreach below
            // enumerates it.
            cells = cells.Where(x => !x.IsImmuneToExplosions);

            if (explosiveGroup != null) cells = cells.Where(x => !x.IsMemberOfGroup(explosiveGroup));
            foreach (BaseCell cell in cells)
            {
                cell.OnTakeDamage(damageAmount);
            }
            Container.Get<AudioController>().PlaySound(SoundName.Explosion);
            _explosionWithDamage.Play();
        }
        else
        {
            // Without damage there is no explosion sound, only the harmless effect.
            _explosionNoDamage.Play();
        }

        // Time here is this class's field, not UnityEngine.Time, so the blast lasts 1 second by
        // default.
        yield return new WaitForSeconds(Time);
        _circleCollider2D.enabled = false;
        transform.position = InitialPos;
        IsExploding = false;
    }
}
