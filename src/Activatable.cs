/*
 * Abstract Unity component base; subclasses define activation with arguments and deactivation.
 */
using UnityEngine;

public abstract class Activatable : MonoBehaviour
{
    public abstract void Activate(cActivatableArgs a_Args);

    public abstract void Deactivate();
}
