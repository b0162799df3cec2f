/*
 * Triangulates a polygon given as 3D points by ear clipping. Main takes the bounding box, keeps
 * the two widest axes and drops the thinnest, then Triangulation clips ears in that 2D plane using
 * _area for winding, _snip for ear tests and _insideTriangle for containment. Patch returns the
 * flat triangle index list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriPoly {
	private Vector3[] mInputPoints;
	private Vector3[] mPoints;
	private int[] Indices;
	private int[] V;
	private List<int> mIndices = new List<int>();
	public TriPoly() {
		
	}
	/// <summary>
	/// Fewer than three points leaves Indices as the previous call set it, null on a first call; a
	/// failed triangulation gives the single value -1.
	/// </summary>
	public int[] Patch(Vector3[] Points) {
		mInputPoints = Points;
		mIndices.Clear();
		Main();
		return Indices;
	}
	
	private bool Main() {
		bool bMain = false;
		if (mInputPoints != null && mInputPoints.Length > 2) {
			bMain = true;
			Vector3 v3Min = mInputPoints[0];
			Vector3 v3Max = mInputPoints[0];
			foreach (Vector3 v3 in mInputPoints) {
				if (v3.x < v3Min.x) {
					v3Min.x = v3.x;
				}
				if (v3.y < v3Min.y) {
					v3Min.y = v3.y;
				}
				if (v3.z < v3Min.z) {
					v3Min.z = v3.z;
				}
				if (v3.x > v3Max.x) {
					v3Max.x = v3.x;
				}
				if (v3.y > v3Max.y) {
					v3Max.y = v3.y;
				}
				if (v3.z > v3Max.z) {
					v3Max.z = v3.z;
				}
			}
			float w = v3Max.x - v3Min.x;
			float h = v3Max.y - v3Min.y;
			float d = v3Max.z - v3Min.z;
			int cutAxis = 0;
			int w1;
			int h1;
			// A polygon as wide as it is high, and flat in z, takes the first branch; other ties
			// fall through to the last, so with w == h == d the cut axis is z.
			if (w >= h && w > d) {
				cutAxis = 0;
				if (h > d) {
					w1 = 1;
					h1 = 2;
				} else {
					w1 = 2;
					h1 = 1;
				}
			} else if (h > w && h > d) {
				cutAxis = 1;
				if (w > d) {
					w1 = 0;
					h1 = 2;
				} else {
					w1 = 2;
					h1 = 0;
				}
			} else {
				cutAxis = 2;
				if (w > h) {
					w1 = 0;
					h1 = 1;
				} else {
					w1 = 1;
					h1 = 0;
				}
			}
			mPoints = new Vector3[mInputPoints.Length];
			Vector3 v;
			v = Vector3.zero;
			for (int i = 0; i < mInputPoints.Length; i++) {
				v = mInputPoints[i];
				// Each point is reordered to (cut axis, w1, h1) and triangulation reads only x and
				// y, so the thinnest axis h1 is ignored.
				mPoints[i] = new Vector3(v[cutAxis], v[w1], v[h1]);
			}
			
			Triangulation();
			if (mIndices.Count > 2) {
				Indices = new int[mIndices.Count];
				for (int i = 0; i < mIndices.Count; i++) {
					Indices[i] = mIndices[i];
				}
			} else {
				bMain = false;
				Indices = new int[1];
				Indices[0] = -1;
			}
		}
		return bMain;
	}
	private void Triangulation() {
		int n = mPoints.Length;

		V = new int[n];

    bool reverse = false;
    // A positive signed area means counter-clockwise input, e.g. the unit square
    // (0,0),(1,0),(1,1),(0,1) gives 1 and keeps V in order; otherwise V is reversed so clipping
    // always walks counter-clockwise.
    if ( 0.0f < _area() ) {
			for (int v=0; v<n; v++) {
				V[v] = v;
			}
    } else {
			reverse = true;
			for (int v=0; v<n; v++) {
				V[v] = (n - 1) - v;
			}
    }

    int nv = n;
    int count = 2*nv;
    int tris = 0;
    int v2 = nv-1;
    while ( 2 < nv ) {
      // Each failed ear test uses up one try; after 2*nv failures in a row, for instance with
      // crossing edges, it stops and keeps the triangles found so far.
      if( 0 >= (count--) ) {
        return;
      }
      int v0 = v2;
      if ( nv <= v0 ) v0 = 0;

      v2 = v0 + 1;
      if ( nv <= v2 ) v2 = 0;

      int v1 = v2 + 1;
      if ( nv <= v1 ) v1 = 0;
      if ( _snip(v0,v2,v1,nv) ) {

        int iv0 = V[v0];
        int iv2 = V[v2];
        int iv1 = V[v1];
        // Each branch writes the triangle against the input polygon's own direction, so output
        // winding is the same for either input order.
        if (reverse) {
        	mIndices.Add(iv0);
        	mIndices.Add(iv2);
        	mIndices.Add(iv1);
        } else {
        	mIndices.Add(iv1);
        	mIndices.Add(iv2);
        	mIndices.Add(iv0);
        }
        tris++;

        int s,t;

        // The clipped middle vertex v2 is removed by shifting V left; a square thus yields two
        // triangles, six indices.
        s=v2;
        for( t=v2+1; t<nv; t++) {
        	V[s] = V[t]; s++;
        }

        nv--;
        count = 2 * nv;
      }
    }
  }
	
	private float _area()
  {
    int n = mPoints.Length;
    float A = 0.0f;
    for(int p=n-1, q=0; q<n; p=q++) {
			Vector3 pval = mPoints[p];
			Vector3 qval = mPoints[q];
			A += pval.x * qval.y - qval.x * pval.y;
    }
    return (A*0.5f);
  }
	
	private bool _snip(int u, int v, int w, int n)
	{
		int p;
		Vector3 A;
		A = mPoints[V[u]];

		Vector3 B;
		B = mPoints[V[v]];

		Vector3 C;
		C = mPoints[V[w]];

		// A cross product under float.Epsilon means a reflex or collinear corner, which cannot be
		// an ear.
		if ( float.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))) ) {
			return false;
		}

		for (p=0; p<n; p++) {
			if ((p == u) || (p == v) || (p == w)) continue;
			
			Vector3 P; 
			P = mPoints[V[p]];

			if (_insideTriangle(A,B,C,P)) return false;
		}
		return true;
	}

	private bool _insideTriangle(Vector3 A, Vector3 B, Vector3 C, Vector3 P) {
		float 	ax, ay, 
		bx, by,
		cx, cy,
		apx, apy,
		bpx, bpy,
		cpx, cpy;
		ax = C.x - B.x; ay = C.y - B.y;
		bx = A.x - C.x; by = A.y - C.y;
		cx = B.x - A.x; cy = B.y - A.y;
		apx = P.x - A.x; apy = P.y - A.y;
		bpx = P.x - B.x; bpy = P.y - B.y;
		cpx = P.x - C.x; cpy = P.y - C.y;
		
		float aCROSSbp, cCROSSap, bCROSScp;
		
		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;
		
		// Points on an edge count as inside, so a vertex touching a candidate triangle blocks that
		// ear.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
