/*
 * Loads the stored username into the input field, limits typed characters to letters, digits,
 * hyphen, underscore and space, and writes the text back to player preferences on save.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_NameSaver : MonoBehaviour {
	InputField m_InputField;
	string m_SafeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_ ";

	void Start () {
		m_InputField = GetComponent<InputField>();
		m_InputField.text = PlayerPrefs.GetString("username");
		m_InputField.onValidateInput += delegate(string input, int charIndex, char addedChar) {
			return Validate(addedChar);
		};
	}
	public void SaveName() {
		PlayerPrefs.SetString ("username", m_InputField.text);
		PlayerPrefs.Save ();
	}

	private char Validate(char charToValidate) {
		if (!m_SafeChars.Contains(charToValidate.ToString())) {
			// Returning the null character makes the input field drop the keystroke.
			charToValidate = '\0';
		}

		return charToValidate;
	}
}
