using UnityEngine;

/// <summary>
/// Marks a field as shown in the Inspector but not editable there.
/// </summary>
public class ShowOnlyAttribute : PropertyAttribute
{
}
