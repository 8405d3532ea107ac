/*
 * Attaches a click sound to the button on the same GameObject, through an EventTrigger's
 * PointerClick entry when one exists, otherwise through Button.onClick.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonClickSound : MonoBehaviour
{
    public AudioSource audioSource;
    public SoundEntity clickSound;

    public void Awake()
    {
        var eventTrigger = GetComponent<EventTrigger>();
        if(eventTrigger != null)
        {
            var button = GetComponent<Button>();
            // SingleOrDefault throws if there is more than one PointerClick entry; with none, no
            // sound is hooked up.
            var pointerClick = eventTrigger.triggers.SingleOrDefault(a => a.eventID == EventTriggerType.PointerClick);
            if (pointerClick != null)
                pointerClick.callback.AddListener(_ => {
                    PlayClickSound(button);
                });
        }
        else
        {
            var button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(() =>
                {
                    PlayClickSound(button);
                });
            }
        }
    }

    public void PlayClickSound(Button button)
    {
        // A missing button does not block the sound; only a non-interactable one does.
        if (button != null && !button.interactable)
            return;

        // Without its own source, SoundManager.Play picks a source by sound type.
        if (audioSource == null)
        {
            clickSound.Play();
        }
        else
        {
            audioSource.PlayOneShot(clickSound);
        }
    }
}
