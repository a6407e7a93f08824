using System.Collections.Generic;

/// <summary>
/// A stat with a base value and a list of timed control values pushed by buffs. The type says how
/// the control values combine (their sum, the smallest or the largest) before they are added to
/// the base; the result is clamped to the minimum and maximum. With no control value the default
/// control value is added.
/// </summary>
public class UserControlVariable
{
    public enum VariableType
    {
        SUM,
        MIN,
        MAX
    }

    private class ControlValue
    {
        public int mId;
        public float mValue;
        public float mLife;
    }

    private VariableType mType;
    private float mBaseValue;
    private float mDefaultControlValue;
    private float mMinValue;
    private float mMaxValue;
    private List<ControlValue> mControlValues = new List<ControlValue>();
    private int mNextId = 0;

    public UserControlVariable(VariableType type, float baseValue, float defaultControlValue, float minValue, float maxValue)
    {
        mType = type;
        mBaseValue = baseValue;
        mDefaultControlValue = defaultControlValue;
        mMinValue = minValue;
        mMaxValue = maxValue;
    }

    public void SetBaseValue(float value)
    {
        mBaseValue = value;
    }

    public float GetBaseValue()
    {
        return mBaseValue;
    }

    /// <summary>
    /// For example a SUM variable with base 1 and control values 0.5 and 0.25 gives 1.75; a MIN
    /// one gives 1.25.
    /// </summary>
    public float GetValue()
    {
        float control = mDefaultControlValue;
        for (int i = 0; i < mControlValues.Count; i++)
        {
            float value = mControlValues[i].mValue;
            if (i == 0)
            {
                control = value;
            }
            else if (mType == VariableType.SUM)
            {
                control += value;
            }
            else if (mType == VariableType.MIN)
            {
                control = System.Math.Min(control, value);
            }
            else
            {
                control = System.Math.Max(control, value);
            }
        }
        return UnityEngine.Mathf.Clamp(mBaseValue + control, mMinValue, mMaxValue);
    }

    /// <summary>
    /// The value lasts lifeTime seconds of Update; the returned id lets PopControlValue take it
    /// off sooner.
    /// </summary>
    public int PushControlValue(float value, float lifeTime)
    {
        ControlValue controlValue = new ControlValue();
        controlValue.mId = mNextId++;
        controlValue.mValue = value;
        controlValue.mLife = lifeTime;
        mControlValues.Add(controlValue);
        return controlValue.mId;
    }

    /// <summary>
    /// An id that has already expired is ignored.
    /// </summary>
    public void PopControlValue(int id)
    {
        mControlValues.RemoveAll(c => c.mId == id);
    }

    public void Update(float dTime)
    {
        for (int i = mControlValues.Count - 1; i >= 0; i--)
        {
            mControlValues[i].mLife -= dTime;
            if (mControlValues[i].mLife <= 0.0f)
            {
                mControlValues.RemoveAt(i);
            }
        }
    }

    public static implicit operator float(UserControlVariable variable)
    {
        return variable.GetValue();
    }
}
