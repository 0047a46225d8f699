using NorlaNex.Popup;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NorlaNex
{
	public class SceneController : MonoBehaviour
	{
		public delegate void OnFinishToLoad(float fProgress);

		private enum SceneState
		{
			Reset = 0,
			Preload,
			Load,
			Unload,
			Postload,
			Ready,
			Run,

			Count,
		}

		private delegate void UpdateDelegate();

		private static OnFinishToLoad onFinishToLoad = null;

		// 싱글턴
		private static SceneController mainController = null;
		public static bool IsActivated { get { return mainController != null; } }
		public static bool IsSwitching { get { return (mainController != null) && mainController.isSwitching == true; } }
		public static EnumSceneNames ThisSceneName
		{
			get
			{
				if (mainController == null)
				{
					return EnumSceneNames._0_Init;
				}

				return mainController.currentSceneName;
			}
		}

		EnumSceneNames prevSceneName, currentSceneName, nextSceneName;
		AsyncOperation resourceUnloadTask = null, sceneLoadTask = null;

		private SceneState sceneState = SceneState.Reset;
		private UpdateDelegate[] updateDelegates;
		private TLog myLog;

		private bool bSceneActivation = true;
		private bool isSwitching = false;

		public static void ActivateScene()
		{
			mainController.sceneLoadTask.allowSceneActivation = true;
		}

		public static void SwitchScene(EnumSceneNames nextSceneName, OnFinishToLoad onFinish = null, bool bSceneActivation = true)
		{
			if (mainController != null && mainController.isSwitching == true)
			{
				// 전환 중인 경우 씬 전환은 중복 실행될 수 없음
				return;
			}

			if (mainController != null)
			{
				if (mainController.currentSceneName == nextSceneName)
				{
#if UNITY_EDITOR
					Debug.Log("SWITHCING ERROR >> CURRENTSCENE == NEXT SCENE");
#endif
				}
				else
				{
					mainController.isSwitching = true;
					mainController.bSceneActivation = bSceneActivation;

					mainController.nextSceneName = nextSceneName;

					onFinishToLoad = onFinish;
				}
			}
		}

		protected void Awake()
		{
			isSwitching = false;
			bSceneActivation = true;

			mainController = this;

			// 생성자 안됨
			updateDelegates = new UpdateDelegate[(int)SceneState.Count];
			updateDelegates[(int)SceneState.Reset] = UpdateSceneReset;
			updateDelegates[(int)SceneState.Preload] = UpdateScenePreload;
			updateDelegates[(int)SceneState.Load] = UpdateSceneLoad;
			updateDelegates[(int)SceneState.Unload] = UpdateSceneUnload;
			updateDelegates[(int)SceneState.Postload] = UpdateScenePostload;
			updateDelegates[(int)SceneState.Ready] = UpdateSceneReady;
			updateDelegates[(int)SceneState.Run] = UpdateSceneRun;

			nextSceneName = currentSceneName = EnumSceneNames._0_Init;

			sceneState = SceneState.Reset;

			myLog = new TLog("SceneController", false);
		
		}

		public EnumSceneNames GetCurrentSceneName()
        {
			return currentSceneName;
        }

		protected void OnDestroy()
		{
			if (updateDelegates != null)
			{
				for (int i = 0; i < (int)SceneState.Count; ++i)
				{
					updateDelegates[i] = null;
				}
				updateDelegates = null;
			}

			if (mainController != null)
			{
				mainController = null;
			}
		}

		private void Update()
		{
			if (updateDelegates[(int)sceneState] != null)
			{
				updateDelegates[(int)sceneState]();
			}
		}

		#region Update Delegate

		private void UpdateSceneReset()
		{
			prevSceneName = currentSceneName;
			currentSceneName = nextSceneName;

			System.GC.Collect();
			sceneState = SceneState.Preload;
		}

		private void UpdateScenePreload()
		{
			sceneLoadTask = null;

			OnCompletedPreload();

			sceneState = SceneState.Load;
		}

		public void OnCompletedPreload()
        {
			sceneLoadTask = SceneManager.LoadSceneAsync(nextSceneName.ToString());
			sceneLoadTask.allowSceneActivation = bSceneActivation; // false면 씬이 이동되지 않는다.
		}

		private void UpdateSceneLoad()
		{
			if (sceneLoadTask != null && onFinishToLoad != null)
			{
				onFinishToLoad(sceneLoadTask.progress);
			}

			if (sceneLoadTask != null && sceneLoadTask.isDone == true)
			{
				sceneState = SceneState.Unload;
			}
		}

		private void UpdateSceneUnload()
		{
			if (resourceUnloadTask == null)
			{
				resourceUnloadTask = Resources.UnloadUnusedAssets();
			}
			else
			{
				if (resourceUnloadTask.isDone == false)
				{
					return; // wait
				}
				resourceUnloadTask = null;
				sceneState = SceneState.Postload;
			}
		}

		private void UpdateScenePostload()
		{
			prevSceneName = currentSceneName;
			currentSceneName = nextSceneName;

			sceneState = SceneState.Ready;
		}
		#endregion

		private void UpdateSceneReady()
		{
			System.GC.Collect();
			isSwitching = false;

			sceneState = SceneState.Run;
		}

		private void UpdateSceneRun()
		{
			if (currentSceneName != nextSceneName)
			{
				sceneState = SceneState.Reset;
			}
		}
	}
}
