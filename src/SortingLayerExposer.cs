/*
 * Copies the inspector's sorting layer name and order onto this object's MeshRenderer at Awake; a
 * MeshRenderer must be attached.
 */
using UnityEngine;

public class SortingLayerExposer : MonoBehaviour
{
    public string SortingLayerName = "Default";
    public int SortingOrder;

    // Use this for initialization
    void Awake ()
    {
        this.gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
        this.gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
    }
}
