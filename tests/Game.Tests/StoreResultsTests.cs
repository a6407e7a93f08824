using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The match results (J6 step 6). The dialogs' prefabs are built here in code from the widgets and
/// the fields the prefabs would set.
/// </summary>
public class StoreResultsTests
{
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static Text Txt(string name, GameObject parent)
    {
        return Obj(name, parent).AddComponent<Text>();
    }

    /// <summary>
    /// Adds T and sets its fields, given as name, value pairs, as a prefab would.
    /// </summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            for (Type t = typeof(T); field == null; t = t.BaseType)
                field = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }

    [Fact]
    public void AMeterThatCrossesALevelShowsTheLevelUpAndFinishesAfterIt()
    {
        PlayerLoop.Reset();
        MatchResultModel model = MatchResultModel.Instance;
        model.State = "results";

        GameObject partObj = new GameObject("Part");
        BladeLayer part = partObj.AddComponent<BladeLayer>();
        GameObject meterObj = Obj("Meter");
        MatchResultsMeter meter = Add<MatchResultsMeter>(meterObj, "partNameText", Txt("Name", meterObj),
            "levelText", Txt("Level", meterObj), "xpText", Txt("XP", meterObj),
            "meterFill", Obj("Fill", meterObj).AddComponent<Image>());

        // 20000 XP gained on the way to 30000 passes level 2 at 25000.
        meter.Init(part, 20000, 30000);
        meter.FillMeter(true);
        PlayerLoop.Wait(2f);

        Assert.Equal("levelUp", model.State);
        Assert.Same(part, model.CurrentLevelUpPart);
        Assert.Equal(2, model.CurrentLevelUpPartLevel);
        Assert.False(meter.complete);

        // Back from the level-up screen, the results screen refills the rest.
        model.State = "results";
        meter.BuildMeterTween();
        meter.FillMeter(false);
        PlayerLoop.Wait(2f);

        Assert.True(meter.complete);
        Assert.Equal("results", model.State);
    }
}
