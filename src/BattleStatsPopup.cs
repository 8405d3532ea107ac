/*
 * Shows a character's name, stats and traits in a popup attached to that character. Init sets the
 * owner, and UpdateData and UpdateLanguage then redraw through the inherited StatsPopup helpers;
 * both return early while no owner is set. UpdatePosition parents the popup under the owner and
 * adapts it to screen orientation.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class BattleStatsPopup : StatsPopup
{
    [SerializeField] private Transform statsTransform = null;
    [SerializeField] private Transform traitsTransform = null;
    [SerializeField] private Text titleText = null;
    private Character owner = null;

    private List<UIRow> statRows = new List<UIRow>();
    private List<UIRow> traitRows = new List<UIRow>();

    #region Global scope

    public override void UpdateLanguage()
    {
        UpdateData();
    }

    public override void UpdateData()
    {
        if (owner == null)
        {
            return;
        }
        
        Utility.SetText(titleText, owner.NameLanguageKey);
        UpdateStats(owner, ref statRows, statsTransform);
        UpdateTraits(owner, ref traitRows, traitsTransform);
    }

    public void Init(Character owner)
    {
        this.owner = owner;
    }

    public void UpdatePosition()
    {
        // Needs Init first, since it dereferences owner; passing false keeps the local values set
        // below instead of world ones.
        transform.SetParent(owner.transform, false);
        // In landscape the pivot sits on the top edge (y 1), in portrait on the bottom edge (y 0).
        GetComponent<RectTransform>().pivot = new Vector2(0.5f, Screen.width > Screen.height ? 1 : 0);
        // The popup is a tenth of full size, and x is mirrored to -0.1 whenever the owner does not
        // face Left.
        transform.localScale = new Vector3(owner.RoomOrientation == Direction.Left ? 0.1f : -0.1f, 0.1f, 0.1f);
        transform.localPosition = Screen.width > Screen.height ? new Vector3(-40, 70f) : new Vector3(0f, 65f);
    }

    #endregion
    
    #region Local scope

    #endregion
}
