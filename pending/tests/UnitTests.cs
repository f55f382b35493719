using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Units, navigation and combat on a small navmesh: an L of three 10x10 squares, 0 (x 0-10, z 0-10),
/// 1 (x 10-20, z 0-10) and 2 (x 10-20, z 10-20), so 0 and 2 meet only through 1.
/// </summary>
public class UnitTests : GameTest
{
	static NavMesh.MeshEdge Edge(int from, int to, int fromPoly, int toPoly)
	{
		return new NavMesh.MeshEdge { m_fromVert = from, m_toVert = to, m_fromPoly = fromPoly, m_toPoly = toPoly };
	}

	/// <summary>The mesh as the scene's NavMesh holds it: clockwise polygons, walls with no poly on
	/// one side, and the first-move table (the edge to take from a poly toward another).</summary>
	static NavMesh MakeNavMesh()
	{
		NavMesh nm = null;
		Engine.BuildScene(() =>
		{
			nm = new GameObject("NavMesh").AddComponent<NavMesh>();
			nm.m_meshVerts = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 10), new Vector3(10, 0, 0),
				new Vector3(20, 0, 0), new Vector3(20, 0, 10), new Vector3(10, 0, 20), new Vector3(20, 0, 20) };
			nm.m_meshEdges = new List<NavMesh.MeshEdge> { Edge(0, 1, 0, -1), Edge(1, 2, 0, -1), Edge(2, 3, 0, 1), Edge(3, 0, 0, -1),
				Edge(2, 5, 1, 2), Edge(5, 4, 1, -1), Edge(4, 3, 1, -1), Edge(2, 6, 2, -1), Edge(6, 7, 2, -1), Edge(7, 5, 2, -1) };
			nm.m_meshPolyEdgeIndices = new List<int> { 0, 1, 2, 3, 2, 4, 5, 6, 7, 8, 9, 4 };
			nm.m_meshPolyEdgeCounts = new List<int> { 4, 4, 4 };
			nm.m_firstMoveIndices = new List<int> { -1, 2, 2, 2, -1, 4, 4, 4, -1 };
		});
		Run(0.1f);
		return nm;
	}

	[Fact]
	public void NavMeshPathsThroughTheNeighbourSnapsOntoTheMeshAndSeesWalls()
	{
		NavMesh nm = MakeNavMesh();

		// From square 0 to square 2 the way goes round the corner (10,10) that square 1 shares.
		NavPath path = new NavPath();
		path.Prep(nm, new Vector3(5, 0, 5));
		path.SetDest(new Vector3(15, 0, 18));
		Vector3 dir = path.GetDir(new Vector3(5, 0, 5));
		Assert.True(Vector3.Angle(dir, new Vector3(1, 0, 1)) < 1f, "dir " + dir);

		// Above square 0: snapped onto its top edge.
		Vector3 snapped = nm.ClosestOnMesh(new Vector3(3, 0, 14));
		Assert.True((snapped - new Vector3(3, 0, 10)).magnitude < 0.01f, "snapped " + snapped);

		Assert.True(nm.LosIntersect(new Vector3(5, 0, 8), new Vector3(15, 0, 18)));
		Assert.False(nm.LosIntersect(new Vector3(5, 0, 2), new Vector3(15, 0, 15)));
	}

	/// <summary>A follower; with a radius it also blocks others as a circle.</summary>
	static NavFollower MakeFollower(string name, Vector3 pos, float speed, float blockRadius = 0f)
	{
		NavFollower f = null;
		Engine.BuildScene(() =>
		{
			GameObject go = new GameObject(name);
			go.transform.position = pos;
			f = go.AddComponent<NavFollower>();
			f.m_speed = speed;
			f.m_averageDirFactor = 1f;
			f.m_completionDistance = 0.5f;
			f.m_maxFacingDelta = 720f;
			if (blockRadius > 0f)
			{
				NavBlocker b = go.AddComponent<NavBlocker>();
				b.m_blockerType = NavBlocker.BlockerType.CIRCLE;
				b.m_blocking = 1;
				b.m_override = true;
				b.m_overrideMin = new Vector3(-blockRadius, 0, -blockRadius);
				b.m_overrideMax = new Vector3(blockRadius, 0, blockRadius);
			}
		});
		return f;
	}

	static GameObject MakeMarker(Vector3 pos)
	{
		GameObject go = new GameObject("Marker");
		go.transform.position = pos;
		return go;
	}

	[Fact]
	public void FollowerWalksRoundTheCornerToItsDestination()
	{
		NavMesh nm = MakeNavMesh();
		NavFollower f = MakeFollower("Follower", new Vector3(5, 0, 5), 4f);
		f.PrepNav(nm);
		f.Seek(new NavTargetQuery { Target = MakeMarker(new Vector3(15, 0, 18)) });

		bool crossedSquare1 = false;
		for (int i = 0; i < 30 * 8; i++)
		{
			Engine.Step(1f / 30f);
			Vector3 p = f.transform.position;
			crossedSquare1 |= p.x > 10f && p.z < 10f;
			Assert.False(p.x < 10f && p.z > 10f, "through the wall at " + p);
		}
		Assert.True(crossedSquare1);
		Assert.True((f.transform.position - new Vector3(15, 0, 18)).magnitude < 0.6f, "at " + f.transform.position);
	}

	[Fact]
	public void TwoBlockersKeepApart()
	{
		NavMesh nm = MakeNavMesh();
		NavFollower walker = MakeFollower("Walker", new Vector3(2, 0, 5), 4f, 0.5f);
		NavFollower standing = MakeFollower("Standing", new Vector3(8, 0, 5), 4f, 0.5f);
		standing.m_bPause = true;
		walker.PrepNav(nm);
		walker.Seek(new NavTargetQuery { Target = MakeMarker(standing.transform.position) });
		Run(3f);

		// The two circles of radius 0.5 touch and stop there.
		float gap = (walker.transform.position - standing.transform.position).magnitude;
		Assert.True(gap > 0.9f && gap < 1.3f, "gap " + gap);
	}
}
