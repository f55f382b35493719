/*
 * Draws an editor gizmo at the object's position: a sphere plus three axis-aligned lines through
 * it.
 */
using UnityEngine;

public class JALVANEXPlacementObject : MonoBehaviour {
  public float m_gizmoSize = 0.25f;
  public Color m_gizmoColor = Color.yellow;

  void OnDrawGizmos() {
    Gizmos.color = m_gizmoColor;
    Gizmos.DrawSphere( transform.position, m_gizmoSize );
    
    // Each line runs from -size/2 to +size/2 along one axis, e.g. size 0.25 spans -0.125 to 0.125.
    Gizmos.DrawLine( transform.position - new Vector3( -m_gizmoSize/2, 0, 0 ), transform.position - new Vector3( m_gizmoSize/2, 0, 0 ) );
    Gizmos.DrawLine( transform.position - new Vector3( 0, -m_gizmoSize/2, 0 ), transform.position - new Vector3( 0, m_gizmoSize/2, 0 ) );
    Gizmos.DrawLine( transform.position - new Vector3( 0, 0, -m_gizmoSize/2 ), transform.position - new Vector3( 0, 0, m_gizmoSize/2 ) );
  }
}
