/*
 * Shadow variant that reads the mesh as a triangle stream, passes it to an overridable vertex
 * hook, and rebuilds the mesh from the result; ApplyShadow is a helper for such hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ModifiedShadow : Shadow
{
	protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
	{
		int neededCapacity = verts.Count + (end - start);
		if (verts.Capacity < neededCapacity)
		{
			verts.Capacity = neededCapacity;
		}
		for (int i = start; i < end; i++)
		{
			UIVertex vertex = verts[i];
			// The original is appended while index i becomes the offset shadow copy, so shadows
			// come first and originals draw over them.
			verts.Add(vertex);
			Vector3 position = vertex.position;
			position.x += x;
			position.y += y;
			vertex.position = position;
			Color32 shadowColor = color;
			
			if (useGraphicAlpha)
			{
				shadowColor.a = (byte)(verts[i].color.a / 10);
			}
			vertex.color = shadowColor;
			verts[i] = vertex;
		}
	}
	
	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
		{
			return;
		}
		
		List<UIVertex> list = new List<UIVertex>();
		vh.GetUIVertexStream(list);
		ModifyVertices(list);
		vh.Clear();
		vh.AddUIVertexTriangleStream(list);
	}
	/// <summary>
	/// Empty here, so the base pass leaves the mesh unchanged.
	/// </summary>
	public virtual void ModifyVertices(List<UIVertex> verts) {}
}
