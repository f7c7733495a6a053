using System;
using UnityEngine;

/// <summary>
/// A cell of the network: the laser and explosions wear its health down, and at zero it is captured.
/// </summary>
public class BaseCell : MonoBehaviour
{
    public bool IsImmuneToExplosions;
    public bool IsImmuneToLaser;
    public float Health = 100f;
    public bool IsCaptured;
    public SpriteRenderer _spriteRenderer;
    [SerializeField] private Color _capturedColor = new Color(.4f, 1f, .4f);

    [NonSerialized] public BaseCellGroup Group;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void OnTakeDamage(float amount)
    {
        if (IsCaptured) return;
        Health -= amount;
        if (Health <= 0f) OnCapture();
    }

    /// <summary>
    /// Captures the cell once; its group is captured when all of its cells are.
    /// </summary>
    public virtual void OnCapture()
    {
        if (IsCaptured) return;
        IsCaptured = true;
        Health = 0f;
        _spriteRenderer.color = _capturedColor;
        if (Group != null && Group.Cells.TrueForAll(cell => cell.IsCaptured)) Group.OnCapture();
    }

    public bool IsMemberOfGroup(ExplosiveCellGroup group)
    {
        return Group == group;
    }

    public void SetLayer(string layerName)
    {
        gameObject.layer = LayerMask.NameToLayer(layerName);
    }
}
