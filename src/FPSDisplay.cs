/*
 * Shows the frame rate in a UI text, smoothed across recent frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    [SerializeField]
    private Text text;

    void Update()
    {
        // Moves the average one tenth of the way toward each new frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        text.text = ((int)(1.0f / deltaTime)).ToString();
    }
}
