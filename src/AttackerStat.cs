/// <summary>
/// Serializable combat stats; Dps folds crits into average damage, e.g. damage 10, 20% crit, ×2
/// gives 12.
/// </summary>
[System.Serializable]
public struct AttackerStat {

	public float damage;
	public float critChance;
	public float critMultiplier;
	public float defence;
	public float evasion;

	public float Dps {
		get {
			return damage * (1f + critChance / 100f * (critMultiplier - 1f));
		}
	}

}
