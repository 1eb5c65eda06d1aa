/*
 * Moves an arrow particle effect to a target and then destroys it. Both public entry points put
 * this object's renderers on the UI sorting layer at order 12, then share MoveParticle.
 */
using UnityEngine;

public class ParticleArrow : MonoBehaviour {

    public ParticleSystem par1;

    // Use this for initialization
    void Start()
    {
    }
	
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 矢印の配置
    /// </summary>
    /// <param name="colorTag">Color tag</param>
    public void SetColor(string colorTag)
    {
        // レイヤーとオーダーは変更しておく
        string sortingLayerName = "UI";
        int sortingOrder = 12;
        float moveTime = 0.5f;

        var rendererList = GetComponents<Renderer>();
        foreach (Renderer r in rendererList)
        {
            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = sortingOrder;
        }
		var toPos = new Vector3(0f, 4.6f, 5f);

		if(colorTag == "CCCS_GREEN")
		{
			MissionPlaySceneManager plm = GameObject.FindObjectOfType<MissionPlaySceneManager>();
			if (plm != null)
			{
				// Green arrows aim at a point that shifts with the play manager's extension value.
				// Extension 1 gives x = 1.3, so the target is (-1.3, -4.5, 5); extension 3 gives x
				// = 0. Without a manager, the default target stays.
				float x = 1.3f - ((plm.extension - 1) * 0.65f);
				float y = -4.5f;

				toPos = new Vector3(x * -1f, y, 5f);
			}

			par1.startColor = new Color(0f, 1f, 0.25f, 1f);
		}

        MoveParticle(toPos, moveTime);
    }

    public void SetFromPos(Vector3 fromPos)
    {
        // レイヤーとオーダーは変更しておく
        string sortingLayerName = "UI";
        int sortingOrder = 12;
        float moveTime = 0.5f;

        var rendererList = GetComponents<Renderer>();
        foreach (Renderer r in rendererList)
        {
            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = sortingOrder;
        }
        var toPos = new Vector3(0f, 4.6f, 5f);
        transform.position = fromPos;
        MoveParticle(toPos, moveTime);
    }

    private void MoveParticle(Vector3 pos, float moveTime)
    {
        iTween.MoveTo(this.gameObject,
            iTween.Hash("position", pos, "time", moveTime, "easetype", iTween.EaseType.easeOutBack,
                                       "delay", 0.1f));
        // The object is removed moveTime + 1 seconds after the call, which is 1.5 seconds here.
        // That is after the 0.1-second delay and the 0.5-second move.
        Destroy(this.gameObject, moveTime + 1.0f);
    }
}
