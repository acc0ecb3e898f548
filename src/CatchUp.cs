/*
 * Runs a single catch sequence once this object comes within 2.5 units of the player while the cop
 * pursues and the chapter is unfinished. The sequence freezes the cop and the player's controller,
 * turns the player toward this object, then shows the failure panel whose restart action reloads
 * the level after an ad.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CatchUp : MonoBehaviour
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
		if(_distToTarget <= 2.5f && CopController.copController.currentState == EnemyState.Pursuit && corStarted == false && PlayerController._playerController.chapterComplete == false)
		{
			corStarted = true;
			StartCoroutine(Catch());	
		}
	}

	IEnumerator Catch()
	{
	CopController.copController.copTransform.LookAt(PlayerController._playerTransform);
	CopController.copController.StartCorWaitOnPoint();
	PlayerController._firstPersonController.enabled = false;
	yield return null;
	
	Vector3 target = _transform.position + Vector3.up*0.75f - PlayerController._playerTransform.position;	
	while(Vector3.Angle(PlayerController._playerTransform.forward,target) > 0.5f)
	{
		// Turns at most deltaTime radians per frame, about 57 degrees a second, so a 90-degree
		// turn takes roughly 1.6 seconds.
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
		SceneController.fromGame = true;
		SceneController.LoadLoadingScene("SimpleGameLevel");
	}
}
