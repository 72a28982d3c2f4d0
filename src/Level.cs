using System.Collections;
using UnityEngine;

public delegate void LevelEvent();

/// <summary>
/// The win and lose sequence shared by the platform, falling and space levels; each subclass
/// supplies its points and its own steps through the abstract hooks. Needs the PauseMenu of the
/// level on the same object.
/// </summary>
public abstract class Level : MonoBehaviour
{
	protected PauseMenu gui;
	
	/// <summary>
	/// Set by the first Win or Lose; later calls do nothing, so a level ends once.
	/// </summary>
	private bool ended;
	
	public event LevelEvent OnWin;
	
	/// <summary>
	/// The points earned in this play.
	/// </summary>
	protected abstract LevelProgressDetail ProgressDetail { get; }
	
	protected abstract void WinDetails(bool playMusic);
	protected abstract void LoseDetails();
	protected abstract void SaveWinDetails();
	protected abstract void CheckForPurchases();
	
	protected virtual void Awake()
	{
		this.gui = this.GetComponent<PauseMenu>();
	}
	
	/// <summary>
	/// Marks the level completed, keeps every point earned now or on an earlier play, saves and
	/// checks achievements as a finished cutscene does, and shows the win end after delay seconds.
	/// </summary>
	public void Win(bool playMusic, float delay)
	{
		if(this.ended)
		{
			return;
		}
		this.ended = true;
		
		string levelName = Application.loadedLevelName;
		GameProgress.instance.EnsureLevel(LevelManager.LookupLevel(levelName));
		LevelProgress saved = GameProgress.instance[levelName];
		saved.completed = true;
		
		LevelProgressDetail detail = this.ProgressDetail;
		if(detail != null)
		{
			saved.detail.FirstPoint |= detail.FirstPoint;
			saved.detail.SecondPoint |= detail.SecondPoint;
			saved.detail.ThirdPoint |= detail.ThirdPoint;
		}
		
		this.SaveWinDetails();
		GameProgress.instance.Save();
		AchievementData.CheckAchievements();
		this.WinDetails(playMusic);
		
		if(this.OnWin != null)
		{
			this.OnWin();
		}
		
		if(delay > 0)
		{
			StartCoroutine(this.ShowWinAfter(delay));
		}
		else
		{
			this.gui.ShowEnd(true);
		}
	}
	
	public void Lose()
	{
		if(this.ended)
		{
			return;
		}
		this.ended = true;
		
		this.LoseDetails();
		this.gui.ShowEnd(false);
	}
	
	private IEnumerator ShowWinAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.gui.ShowEnd(true);
	}
}
