/*
 * After a one-second wait in scaled game time, moves this object once to targetPos in its parent's
 * local space.
 */
namespace Solvenex
{
using System.Collections;
using UnityEngine;

public class WallColliderDelaySetPosition : MonoBehaviour
{
	public Vector3 targetPos;
	// Use this for initialization
	void Start()
	{
		StartCoroutine(DelaySetPosition());
	}
	
	IEnumerator DelaySetPosition()
	{
		yield return new WaitForSeconds(1.0f);
		transform.localPosition = targetPos;
	}
}
}
