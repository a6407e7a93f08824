using System;
using UnityEngine;

/// <summary>
/// Blade room button of the avatar track: marks a track in progress or finished for the shown
/// slot, and opens the avatar track dialog.
/// </summary>
public class AvatarTrackButton : MonoBehaviour
{
    [SerializeField]
    private GameObject inProgressIcon;
    [SerializeField]
    private GameObject completeIcon;

    public void UpdateStatus(PlayerSaveDataManager.BladeSlot slot)
    {
        bool ended = DateTime.Compare(DateTime.Now, slot.mTrackEnd) > 0;

        inProgressIcon.SetActive(slot.mTrackActive && !ended);
        completeIcon.SetActive(slot.mTrackActive && ended);
    }

    public void OnClick()
    {
        DialogManager.Instance.Show("AvatarTrackDialog");
    }
}
