using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ModifiedShadow : Shadow
{
	public ModifiedShadow()
	{}
	
	/// <summary>
	/// Each vertex in [start, end) is kept as the offset, tinted shadow at index i, and an
	/// untouched copy is appended. The shadow is drawn first, so it sits behind the appended copy.
	/// </summary>
	protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
	{
		int num = verts.Count + (end - start);
		if (verts.Capacity < num)
		{
			verts.Capacity = num;
		}
		for (int i = start; i < end; i++)
		{
			UIVertex item = verts[i];
			verts.Add(item);
			Vector3 position = item.position;
			position.x += x;
			position.y += y;
			item.position = position;
			Color32 color2 = color;
			
			if (useGraphicAlpha)
			{
				// Alpha is a tenth of the source alpha, so 255 becomes 25.
				color2.a = (byte)( (verts[i].color.a) / 10 );
			}
			item.color = color2;
			verts[i] = item;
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
		// Does nothing here; subclasses override ModifyVertices to change the list.
		ModifyVertices(list);
		// Cleared before re-adding so the vertices are not doubled.
		vh.Clear();
		vh.AddUIVertexTriangleStream(list);
	}
	public virtual void ModifyVertices(List<UIVertex> verts) {}
}
