/*
 * Waits for two signals, camera done and player done, and runs a stored completion handler once
 * both have arrived; Reset clears both flags and arms a new handler.
 */
using System;
using UnityEngine;

namespace App.Game.Actions
{
	public class ActionSnap : MonoBehaviour
	{
		private System.Action CompletionHandler { get; set; }
		
		private bool IsCameraComplete
		{
			set
			{
				Check(value, _isPlayerComplete);
			}
			get
			{
				return _isCameraComplete;
			}
		}
		private bool IsPlayerComplete
		{
			set
			{
				Check(_isCameraComplete, value);
			}
			get
			{
				return _isPlayerComplete;
			}
		}
		
		private bool _isCameraComplete;
		private bool _isPlayerComplete;
		
		private void Check(bool isCameraComplete, bool isPlayerComplete)
		{
			// Unchanged flags return early, so repeated CameraComplete or PlayerComplete calls
			// cannot rerun the handler.
			if (_isCameraComplete == isCameraComplete &&
			    _isPlayerComplete == isPlayerComplete) {
				return;
			}
			
			_isCameraComplete      = isCameraComplete;
			_isPlayerComplete      = isPlayerComplete;
			
			if (_isCameraComplete &&
			    _isPlayerComplete &&
			    CompletionHandler != null) {
				CompletionHandler();
				// Cleared after the call so the handler runs at most once per Reset.
				CompletionHandler = null;
			}
		}
		
		public void CameraComplete()
		{
			IsCameraComplete = true;
		}
		
		public void PlayerComplete()
		{
			IsPlayerComplete = true;
		}
		
		public void Reset(System.Action completionHandler)
		{
			_isCameraComplete			= false;
			_isPlayerComplete			= false;
			CompletionHandler	= completionHandler;
		}
	}
}
