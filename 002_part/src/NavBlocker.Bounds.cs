using UnityEngine;

/// <summary>
/// The other half of NavBlocker: the local bounds a blocker shape is built from.
/// </summary>
public partial class NavBlocker
{
    /// <summary>
    /// Gives the blocker's bounds in local space and the matrix that takes them to the world. They
    /// come from the object's mesh, or from m_overrideMin/m_overrideMax when useOverride is set or
    /// no mesh is found. Returns whether the override bounds were used, which becomes m_override.
    /// </summary>
    bool CreateBounds(out Bounds localBounds, out Matrix4x4 localToWorld, bool useOverride)
    {
        localToWorld = transform.localToWorldMatrix;
        localBounds = new Bounds();
        if (!useOverride)
        {
            Mesh mesh = FindMesh(ref localToWorld);
            if (mesh != null)
            {
                localBounds = mesh.bounds;
                return false;
            }
        }
        localBounds.SetMinMax(m_overrideMin, m_overrideMax);
        return true;
    }
}
