/*
 * Plays one of two particle effects when a collider on the "Cell" layer enters the laser trigger.
 * The effect depends on whether that cell is immune to lasers.
 */
using System.Linq;
using UnityEngine;
using UniRx.Triggers;
using UniRx;

public class LaserDamageZone : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _laserNotImmuneCellEffect;
    [SerializeField]
    private ParticleSystem _laserImmuneCellEffect;

    void Start()
    {
        this.OnTriggerEnter2DAsObservable().Where(col => col.gameObject.layer == LayerMask.NameToLayer("Cell")).Subscribe(col =>
        {
            if (col.gameObject.GetComponent<BaseCell>().IsImmuneToLaser)
                _laserImmuneCellEffect.Play();
            else
                _laserNotImmuneCellEffect.Play();
        });

        // Exit is not filtered by layer, so any collider leaving stops both effects.
        this.OnTriggerExit2DAsObservable().Subscribe(col =>
        {
            _laserImmuneCellEffect.Stop();
            _laserNotImmuneCellEffect.Stop();
        });
    }
}
