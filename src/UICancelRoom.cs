/*
 * Places a clickable marker at a grid cell and, when clicked, passes its stored action to the
 * input controller instead of running it directly.
 */
using System;
using UnityEngine;

public class UICancelRoom : MonoBehaviour {
    Action clickAction;

    void OnClick() {
        if (clickAction != null) {
            InputController.Instance.RegisterOnClickAction(clickAction, null);
        }
    }

    public void Init(Cell location, Action clickAction) {
        this.clickAction = clickAction;
        // Cell (2,1) lands at (2*ROOM_STEP_X, ROOM_STEP_Y).
        transform.localPosition = new Vector3(location.x * LevelGenerator.ROOM_STEP_X, location.y * LevelGenerator.ROOM_STEP_Y);
    }
}
