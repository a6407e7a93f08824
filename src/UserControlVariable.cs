using System.Collections.Generic;

/// <summary>
/// A stat with a base value and a list of timed control values pushed by buffs. The type says how
/// the control values combine before they are added to the base; the result is clamped to the
/// minimum and maximum.
/// </summary>
public class UserControlVariable
{
    public enum VariableType
    {
        SUM,
        MIN,
        MAX
    }

    public UserControlVariable(VariableType type, float baseValue, float defaultControlValue, float minValue, float maxValue)
    {
        throw new System.NotImplementedException();
    }

    public void SetBaseValue(float value)
    {
        throw new System.NotImplementedException();
    }

    public float GetBaseValue()
    {
        throw new System.NotImplementedException();
    }

    public float GetValue()
    {
        throw new System.NotImplementedException();
    }

    public int PushControlValue(float value, float lifeTime)
    {
        throw new System.NotImplementedException();
    }

    public void PopControlValue(int id)
    {
        throw new System.NotImplementedException();
    }

    public void Update(float dTime)
    {
        throw new System.NotImplementedException();
    }

    public static implicit operator float(UserControlVariable variable)
    {
        return variable.GetValue();
    }
}
