/*
 * Forwards the chance effect's completion to the manager's CompChanceEffect.
 */
using UnityEngine;

public class ChanceEffect : MonoBehaviour {
	
	public MissionPlaySceneManager manager;

	public void CompEffect(){
		manager.CompChanceEffect();
	}
}
