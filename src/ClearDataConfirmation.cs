using UnityEngine;

public class ClearDataConfirmation : MonoBehaviour {
    [SerializeField]
    private PromptController prompt;

    public void Init() {
        prompt.Init(Translator.Instance.Token("settings_clear_data_headline"), 
                    Translator.Instance.Token("settings_clear_data_paragraph"));
    }

    public void Open() {
        this.gameObject.SetActive(true);
    }

    public void Close() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the save and the progress held in memory, which the next save would write back, and
    /// also resets the tutorial.
    /// </summary>
    public void OnConfirmClick() {
        SaveLoadManager.Instance.ClearSave();
        PlayerSaveDataManager.Instance.Initialize();
        PlayerSaveDataManager.Instance.LoadPlayerData();
        PlayerSaveDataManager.Instance.ResetTutorial();
        Close();
    }

    public void OnCancelClick() {
        Close();
    }
}
