using UnityEngine;
using System.Collections.Generic;

// Script to generating on screen some cool 3d walls
public class ProceduralFence : MonoBehaviour
{
#region Rendering

	[Header("Settings")]
	[SerializeField] private ProceduralWallParams[] walls;

	[Header("Visuals")]
	[SerializeField] private Mesh wallMesh; // the mesh of one segment
	[Space(10)]
	[SerializeField] private Material wallMaterial; // the material of one segment

	// the current mesh settings
	List<Matrix4x4> wallMatrices = new List<Matrix4x4> ();

	[SerializeField] private float meshWidth = 1; // the mesh's width

	[Header("Modifiers")]
	[SerializeField] private bool applyModifiers = false;
	
	// Start is called just before any of the Update methods are called
	void Start ()
	{
		GenerateWalls ();
		GenerateCollisions();
	}
	
	Matrix4x4 ConstructModifiersMatrix(ProceduralFenceMeshModifier modifier) => 
		Matrix4x4.TRS(modifier.translation, Quaternion.Euler (modifier.rotation), modifier.scale);

	// Update segments transforms
	void GenerateWalls ()
	{
		wallMatrices.Clear ();

		// if no walls, don't

		if (walls == null || walls.Length == 0)
		{
			return;
		}

		foreach (var wall in walls)
		{
			// Each wall gets its own modifier matrix, which is used only when applyModifiers is
			// set.
			GenerateWall(wall, modifiersMatrix: ConstructModifiersMatrix(wall.modifiers));
		}
	}
	
	void GenerateWall(ProceduralWallParams wall, Matrix4x4 modifiersMatrix)
	{
		// Widths under 0.01 are rejected so the segment count and scale never divide by a value
		// close to zero.
		// are points correctly formatted?
		if (meshWidth < 0.01f)
		{
			return;
		}

		if (wall.pointA == null)
		{
			return;
		}

		if (wall.pointB == null)
		{
			return;
		}

		// do initial calculations

		// do the start and end point have a certain direction to them?
		Vector3 start = wall.pointA.position;
		Vector3 end = wall.pointB.position;
		Vector3 dir = Vector3.Normalize (end - start);

		// how long is the wall?
		float dist = Vector3.Distance (start, end);

		// calculate the number of segments to be as close to min width as possible
		int segmentCount = Mathf.Max ((int)((dist + meshWidth * 0.5f) / meshWidth), 1);
		// recalculate that length so that there are 'segmentCount' that fit the length + overlap
		float adjustedSegmentLength = (dist - meshWidth * segmentCount) / segmentCount + meshWidth; 

		// for every segment:
		for (int i = 0; i < segmentCount; i++)
		{
			// loctaion maths
			Vector3 from = start + i * adjustedSegmentLength * dir;
			Vector3 to = start + (i + 1) * adjustedSegmentLength * dir;
			Vector3 center = (from + to) / 2;

			// what should this segment's z scale be?
			float scale = Vector3.Distance (from, to) / meshWidth;

			// generate a matrix to the transform the segment to the location and orientation we want
			// and add it to the segment matrices list
			Vector3 scaleVector = new Vector3 (1, 1, scale);
			Matrix4x4 trs = Matrix4x4.identity;
			trs.SetTRS (center, Quaternion.LookRotation (dir), scaleVector);

			if (applyModifiers)
			{
				// Applied on the right, so the modifier acts in the segment's local space.
				trs *= modifiersMatrix; // modifiers will always apply in the obj's local position
			}
			
			wallMatrices.Add (trs);
		}
	}

	// Render procidural spline segments
	void Update ()
	{
		RenderWalls ();
	}

	void RenderWalls ()
	{
		// if no walls, don't
		if (wallMatrices == null || wallMatrices.Count == 0)
		{
			return;
		}

		if (walls == null || walls.Length == 0)
		{
			return;
		}

		// if we don't have a wall mesh or wall material, don't
		if (!wallMesh || !wallMaterial)
		{
			return;
		}

		// draw a bunch of wall segments
		Graphics.DrawMeshInstanced (wallMesh, 0, wallMaterial, wallMatrices);
	}
	
	void DrawSegment(Matrix4x4 wallMatrix)
	{
		wallMatrix.lossyScale.Set(.5f, 2f, 1f);
		Gizmos.matrix = wallMatrix;
		Gizmos.DrawCube(Vector3.zero, Vector3.one);
	}

#endregion

#region Collisions

	[Header("Collisions")]
	[SerializeField] private bool AutoGenerateCollisions = true;
	[SerializeField] ProceduralFenceCollisionsSettings collisionsSettings = new ProceduralFenceCollisionsSettings()
	{
		thickness = 1,
		height = 7,
		verticalOffset = 0
	};

	void GenerateCollisions()
	{
		// Unlike GenerateWalls, this has no null checks, so each wall here needs both of its
		// points assigned.
		foreach (var wall in walls)
		{
			if (wall.generateCollisions)
			{
				GenerateCollider(
					fromPos: wall.pointA.position,
					toPos: wall.pointB.position,
					height: collisionsSettings.height,
					thickness: collisionsSettings.thickness, 
					verticalOffset: collisionsSettings.verticalOffset, 
					holder: transform,
					name: $"[{wall.name}] Collider");
			}
		}
	}

	void GenerateCollider(Vector3 fromPos, Vector3 toPos, float height, float thickness, float verticalOffset, Transform holder, string name)
	{
		var centerPos = (fromPos + toPos) / 2;
		var rotation = Quaternion.LookRotation(toPos - fromPos);
		var length = Vector3.Distance(fromPos, toPos);

		var go = new GameObject(name);
		go.transform.SetParent(holder, false);
		// Raised by half its height so the box sits on top of the offset rather than being centred
		// on it.
		go.transform.position = centerPos + new Vector3(0, height / 2 + verticalOffset);
		go.transform.rotation = rotation;

		var boxCollider = go.AddComponent<BoxCollider>();
		// Z runs along the wall because the rotation looks from fromPos toward toPos.
		boxCollider.size = new Vector3(thickness, height, length);
		boxCollider.center = Vector3.zero;
	}

	#endregion
}
