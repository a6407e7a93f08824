/*
 * Plays the pre-battle intro: Enter starts a flash effect, fills in both blades' names and levels,
 * and marks the lower-level blade as the underdog. Update then drives a timeline from mTime: the
 * names appear after 2 seconds, and a speed-line alpha is worked out from 1.35 seconds on. Exit
 * kills the flash effect if one is still held.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BattleIntroDialog : DialogController
{
    const float k_Duration = 0.35f;

    const float k_StartSpeedLines = 1.35f;
    const float k_StartNames = 2.0f;

    const float k_SpeedLineDuration = 0.3f;

    public Text LocalBladeName;
    public Text RemoteBladeName;
    public Text LocalLevelText;
    public Text RemoteLevelText;
    
    public GameObject names;
    public GameObject underdogLocal;
    public GameObject underdogRemote;
    public CanvasGroup speedLines;
    public Effect flashEffect;

    float mTime = 0;
    bool mAnimating = false;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        // The effect is kept so that Exit can kill it if it is still running.
        flashEffect = EffectManager.Instance.PlayEffect("VFX/UI/SpiritClashFlash");
        speedLines.alpha = 0f;

        base.Enter();
        Entered();

        mTime = 0f;
        names.SetActive(false);
        mAnimating = true;

        BeyBlade local = BladeManager.Instance.GetLocalBlade();
        int localBladeLevel = local.Top.Level;
        LocalBladeName.text = local.Top.PartName.ToUpper();
        LocalLevelText.text = localBladeLevel.ToString();

        BeyBlade remote = BladeManager.Instance.GetRemoteBlade();
        int remoteBladeLevel = remote.Top.Level;
        RemoteBladeName.text = remote.Top.PartName.ToUpper();
        RemoteLevelText.text = remoteBladeLevel.ToString();

        InitUnderdog(localBladeLevel, remoteBladeLevel);
    }

    /// <summary>
    /// Marks the blade with the lower level as the underdog; with equal levels, neither marker
    /// shows. For example, local 3 against remote 5 shows underdogLocal.
    /// </summary>
    void InitUnderdog(int localBladeLevel, int remoteBladeLevel)
    {
        underdogLocal.SetActive(false);
        underdogRemote.SetActive(false);

        // Check for Underdog
        if (remoteBladeLevel > localBladeLevel)
            underdogLocal.SetActive(true);

        if (localBladeLevel > remoteBladeLevel)
            underdogRemote.SetActive(true);
    }

    public override void Exit(bool terminate)
    {
        if (flashEffect != null)
        {
            flashEffect.Kill();
            flashEffect = null;
        }

        base.Exit(terminate);
        Exited();
    }

    void Update()
    {
        mTime += Time.deltaTime;
        if (mTime > k_StartNames)
            names.SetActive(true);

        // Alpha fades in a straight line from 1 to 0 over 0.3 seconds, starting at 1.35 seconds:
        // at mTime 1.5, lineTime is 0.15 and alpha is 0.5; before 1.35 or after 1.65 it is 0.
        float alpha = 0;
        if (mTime > k_StartSpeedLines)
        {
            float lineTime = mTime - k_StartSpeedLines;
            if (lineTime < k_SpeedLineDuration)
                alpha = 1.0f - (lineTime / k_SpeedLineDuration);
        }
        speedLines.alpha = Mathf.Pow(alpha, 3) * 0f;
    }
}
