/*
 * Marks the object in the editor with a small yellow gizmo sphere.
 */
using UnityEngine;

public class PlacementObject : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.25f);
    }
}
