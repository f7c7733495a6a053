using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cells joined by connections: capturing all of them captures the group, and capturing the group
/// captures all of them.
/// </summary>
public class BaseCellGroup : MonoBehaviour
{
    public List<BaseCell> Cells;
    public bool IsCaptured;
    [SerializeField] private GameObject _connectionPrefab;

    private void Awake()
    {
        foreach (var cell in Cells) cell.Group = this;
    }

    /// <summary>
    /// Spawns a connection between each pair of neighbouring cells.
    /// </summary>
    public void SpawnConnections()
    {
        for (int i = 1; i < Cells.Count; i++)
        {
            Vector2 from = Cells[i - 1].transform.position;
            Vector2 to = Cells[i].transform.position;
            var angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
            Instantiate(_connectionPrefab, (from + to) / 2f, Quaternion.Euler(0, 0, angle)).transform.SetParent(transform);
        }
    }

    public virtual void OnCapture()
    {
        if (IsCaptured) return;
        IsCaptured = true;
        foreach (var cell in Cells) cell.OnCapture();
    }
}
