/*
 * A tap effect built from two particle systems. Start moves both systems' renderers to the UI
 * sorting layer at order 10, spins the object 320 degrees about z and schedules its destruction.
 * SetColor tints both systems.
 */
using UnityEngine;

public class ParticleTapEffectController : MonoBehaviour
{
    public ParticleSystem par1;
    public ParticleSystem par3;
    public float angularVelocity = 45.0f;        // 角速度

    void Start()
    {
        string sortingLayerName = "UI";
        int sortingOrder = 10;
        float moveTime = 0.7f;
        var rendererList = par1.GetComponents<Renderer>();
        foreach (Renderer r in rendererList)
        {
            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = sortingOrder;
        }

        var rendererList2 = par3.GetComponents<Renderer>();
        foreach (Renderer r in rendererList2)
        {
            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = sortingOrder;
        }

        // The spin ends about 1.05 seconds in (0.05 delay plus 1.0), before the object is
        // destroyed at 1.6 seconds.
        Destroy(this.gameObject, 1.6f);
        iTween.RotateAdd(gameObject, iTween.Hash("z", 320, "time", 1.0f, "delay", .05f, "easetype", iTween.EaseType.easeInQuint));
    }

    void Update()
    {
    }

    public void SetColor(string colorType)
    {
        Color color = Color.white;
        switch (colorType)
        {
            case "CCCS_GREEN":
                color = new Color(0f, 1f, 0.25f, 1f);
                break;
            // Rainbow and any unknown tag both leave the tint white.
            case "CCCS_RAINBOW":
            default:
                break;
        }
        par1.startColor = color;
        par3.startColor = color;
    }
}
