/*
 * Adds GetBounds to Renderer, which returns the renderer's world bounds but moves zero-size bounds
 * onto the object's transform position.
 */
using UnityEngine;

namespace TalveLio
{
    public static class RendererExtensions
    {
        public static Bounds GetBounds(this Renderer renderer)
        {
            var bounds = renderer.bounds;
            // Only the centre moves; the size stays zero, so the result is a point at the object's
            // position.
            if (bounds.size == Vector3.zero)
            {
                // If the object doesn't have a size the bounds center will be Vector3.zero
                // Fall back to using the object's position as the bounds center
                bounds.center = renderer.GetComponent<Transform>().position;
            }

            return bounds;
        }
    }
}
