using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ChainLightning : MonoBehaviour {
	public static ChainLightning Instance { get; private set;}

	void Awake()
	{
		Instance = this;
	}

	//startPos endPos 都是父节点下的局部坐标
	public void StartMove(Vector3 startPos,Vector3 EndPos,UnityAction end)
	{
		StartCoroutine(MoveLightning(startPos, EndPos,end));
	}

	IEnumerator MoveLightning(Vector3 startPos,Vector3 EndPos,UnityAction end)
	{
		GameObject TrailParticle = Instantiate(Resources.Load("missionTrailParticle"), transform.parent) as GameObject;
		float speed = 100;

		// Dropping z keeps the direction and the distance checks in the UI plane.
		startPos.z = 0;
		EndPos.z = 0;

		TrailParticle.transform.localPosition = startPos;

		Vector2 startPosition = startPos;
		Vector2 endPositon = EndPos;

		Vector2 moveNormalize = (EndPos - startPos);
		moveNormalize.Normalize();

		TrailParticle.GetComponent<ParticleSystem>().Play();

		speed = 200;

		// 判断两个坐标
		float dis = Vector3.Distance(endPositon, startPosition);
		// Steps every 0.1 s and slows near the end: from 500 away it visits 300, 100, 65, 30, 20,
		// 10 and stops. Starting within 10 takes no step at all. A step never passes the end, so
		// from 150 away one step arrives.
		while (dis > 10)
		{
			startPosition += moveNormalize * Mathf.Min(speed, dis);

			dis = Vector3.Distance(endPositon, startPosition);
			if (dis > 35 && dis < 200)
			{
				speed = 35;
			}
			else if (dis <= 35)
			{
				speed = 10;
			}

			TrailParticle.transform.localPosition = startPosition;

			yield return new WaitForSeconds(0.1f);
		}

		TrailParticle.GetComponent<ParticleSystem>().Stop();

		// The callback runs before the trail object is destroyed.
		if(end != null)
			end();
		
		Destroy(TrailParticle);
	}
}
