/*
 * Downloads a high-score list, fills a template row for each record, and clones it under a
 * container with alternating background colours, then removes the template and sorts the rows.
 * Activate shows the retrieving label and starts the download; on error the label reports the
 * failure.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_HighScore : MonoBehaviour {

	[Header("Objects")]
	public Text m_Retreiving;
	public GameObject m_HighScores;

	[Header("Template")]
	public GameObject m_Container;
	public GameObject m_TemplateObj;

	public Image m_Background;
	public Text m_Rank;
	public Text m_Score;
	public Text m_NameBox;

	[Header("Formatting")]
	public Color m_ColourOne = Color.white;
	public Color m_ColourTwo = Color.white;

	void Start() {
	}

	public IEnumerator GetHighScores() {
		WWW www = new WWW ("http://scores.example/game/gethighscores.php");
		yield return www;
		
		if (string.IsNullOrEmpty (www.error)) {
			if (m_HighScores != null) {
				m_HighScores.SetActive(true);
			}
			if (m_Retreiving != null) {
				m_Retreiving.gameObject.SetActive (false);
			}

			string t_Output = www.text;
			// Records are separated by '|', and each must hold at least rank, score and name, in
			// that order, separated by commas.
			string[] t_Scores = t_Output.Split('|');

			bool t_SecondColour = false;
			RectTransform t_Rect = m_TemplateObj.GetComponent<RectTransform>();

			foreach (string t_Score in t_Scores) {
				string[] t_Items = t_Score.Split(',');
				
				// The template's own fields are set before cloning, so each clone captures this
				// record's values.
				m_Rank.text = t_Items[0];
				m_Score.text = t_Items[1];
				m_NameBox.text = t_Items[2];

				if (t_SecondColour) {
					m_Background.color = m_ColourTwo;
				} else {
					m_Background.color = m_ColourOne;
				}

				t_SecondColour = !t_SecondColour;

				GameObject t_Obj = GameObject.Instantiate(m_TemplateObj);
				t_Obj.transform.parent = m_Container.transform;
				
				RectTransform t_RectObj = t_Obj.GetComponent<RectTransform>();
				
				// Offsets are copied from the template after reparenting, so each row keeps the
				// template's layout.
				t_RectObj.offsetMin = t_Rect.offsetMin;
				t_RectObj.offsetMax = t_Rect.offsetMax;
				
				t_RectObj.localScale = Vector3.one;
			}

			// Removed after the loop so only the filled clones remain in the container.
			DestroyImmediate(m_TemplateObj);
			
			AutoChildSorter.RunSort (m_Container.transform, 2);
		} else {
			if (m_Retreiving != null) {
				m_Retreiving.text = "Unable to Connect";
			}
		}
	}

	public void Activate() {
		if (m_HighScores != null) {
			m_HighScores.SetActive(false);
		}
		if (m_Retreiving != null) {
			m_Retreiving.gameObject.SetActive (true);
		}
		StartCoroutine(GetHighScores());
	}
	public void Show() {
		gameObject.SetActive (true);
	}
	public void Hide() {
		gameObject.SetActive (false);
	}
}
