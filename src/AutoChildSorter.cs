using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AutoChildSorter
{
	/// <summary>
	/// Orders a_Parent's children by the number in the a_Column-th Text of each child, highest
	/// first. A text that is not a number counts as 0.
	/// </summary>
	public static void RunSort(Transform a_Parent, int a_Column) {
		List<Transform> t_Children = new List<Transform>();
		for (int i = 0; i < a_Parent.childCount; ++i) {
			t_Children.Add(a_Parent.GetChild(i));
		}

		t_Children.Sort((a_Left, a_Right) => ColumnValue(a_Right, a_Column).CompareTo(ColumnValue(a_Left, a_Column)));

		for (int i = 0; i < t_Children.Count; ++i) {
			t_Children[i].SetSiblingIndex(i);
		}
	}

	private static float ColumnValue(Transform a_Row, int a_Column) {
		float t_Value;
		float.TryParse(a_Row.GetComponentsInChildren<Text>()[a_Column].text, out t_Value);
		return t_Value;
	}
}
