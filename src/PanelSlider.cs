using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pages through a row of menu panels: one panel shows at a time and slides in from the side it
/// comes from, while the others wait off screen. The next and previous buttons call NextPanel and
/// PreviousPanel; the "BackButton" child is placed by MenuState. The levels slider gets its panels
/// from the LevelsState below it.
/// </summary>
public class PanelSlider : MonoBehaviour
{
	private const float SLIDE_DISTANCE = 1280f;
	private const float SLIDE_TIME = 0.3f;

	public List<GameObject> panels;
	public GameObject nextButton;
	public GameObject previousButton;

	private int currentPanel;
	private bool controlsShown = true;

	void Start()
	{
		// LevelsState builds its panels once the menu has loaded the levels in its Awake.
		LevelsState levelsState = GetComponentInChildren<LevelsState>();
		if( levelsState != null )
		{
			panels = levelsState.CreateLevelPanels();
		}
		SetCurrentPanel(currentPanel);
	}

	public int GetCurrentPanel()
	{
		return currentPanel;
	}

	public void SetCurrentPanel(int panel)
	{
		// A later panel comes in from the right, an earlier one from the left.
		float from = panel > currentPanel ? SLIDE_DISTANCE : (panel < currentPanel ? -SLIDE_DISTANCE : 0f);
		// A panel the menu has destroyed (the prize panel of a game without a prize) is left out.
		panels.RemoveAll(p => p == null);
		currentPanel = panel;
		// Every page stays active (the help scene finds its list on a page by name); the pages not
		// shown wait off screen, one slide distance per page away.
		for( int i = 0; i < panels.Count; ++i )
		{
			LeanTween.cancel(panels[i]);
			Vector3 place = panels[i].transform.localPosition;
			panels[i].transform.localPosition = new Vector3((i - currentPanel) * SLIDE_DISTANCE, place.y, place.z);
		}

		GameObject current = panels[currentPanel];
		Vector3 position = current.transform.localPosition;
		current.transform.localPosition = new Vector3(from, position.y, position.z);
		LeanTween.moveLocalX(current, 0f, SLIDE_TIME).setEase(LeanTweenType.easeOutCirc);
		UpdateControls();
	}

	public void ShowControls(bool show)
	{
		controlsShown = show;
		UpdateControls();
	}

	/// <summary>
	/// No previous button on the first panel, no next button on the last.
	/// </summary>
	private void UpdateControls()
	{
		previousButton.SetActive(controlsShown && currentPanel > 0);
		nextButton.SetActive(controlsShown && currentPanel < panels.Count - 1);
	}

	private void NextPanel()
	{
		SetCurrentPanel(currentPanel + 1);
	}

	private void PreviousPanel()
	{
		SetCurrentPanel(currentPanel - 1);
	}
}
