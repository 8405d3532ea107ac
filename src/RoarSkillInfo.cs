/*
 * Roar skill asset whose total time also includes the linked retreat skill's perform time.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Roar skill data")]
public class RoarSkillInfo : ActiveSkillInfo
{
    [SerializeField] protected ActiveSkillInfo retreatSkillInfo; // Retreat

    public override float TotalTime
    {
        get { return base.TotalTime + retreatSkillInfo.PerformTime; }
    }
}
