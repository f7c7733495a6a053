// Stand-in for Unity's 2D physics (not the real engine): circle colliders only, layers, raycasts and
// overlap queries. Trigger enter and exit events are raised by Engine.Step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Collider2D : Behaviour
{
    public bool isTrigger;
}

public class CircleCollider2D : Collider2D
{
    public float radius = .5f;
    internal float WorldRadius => radius * Math.Abs(transform.localScale.x);
}

public class PointEffector2D : Behaviour
{
    public float forceMagnitude;
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector2 point, normal;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
}

public struct LayerMask
{
    private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };

    /// <summary>Built-in layer names first; any other name gets the next free layer when first asked for.</summary>
    public static int NameToLayer(string layerName)
    {
        // An unknown name is added as a new layer here, unlike Unity, which returns -1 for it.
        if (!names.Contains(layerName)) names.Add(layerName);
        return names.IndexOf(layerName);
    }

    public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
}

public static class Physics2D
{
    public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
        Engine.ignoredLayers[layer1, layer2] = Engine.ignoredLayers[layer2, layer1] = ignore;

    private static IEnumerable<CircleCollider2D> Colliders(int layerMask) =>
        Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
        Colliders(layerMask).Where(c => Vector2.Distance(point, c.transform.position) <= radius + c.WorldRadius).ToArray<Collider2D>();

    /// <summary>The nearest circle the ray enters; circles around the origin are not hit.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        direction = direction.normalized;
        var nearest = new RaycastHit2D();
        var nearestDistance = distance;
        foreach (var circle in Colliders(layerMask))
        {
            Vector2 centre = circle.transform.position;
            var offset = origin - centre;
            var b = Vector2.Dot(offset, direction);
            var c = Vector2.Dot(offset, offset) - circle.WorldRadius * circle.WorldRadius;
            var discriminant = b * b - c;
            // A circle that holds the origin is skipped here; Unity by default hits it at the
            // origin.
            if (c <= 0f || b > 0f || discriminant < 0f) continue;
            var t = -b - (float)Math.Sqrt(discriminant);
            if (t > nearestDistance) continue;
            nearestDistance = t;
            var point = origin + direction * t;
            nearest = new RaycastHit2D { collider = circle, point = point, normal = (point - centre).normalized };
        }
        return nearest;
    }
}
