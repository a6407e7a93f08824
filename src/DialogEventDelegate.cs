/// <summary>
/// Told the name of a dialog that has entered or exited.
/// </summary>
public delegate void DialogEventDelegate(string dialogName);
