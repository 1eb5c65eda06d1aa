/*
 * Logs and forwards the deceleration effect's completion to the manager.
 */
using UnityEngine;

public class DecelerateEffect : MonoBehaviour
{
	public MissionPlaySceneManager Manager;
	
	public void EffectComp()
	{
		Debug.Log ("EffectComp");
		Manager.CompDecelerationTime();
	}
}
