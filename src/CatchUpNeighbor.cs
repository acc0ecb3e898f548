/*
 * Catches the player once this object is within 2.5 units while the enemy pursues and the chapter
 * is unfinished. The coroutine freezes the player and the enemy, turns the player's view toward
 * this object and shows the failure panel. The panel's restart action shows an ad, fails quest
 * number 3 if that quest is active, and reloads the level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CatchUpNeighbor : MonoBehaviour
{
	private Transform _transform;
	private float _distToTarget;
	private bool corStarted;
	void Start ()
	{
		_transform = transform;
	}
	
	void Update()
	{
		_distToTarget = Vector3.Distance(_transform.position, PlayerController._playerTransform.position);
		if(_distToTarget <= 2.5f && EnemyController._enemyController._state == EnemyState.Pursuit && corStarted == false && PlayerController._playerController.chapterComplete == false)
		{
			corStarted = true;
			StartCoroutine(Catch());	
		}
	}

	IEnumerator Catch()
	{
	PlayerController._firstPersonController.GetCharacterController.enabled = false;
	EnemyController._enemyController._transform.LookAt(PlayerController._playerTransform);
	EnemyController._enemyController.StartWaitOnPointFinal();
	PlayerController._firstPersonController.enabled = false;
	yield return null;
	
	// The aim point sits 0.75 units above this object's origin and is taken only once, so the turn
	// follows where the pursuer stood when the catch began.
	Vector3 target = _transform.position + Vector3.up*0.75f - PlayerController._playerTransform.position;	
	while(Vector3.Angle(PlayerController._playerTransform.forward,target) > 0.5f)
	{
		Vector3 targetDir = Vector3.RotateTowards(PlayerController._playerTransform.forward, target, Time.deltaTime*1, 0.0F);
		PlayerController._playerTransform.rotation = Quaternion.LookRotation(targetDir);
		yield return null;
	}
	Action action = RestartLevel;
	UIElementsController.Instance.EnableChapterChangePanel(false,false,null,action);
	corStarted = false;
	}
	public void RestartLevel()
	{
		UIElementsController.Instance.adsManager.ShowInterstitial();
		if(QuestController.Instance._activeQuest != null)
		{			
			if(QuestController.Instance._activeQuest.questNumber == 3)
			{
				QuestController.Instance.FinishQuest(false);
			}
		}
		
		SceneController.fromGame = true;
		SceneController.LoadLoadingScene("SimpleGameLevel");
	}

}
