/*
 * Keeps three indicator lights in step with a centering scroll view of three pages. Update polls
 * the centered child. On a change, it dims every light to 0.4 and brightens the one whose page is
 * named tt1, tt2 or tt3. The CenterTT buttons brighten their light at once and ask the view to
 * center on that page.
 */
using UnityEngine;

public class OperatingPanel : MonoBehaviour
{
    public UIScrollView scrollView;
    public UICenterOnChild center;

    public GameObject tt1;
    public GameObject tt2;
    public GameObject tt3;

    public GameObject Light1;
    public GameObject Light2;
    public GameObject Light3;

    private GameObject nowCenterObj;

    void Start()
    {
    }

    void Update()
    {
        if (center.centeredObject != nowCenterObj)
        {
            nowCenterObj = center.centeredObject;

            Light1.GetComponent<UI2DSprite>().alpha = 0.4f;
            Light2.GetComponent<UI2DSprite>().alpha = 0.4f;
            Light3.GetComponent<UI2DSprite>().alpha = 0.4f;

            // A centered object with any other name leaves all three lights dimmed.
            switch (nowCenterObj.name)
            {
                case "tt1":
                    Light1.GetComponent<UI2DSprite>().alpha = 1f;
                    break;
                case "tt2":
                    Light2.GetComponent<UI2DSprite>().alpha = 1f;
                    break;
                case "tt3" :
                    Light3.GetComponent<UI2DSprite>().alpha = 1f;
                    break;
            }
        }
    }

    public void CenterTT1()
    {
        Light1.GetComponent<UI2DSprite>().alpha = 1f;
        center.CenterOn (tt1.transform);
    }
    public void CenterTT2()
    {
        Light2.GetComponent<UI2DSprite>().alpha = 1f;
        center.CenterOn (tt2.transform);
    }
    public void CenterTT3()
    {
        Light3.GetComponent<UI2DSprite>().alpha = 1f;
        center.CenterOn (tt3.transform);
    }

}
