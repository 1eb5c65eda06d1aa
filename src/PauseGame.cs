/*
 * Handles the pause toggle and the quit confirmation for the mission play scene. Pause alternates
 * between two states kept in isPause. Pausing hides the pause button, shows the pause and
 * instructions panels, asks the manager to pause and sets labels for tutorial or mission mode.
 * Calling it again undoes each of these and asks the manager to resume. ShowOperatingPanel only
 * raises the already active instructions panel to depth 26.
 */
using UnityEngine;

public class PauseGame : MonoBehaviour {

    public MissionPlaySceneManager manager;

    private float tmpTimeScale;
    private bool isPause;
    public GameObject PausePanel;
    public GameObject OperatingPanel;

    public UILabel OperatingLabel;
    public UILabel ResumeLabel;
    public UILabel InterruptionLabel;

    public UI2DSprite pauseBtn;

    public AlertViewControler alert;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Pause()
    {
        if (isPause)
        {
            pauseBtn.gameObject.SetActive(true);
            isPause = false;
	        MusicManager.playOneShot("Sounds/SE/SE_03", 0f, 0f);
            manager.Resume();
            PausePanel.SetActive(false);
            OperatingPanel.SetActive (false);
            return;
        }
        pauseBtn.gameObject.SetActive(false);
        
        isPause = true;
        MusicManager.playOneShot("Sounds/SE/SE_02", 0f, 0f);
        PausePanel.SetActive(true);
        OperatingPanel.SetActive (true);
        manager.Pause();

        if (manager.isTutorial)
        {
            OperatingLabel.text = "操作説明";
            ResumeLabel.text = "チュートリアル再開";
            InterruptionLabel.text = "チュートリアル終了";
        } else {
            OperatingLabel.text = "操作説明";
            ResumeLabel.text = "ミッション再開";
            InterruptionLabel.text = "ミッション終了";
        }
    }

    /// <summary>
    /// 操作説明パネルを表示
    /// </summary>
    public void ShowOperatingPanel()
    {
	
        // 操作説明パネルを表示
        OperatingPanel.GetComponent<UIPanel>().depth = 26;
        MusicManager.playOneShot("Sounds/SE/SE_02", 0f, 0f);
    }

    public void InterruptionMission()
    {
        string msg = "";

        if (manager.isTutorial)
        {
            msg = "本当にチュートリアルを終了しますか？";
        } else {
            msg = "本当にミッションを終了しますか？";
        }

        // Quitting needs a yes in the confirmation dialog; a no changes nothing.
        alert.ShowMultiAlert(msg, (success =>
        {
            if (success)
            {
                MusicManager.stop(0);
                // Time.timeScale is global and persists across scene changes, so it is reset to 1
                // before returning to the preparation scene.
                Time.timeScale = 1f;
                ChangeScene.Move("MissionPreparationScene");
                Debug.Log("シーンチェンジ");
            }
        }), "はい", "いいえ");
    }
}
