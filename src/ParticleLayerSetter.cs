/*
 * On Start, puts every renderer on this GameObject onto the UI sorting layer at order 10.
 */
using UnityEngine;

public class ParticleLayerSetter : MonoBehaviour {

    public ParticleLayerSetter()
    {
    }

    void Start()
    {
        string sortingLayerName = "UI";
        int sortingOrder = 10;
        float moveTime = 0.5f;
        var rendererList = GetComponents<Renderer>();
        foreach (Renderer r in rendererList)
        {
            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = sortingOrder;
        }
    }

    void Update()
    {
    }

}
