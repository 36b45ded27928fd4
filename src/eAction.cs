/*
 * Enumerates eight action states, from Stopped through Dead, as named values.
 */
using UnityEngine;

public enum eAction {
	Stopped,
	Running,
	Sliding,
	Jumping,
	Halting,
	Failing,
	Recover,
	Dead
}
