/*
 * Shows a green or red text that rises and fades over 2.5 seconds and then destroys itself. Init
 * starts an iTween value from 0 to 1. Its updates drive the alpha and height, and its completion
 * calls OnFinish.
 */
using UnityEngine;

public class VisualsText : MonoBehaviour {
    const float FADING_TIME = 2.5f;
    const float VERTICAL_OFFSET = 6f;
    const float MOVING_SPEED = 4f;
    const float LAYER_OFFSET = 10f;

    [SerializeField]
    TextMesh text;

    int layer;

    void Awake() {
        // Sort order 200 draws the text above renderers with lower orders.
        GetComponent<MeshRenderer>().sortingOrder = 200;
    }

    public void Init(string message, bool isPositive, int layer) {
        this.layer = layer;

        text.text = message;
        text.color = isPositive ? Color.green : Color.red;
        // Each layer starts 10 units higher, so several texts don't overlap.
        transform.localPosition = new Vector3(0, layer * LAYER_OFFSET + VERTICAL_OFFSET);

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", FADING_TIME,
            "easeType", iTween.EaseType.linear,
            "onupdate", "OnUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "OnFinish",
            "oncompletetarget", gameObject
        ));
    }

    void OnUpdate(float value) {
        // Alpha is sin((1-v)·π/2). It is 1 at the start, about 0.71 at v=0.5 and 0 at the end.
        text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Sin((1 - value) * Mathf.PI / 2));
        // Height rises linearly by up to 2.5*4 = 10 units, so layer 1 moves from 16 to 26.
        transform.localPosition = new Vector3(0, layer * LAYER_OFFSET + VERTICAL_OFFSET + value * FADING_TIME * MOVING_SPEED);
    }

    void OnFinish() {
        Destroy(gameObject);
    }
}
