using UnityEngine;

// One wall of a ProceduralFence, from pointA to pointB
[System.Serializable]
public class ProceduralWallParams
{
	public string name;
	public Transform pointA, pointB;
	public bool generateCollisions;
	public ProceduralFenceMeshModifier modifiers;
}

// Offsets each segment's mesh in its local space
[System.Serializable]
public class ProceduralFenceMeshModifier
{
	public Vector3 translation, rotation, scale;
}

// The box colliders generated along the walls
[System.Serializable]
public class ProceduralFenceCollisionsSettings
{
	public float thickness, height, verticalOffset;
}
