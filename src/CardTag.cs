/*
 * Holds the text and image references used to show a card tag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class CardTag : MonoBehaviour
{
    public Text tagText;
    public Image tagImage;
}
