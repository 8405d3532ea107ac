/*
 * Places a clickable overlay at a grid cell with the given mask icon. It switches off the sprite
 * mask of any room at that cell. When clicked, it forwards its stored action to the input
 * controller.
 */
using UnityEngine;
using System;

public class UITransformRoom : MonoBehaviour {
    [SerializeField]
    SpriteMask spriteMask;

    Cell location;
    public Cell Location {
        get { return location; }
    }

    Action clickAction;

    void OnClick() {
        if (clickAction != null) {
            InputController.Instance.RegisterOnClickAction(clickAction, null);
        }
    }

    public void Init(Cell location, Action clickAction, Sprite maskIcon) {
        Room room = GameManager.Instance.CurrentLevel.GetRoom(location);
        // A cell with no room is allowed; then only the overlay is set up.
        if (room != null) {
            room.ToggleSpriteMask(false);
        }

        spriteMask.sprite = maskIcon;

        this.clickAction = clickAction;
        this.location = location;
        transform.localPosition = new Vector3(location.x * LevelGenerator.ROOM_STEP_X, location.y * LevelGenerator.ROOM_STEP_Y);
    }
}
