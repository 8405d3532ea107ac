/*
 * Sways the object side to side around the local position it had on Start or when enabled. The
 * angle grows by rotateSpeed per second, and the x offset is sin(angle) × horizontalMoveMultiplier
 * × radius, so the object travels at most that product either way and never moves vertically.
 */
using UnityEngine;

public class CircleAnimation : MonoBehaviour {
    [SerializeField]
    private float rotateSpeed = 5f;
    [SerializeField]
    private float radius = 10f;
    [SerializeField]
    private float horizontalMoveMultiplier = 1f;

    private Vector2 centre;
    private float angle;

    private void Start() {
        centre = transform.localPosition;
    }

    private void OnEnable() {
        centre = transform.localPosition;
    }

    private void Update() {
        angle = angle + rotateSpeed * Time.deltaTime;

        var offset = new Vector2(Mathf.Sin(angle) * horizontalMoveMultiplier, 0) * radius;
        transform.localPosition = centre + offset;
    }
}
