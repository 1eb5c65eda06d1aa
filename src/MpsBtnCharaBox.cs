/*
 * Forwards a character button tap to the preparation scene manager, passing this GameObject's
 * name; if no manager is assigned, it is looked up in the scene.
 */
using UnityEngine;

public class MpsBtnCharaBox : MonoBehaviour {

    public MissionPreparationSceneManager MpsManager;

    public void Tap()
    {
        if (MpsManager == null)
        {
            MpsManager = (MissionPreparationSceneManager)FindObjectOfType(typeof(MissionPreparationSceneManager));
            Debug.LogError("MissionPreparationSceneManagerが見つからない");
        }

        MpsManager.CharacterSelect(gameObject.name);
    }

}
