/// <summary>
/// Called once when an emitter played through VFXEffectManager has finished, with the argument
/// given at play time.
/// </summary>
public delegate void VFXFinishedDelegate(object arg);
