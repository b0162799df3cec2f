// Stand-in for the game engine's meshes and physics (UnityEngine): Mesh, MeshFilter, MeshCollider,
// the world bounds of renderers and colliders, and Physics.Raycast tested against those bounds.
// Only the members that the viewer calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		readonly List<int[]> subMeshes = new List<int[]>();
		public Bounds bounds;

		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1); }
		}

		public void SetTriangles(int[] triangles, int submesh) { subMeshes[submesh] = triangles; }
		public int[] triangles { get { return subMeshes.SelectMany(t => t).ToArray(); } }

		public void RecalculateBounds()
		{
			bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in vertices) bounds.Encapsulate(v);
		}

		// The box around the mesh's bounds placed by a transform.
		internal Bounds WorldBounds(Transform t)
		{
			Vector3 lo = bounds.min, hi = bounds.max;
			Bounds b = new Bounds(t.TransformPoint(lo), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
			return b;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public Bounds bounds { get { return sharedMesh.WorldBounds(transform); } }
	}

	public static class Physics
	{
		// The nearest enabled mesh collider of an active object whose world box the ray crosses.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (MeshCollider c in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MeshCollider>()))
			{
				float d;
				if (c.enabled && c.sharedMesh != null && Crosses(ray, c.bounds, out d) && d < best)
				{
					best = d;
					hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
				}
			}
			return hitInfo.collider != null;
		}

		static bool Crosses(Ray ray, Bounds b, out float distance)
		{
			float tMin = 0f, tMax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], dir = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Mathf.Abs(dir) < 1e-7f)
				{
					if (o < lo || o > hi) { distance = 0; return false; }
					continue;
				}
				float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax) { distance = 0; return false; }
			}
			distance = tMin;
			return true;
		}
	}
}
