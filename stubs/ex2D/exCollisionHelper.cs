// Stand-in for the ex2D sprite kit's collision helper (exCollisionHelper): a collider sized to the sprite, text or border beside it.
using System;
using UnityEngine;

/// <summary>
/// Gives its object a box or mesh collider covering the drawn rectangle of the plane beside it, and keeps it that
/// size each frame while autoResizeCollision is set.
/// </summary>
public class exCollisionHelper : MonoBehaviour
{
	public bool autoResizeCollision;
	public bool autoLength;

	exPlane Plane { get { return GetComponent<exPlane>(); } }

	public void AddBoxCollider()
	{
		if (GetComponent<BoxCollider>() == null) gameObject.AddComponent<BoxCollider>();
		UpdateCollider();
	}

	public void AddMeshCollider()
	{
		MeshCollider m = GetComponent<MeshCollider>();
		if (m == null) m = gameObject.AddComponent<MeshCollider>();
		if (m.sharedMesh == null) m.sharedMesh = new Mesh();
		UpdateCollider();
	}

	/// <summary>Sizes the collider to the plane's drawn rectangle (one unit deep).</summary>
	public void UpdateCollider()
	{
		exPlane plane = Plane;
		if (plane == null) return;
		Rect r = plane.LocalRect;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.center = new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0);
			box.size = new Vector3(r.width, r.height, 1);
		}
		MeshCollider mesh = GetComponent<MeshCollider>();
		if (mesh != null)
		{
			if (mesh.sharedMesh == null) mesh.sharedMesh = new Mesh();
			plane.FillQuad(mesh.sharedMesh);
		}
	}

	void LateUpdate() { if (autoResizeCollision) UpdateCollider(); }
}
