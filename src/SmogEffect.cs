/*
 * When the effect finishes, EffectComp finds the play scene manager and ends its negative effect.
 */
using UnityEngine;

public class SmogEffect : MonoBehaviour {

	public SmogEffect () {
	}

    public void EffectComp()
    {
        MissionPlaySceneManager scene = (MissionPlaySceneManager)FindObjectOfType(typeof(MissionPlaySceneManager));
        scene.FinishNegativeEffect();
    }
}
