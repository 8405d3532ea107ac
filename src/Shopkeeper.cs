/*
 * A non-combat Character that the player clicks to open a shop. On a fresh Init with resetStats,
 * its ShopInventory is filled from a ShopInfo drawn by weight for the level number. It saves its
 * room, previous room, facing and inventory through the usual CreateSnapshot, GetState and
 * SetState cycle. Hovering highlights it only when it shares the active player's room. A click
 * outside battle in that room registers the shop opening with InputController.
 */
using System;
using UnityEngine;

public class Shopkeeper : Character {
    /// <summary>
    /// Holds the last snapshot or loaded record, not live values.
    /// </summary>
    protected ShopkeeperData data = new ShopkeeperData();
    [SerializeField]
    private ShopInfoWeightLevelProperties shopInfoLevelProperties;
    private bool isHighlighted;
    public ShopInventory inventory = new ShopInventory();

    public override IData GetState() {
        return data;
    }

    public override void SetState(IData _data) {
        data = (ShopkeeperData)_data;

        // The stock is restored from the save, then the shopkeeper is placed through the
        // three-argument Init with resetStats false. That call skips the weighted draw, so the
        // loaded stock stays.
        inventory.SetState(data.inventory);

        Init(GameManager.Instance.CurrentLevel.GetRoom(data.currentRoomLocation), data.roomOrientation, false);
        PreviousRoom = GameManager.Instance.CurrentLevel.GetRoom(data.previousRoomLocation);
    }

    public override void CreateSnapshot() {
        data.currentRoomLocation = LocationRoom.location;

        // Without a previous room, data.previousRoomLocation keeps whatever value it already held.
        if (PreviousRoom != null) {
            data.previousRoomLocation = PreviousRoom.location;
        }

        data.roomOrientation = RoomOrientation;

        // The inventory snapshot must come before GetState so data.inventory carries current
        // stock.
        inventory.CreateSnapshot();
        data.inventory = (ShopInventoryData)inventory.GetState();
    }

    protected override void OnClick() {
        // Clicks are ignored during battle or from another room; otherwise the shop opening is
        // registered as a click action instead of running immediately.
        if (!GameManager.Instance.IsInBattle && LocationRoom == GameManager.Instance.ActivePlayer.LocationRoom) {
            InputController.Instance.RegisterOnClickAction(OnPlayerClick);
        }
    }

    public override float Damage {
        get {
            throw new NotImplementedException();
        }
    }

    public override float Evasion {
        get {
            throw new NotImplementedException();
        }
    }

    public override float Health {
        get {
            throw new NotImplementedException();
        }
        set {
            throw new NotImplementedException();
        }
    }

    public override float MaxHealth {
        get {
            throw new NotImplementedException();
        }
        protected set {
            throw new NotImplementedException();
        }
    }

    public override float Defence {
        get {
            throw new NotImplementedException();
        }
    }

    public override float CritChance {
        get {
            throw new NotImplementedException();
        }
    }

    public override float CritMultiplier {
        get {
            throw new NotImplementedException();
        }
    }

    public override float Accuracy {
        get {
            throw new NotImplementedException();
        }
    }

    public override float GetStat(StatType type, bool includeSkillsBonus = true, bool includeWeaponBonus = true, bool includeStatusBonus = true, bool includeTargetBonus = false) {
        throw new NotImplementedException();
    }

    public override bool IsHostile => false;

    public void Init(Room targetRoom, Direction orientation, int levelNumber, bool resetStats = false) {
        if (resetStats) {
            // Reset shop inventory
            // Get random shop
            ShopInfoWeight[] infoWeights = shopInfoLevelProperties.GetProperty(levelNumber);
            float totalWeight = 0f;
            foreach (var weight in infoWeights) {
                totalWeight += weight.weight;
            }

            // For example, with weights 2, 1 and 1 the total is 4. A roll of 2.5 passes the first
            // entry, drops to 0.5 and picks the second; rolls up to 2 pick the first.
            float roll = UnityEngine.Random.Range(0f, totalWeight);

            // With an empty weight array the total is 0, no entry is picked, and info reaches
            // Generate as null.
            ShopInfo info = null;
            foreach (var weight in infoWeights) {
                if (roll <= weight.weight) {
                    info = weight.shopInfo;
                    break;
                }
                roll -= weight.weight;
            }

            inventory.Generate(info, levelNumber);
        }

        // The shared setup runs after any inventory regeneration, whether or not resetStats is
        // set.
        Init(targetRoom, orientation, resetStats);
    }

    private void OnMouseEnter() {
        // Highlighting requires that the shopkeeper is not already highlighted, the pointer is not
        // over UI and the active player is in the same room.
        if (isHighlighted || UIManager.IsPointerOverUI || LocationRoom.location != GameManager.Instance.ActivePlayer.LocationRoom.location) {
            return;
        }

        isHighlighted = true;

        characterVisuals.ToggleHighlight(true);
    }

    private void OnMouseExit() {
        // Un-highlighting depends only on the flag, so it clears even if the player has since left
        // the room.
        if (!isHighlighted) {
            return;
        }

        isHighlighted = false;

        characterVisuals.ToggleHighlight(false);
    }

    private void OnPlayerClick() {
        ShowShop();
    }

    private void ShowShop() {
        // ShopUI reads this static field, so it must be assigned before the shop screen is opened.
        ShopUI.shopInventory = inventory;

        UIManager.Instance.SetScreen(ScreenType.Shop);
    }
}
