/*
 * A serializable stat change that formats itself for display. For example, Luck with value 5 and
 * no multiplier gives "+5%", a space, and the translation of "LUCK_SHORT".
 */
using System;
using I2.Loc;
using UnityEngine;

#pragma warning disable 0649

[Serializable]
public class StatModifier
{
    public StatType statType;

    public bool isMultiplier = false;
    public float value;

    public override string ToString()
    {
        return ToString(true);
    }
    public string ToString(bool shortName)
    {
        string percentSign = statType == StatType.Accuracy || statType == StatType.CritChance || statType == StatType.Luck || statType == StatType.Evasion ? "%" : "";

        // Multipliers always get '*' and positive additive values get '+'. Negative values keep
        // only their own minus sign, and zero gets no sign.
        return (isMultiplier ? "*" : (value > 0) ? "+" : "") + value + percentSign + ' ' + LocalizationManager.GetTranslation(statType.ToString().ToUpper() + (shortName ? "_SHORT" : ""));
    }
}
