/// <summary>
/// Passed to Activatable.Activate; carries nothing yet.
/// </summary>
public class cActivatableArgs
{
}
