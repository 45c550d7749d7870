/*
 * After the base scene start, sets the child HomeButton to navigate to the "Title" scene at once,
 * then shows the button one second later from a coroutine.
 */
using System;
using System.Collections;
using TalsaVio;
using UnityEngine;

public class GameSceneController : BaseSceneController
{
	
	private HomeButton m_HomeButton;
	/// <summary>
	/// Uses Unity's object truth test, so a destroyed button is looked up again.
	/// </summary>
	public HomeButton HomeButton { get { m_HomeButton = m_HomeButton ? m_HomeButton : GetComponentInChildren<HomeButton>(); return m_HomeButton; } }

	protected override void Start()
	{
		
		base.Start();
						
		InitHomeButton();
		
	}
	
	private void InitHomeButton()
	{
		
		HomeButton.Action	= HomeAction;
		
		StartCoroutine(ShowHomeButtonAfterDelay(1.0f));
		
	}

	private void HomeAction()
	{
		
		NavigateToScene("Title");
		
	}
	
	private IEnumerator ShowHomeButtonAfterDelay(float delay)
	{
		
		yield return new WaitForSeconds(delay);
		
		HomeButton.Show();
		
	}
	
}
