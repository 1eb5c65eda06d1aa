/*
 * A list cell that shows either an info entry from a string dictionary or a mail entry from a JSON
 * object. The setters store the data and fill the labels, and SetImage downloads a banner in a
 * coroutine. The tap handlers hide the new icon and pass the stored data to a detail view found in
 * the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class infoCellItem : MonoBehaviour
{
    public UI2DSprite Banner;
    public UILabel DateLabel;
    public UILabel TitleLabel;
    public GameObject EndLine;
    public GameObject NewIcon;
    Dictionary<string, string> dict;
    JsonOrg.JsonObject mailDataDic;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The download starts only when bannerImg is present; otherwise the banner is left unchanged.
    /// </summary>
    public void SetImage(Dictionary<string, string> dict)
    {
        this.dict = dict;

        if (dict.ContainsKey("bannerImg"))
        {
            StartCoroutine(BannerDL());
        }
    }

    IEnumerator BannerDL()
    {
        string url = Prefix.MEDEVE_SV_URL + "inforesource/image/" + dict["bannerImg"];
        WWW www = new WWW(url);
        yield return www;

        // On error the banner keeps its previous sprite; the request is disposed either way. The
        // sprite uses the whole texture with a centered pivot.
        if (www.error == null)
        {
            Texture2D texture = www.texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            Banner.sprite2D = sprite;
        }
        www.Dispose();
    }

    public void SetLabel(Dictionary<string, string> dict)
    {
        this.dict = dict;

        // Missing keys leave the labels empty rather than throwing.
        DateLabel.text = (dict.ContainsKey("date")) ? dict["date"] : string.Empty;
        TitleLabel.text = (dict.ContainsKey("title")) ? dict["title"] : string.Empty;
    }

    public void SetMailLabel(JsonOrg.JsonObject mailDataDic)
    {
        this.mailDataDic = mailDataDic;
        DateLabel.text = mailDataDic.GetString("ARMSaveKeyMailDataDicDate");
        TitleLabel.text = mailDataDic.GetString("ARMSaveKeyMailDataDicTitle");
    }

    public void ShowEndLine()
    {
        EndLine.SetActive(true);
    }

    /// <summary>
    /// タップ時の反応
    /// </summary>
    public void TapInfo()
    {
        MusicManager.playOneShot("Sounds/SE/SE_02");
        if (NewIcon != null)
        {
            NewIcon.SetActive(false);
        }

        InformationView view = FindObjectOfType<InformationView>();
        // This passes the dictionary last set by SetLabel or SetImage. The view is looked up by
        // type on each tap.
        view.ShowDetailView(dict);
    }

    public void TapMailTitle()
    {
        MusicManager.playOneShot("Sounds/SE/SE_02");
        if (NewIcon != null)
        {
            NewIcon.SetActive(false);
        }

        MailView view = FindObjectOfType<MailView>();
        // This passes the JSON object stored by SetMailLabel.
        view.ShowDetailView(mailDataDic);
    }

    public void ShowNewIcon()
    {
        // Unlike the tap handlers, this does not null-check NewIcon.
        NewIcon.SetActive(true);
    }
}
