/*
 * Tracks one status effect on a character: its StatusInfo definition plus a remaining duration in
 * turns, which counts down on level turns, battle turns, or both, depending on the info flags. A
 * status is built in one of two ways. Built fresh from a StatusInfo, it rolls or takes a duration
 * and runs the OnSpawn hook. Restored from StatusData through SetState, it looks the definition up
 * by id and does not run OnSpawn. CreateSnapshot must run before GetState is read for saving,
 * because only CreateSnapshot copies the id and live duration into the data object. The turn
 * methods report through isDecayed whether the status has run out.
 */
using System;
using UnityEngine;

public class CharacterStatus : ISerializable {
    public StatusInfo info;
    /// <summary>
    /// Save record only; it goes stale between snapshots, because the live count is kept in
    /// currentDuration.
    /// </summary>
    protected StatusData data = new StatusData();
    protected int currentDuration;

    #region Save
    /// <summary>
    /// Returns the stored object itself, so its id and duration are whatever the last
    /// CreateSnapshot or SetState left in it.
    /// </summary>
    public IData GetState() {
        return data;
    }

    /// <summary>
    /// The cast throws InvalidCastException for any other IData type. The saved duration is taken
    /// as is, even for permanent statuses.
    /// </summary>
    public void SetState(IData data) {
        this.data = (StatusData)data;
        currentDuration = this.data.currentDuration;
        info = Spawner.Instance.GetStatus(this.data.id);
    }

    public void CreateSnapshot() {
        data.id = info.id;
        data.currentDuration = currentDuration;
    }
    #endregion

    public int CurrentDuration => currentDuration;

    /// <summary>
    /// Leaves info null, so SetState or a subclass must set it before IsDecayed or the turn methods
    /// dereference it.
    /// </summary>
    protected CharacterStatus() { }

    /// <summary>
    /// A non-permanent status counts as decayed when its count is exactly 0. A permanent one never
    /// does.
    /// </summary>
    public bool IsDecayed {
        get {
            return currentDuration == 0 && !info.isPermanent;
        }
    }

    /// <summary>
    /// Restores purely from saved data; OnSpawn is deliberately not run here.
    /// </summary>
    public CharacterStatus(StatusData data, Character character) {
        SetState(data);
    }

    public CharacterStatus(StatusInfo info, Character character) {
        this.info = info;

        // Random.Range over ints excludes its upper bound, so the +1 makes maxDuration reachable:
        // min 2 and max 4 yields 2, 3 or 4. Permanent statuses keep 0.
        if (!info.isPermanent) {
            currentDuration = UnityEngine.Random.Range(info.minDuration, info.maxDuration + 1);
        }

        OnSpawn(character);
    }

    // For initializing status with a duration loaded from a savestate
    public CharacterStatus(StatusInfo info, int duration, Character character) {
        this.info = info;

        if (!info.isPermanent) {
            currentDuration = duration;
        }

        OnSpawn(character);
    }

    /// <summary>
    /// Reapplying keeps the longer of the remaining count and a fresh roll: with 3 left, a roll of
    /// 2 keeps 3 and a roll of 5 gives 5. OnSpawn runs again on every reapply.
    /// </summary>
    public void ReSpawn(Character character) {
        if (!info.isPermanent) {
            currentDuration = Mathf.Max(currentDuration, UnityEngine.Random.Range(info.minDuration, info.maxDuration + 1));
        }

        OnSpawn(character);
    }

    public void ReSpawn(int duration, Character character) {
        if (!info.isPermanent) {
            currentDuration = Mathf.Max(currentDuration, duration);
        }

        OnSpawn(character);
    }

    /// <summary>
    /// If the status does not apply to level turns, it only reports its current decay state,
    /// without ticking or calling OnDecay.
    /// </summary>
    public virtual void OnLevelTurn(Character character, out bool isDecayed) {
        if (!info.forLevel) {
            isDecayed = IsDecayed;
            return;
        }

        if (info.decayInLevel && !info.isPermanent) {
            currentDuration--;
        }

        isDecayed = IsDecayed;
        if (isDecayed) {
            OnDecay(character);
        }
    }

    /// <summary>
    /// Same as OnLevelTurn but driven by the battle flags; a status with both flags ticks in both
    /// kinds of turn.
    /// </summary>
    public virtual void OnBattleTurn(Character character, out bool isDecayed) {
        if (!info.forBattle) {
            isDecayed = IsDecayed;
            return;
        }

        if (info.decayInBattle && !info.isPermanent) {
            currentDuration--;
        }

        isDecayed = IsDecayed;

        if (isDecayed) {
            OnDecay(character);
        }
    }

    // Called when the status decays after a turn
    protected virtual void OnDecay(Character character) {
    }

    // Called when the status is applied to the target
    protected virtual void OnSpawn(Character character) {
    }
}
