using System;
using UnityEngine;

namespace App.Game.Actions
{
	public class ActionSnap : MonoBehaviour
	{
		private System.Action CompletionHandler { get; set; }
		
		private bool CameraFlag
		{
			set
			{
				Check(value, _playerFlag);
			}
			get
			{
				return _cameraFlag;
			}
		}
		private bool PlayerFlag
		{
			set
			{
				Check(_cameraFlag, value);
			}
			get
			{
				return _playerFlag;
			}
		}
		
		private bool _cameraFlag;
		private bool _playerFlag;
		
		private void Check(bool cameraFlag, bool playerFlag)
		{
			if (_cameraFlag == cameraFlag &&
			    _playerFlag == playerFlag) {
				return;
			}
			
			_cameraFlag      = cameraFlag;
			_playerFlag      = playerFlag;
			
			if (_cameraFlag &&
			    _playerFlag &&
			    CompletionHandler != null) {
				CompletionHandler();
				CompletionHandler = null;
			}
		}
		
		public void CameraComplete()
		{
			CameraFlag = true;
		}
		
		public void PlayerComplete()
		{
			PlayerFlag = true;
		}
		
		public void Reset(System.Action completionHandler)
		{
			_cameraFlag			= false;
			_playerFlag			= false;
			CompletionHandler	= completionHandler;
		}
	}
}
