/// <summary>
/// Which root a dialog is parented under: screens, alerts above them, or modules inside others.
/// </summary>
public enum DialogType
{
    UI,
    Alert,
    Module
}
