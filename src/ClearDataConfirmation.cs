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
    /// Clears the save and also resets the tutorial.
    /// </summary>
    public void OnConfirmClick() {
        SaveLoadManager.Instance.ClearSave();
        PlayerSaveDataManager.Instance.ResetTutorial();
        Close();
    }

    public void OnCancelClick() {
        Close();
    }
}
