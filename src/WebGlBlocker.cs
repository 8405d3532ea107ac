/*
 * Holds an inspector-set whitelist of strings and a blocking popup object, and defines no
 * behaviour of its own.
 */
using UnityEngine;

#pragma warning disable 0649

public class WebGlBlocker : MonoBehaviour
{

    [SerializeField]
    private string[] whitelist;

    [SerializeField]
    private GameObject blockingPopup;

}
