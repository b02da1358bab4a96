using System;

/// <summary>
/// What DATA.save writes and DATA.load reads back: credits, ownership and upgrades.
/// </summary>
[Serializable]
public class PlayerSave {
	public int credits;
	public int[] carOwnage;
	public int[] carUpgradePower;
	public int[] carUpgradeSpeed;
	public int[] carUpgradeBrakes;
	public int[] trackOwnage;
}
