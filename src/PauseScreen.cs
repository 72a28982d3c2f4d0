/*
 * Shows or hides one pause-menu panel by switching its CanvasGroup's visibility and input, and
 * forwards its button actions to the PauseMenu found among its parents.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class PauseScreen : MonoBehaviour 
{
	public UnityEngine.UI.Selectable initialSelection;
	private PauseMenu pauseMenu;
	
	private CanvasGroup canvasGroup;
	
	public void Show()
	{
		this.canvasGroup.alpha = 1;
		this.canvasGroup.interactable = true;
		this.canvasGroup.blocksRaycasts = true;
		
		// Gives keyboard or gamepad navigation a starting control when one is assigned.
		if(initialSelection) initialSelection.Select();
	}
	
	public void Hide()
	{
		this.canvasGroup.alpha = 0;
		this.canvasGroup.interactable = false;
		this.canvasGroup.blocksRaycasts = false;
	}
	
	protected virtual void Awake()
	{
		this.pauseMenu = this.GetComponentInParent<PauseMenu>();
		this.canvasGroup = this.GetComponent<CanvasGroup>();
	}
	
	/// <summary>
	/// Panels begin hidden; Awake must already have fetched the CanvasGroup that Hide changes.
	/// </summary>
	public virtual void Start()
	{
		this.Hide();
	}
	
	public void GoToMainMenu()
	{
		this.pauseMenu.LoadMainMenu();
	}
	
	public void Continue()
	{
		this.pauseMenu.UnpauseGame();
	}
	
	public void Replay()
	{
		this.pauseMenu.ReloadLevel();
	}
	
	public void ShowControls()
	{
	}
}
