/// <summary>
/// Gives DialogManager the current UI scale.
/// </summary>
public delegate float DialogMangerGetUIScaleDelegate();
