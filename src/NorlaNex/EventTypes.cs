/*
 * Event payloads: an empty base type, one carrying the scene names of a finished scene change, and
 * one carrying the next scene plus an action to run.
 */
using NorlaNex.Pooling;
using System;
using UnityEngine;

namespace NorlaNex
{
	public class Event
	{

	}

	public class SceneChangedSuccessEvent : Event
	{
		public string prevSceneName = "";
		public string nextSceneName = "";
	};

	public class ScenePreloadEvent : Event
	{
		public string nextSceneName = "";
		public Action finishedAction; // 씬 전환 이전에 처리할 작업
	};
}
