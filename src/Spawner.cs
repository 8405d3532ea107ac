/*
 * A scene-wide catalog and factory for game data. It holds inspector-filled lists of room,
 * consumable and equipment cards, skills and statuses, looks entries up by id or type, and builds
 * runtime objects for them. Status and skill types are mapped to their concrete classes by switch
 * statements, and consumable use is dispatched through a fixed table of actions. Cards become UI
 * objects instantiated from a prefab. Instance methods are reached through the lazily found
 * Instance; the skill and consumable helpers are static.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#pragma warning disable 0649

public class Spawner : MonoBehaviour
{
    private static Spawner instance;

    /// <summary>
    /// Finds the scene's Spawner on first use and caches it. If none exists it returns null and
    /// searches again on the next access.
    /// </summary>
    public static Spawner Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Spawner>();
            }

            return instance;
        }
    }

    /// <summary>
    /// These lists are filled in the inspector and searched linearly, so with duplicate ids or
    /// types the earliest entry wins.
    /// </summary>
    [HideInInspector,SerializeField]    private List<RoomCardInfo> roomCards = new List<RoomCardInfo>();
    [HideInInspector,SerializeField]    private List<ConsumableCardInfo> consumableCards = new List<ConsumableCardInfo>();
    [HideInInspector,SerializeField]    private List<EquipmentCardInfo> equipmentCards = new List<EquipmentCardInfo>();
    [HideInInspector,SerializeField]    private List<SkillInfo> skillsInfo = new List<SkillInfo>();
    [HideInInspector,SerializeField]    private List<StatusInfo> statusesInfo = new List<StatusInfo>();

    [SerializeField]
    private GameObject cardPrefab;
    [SerializeField]
    private Sprite noArtImage;

    /// <summary>
    /// Holds one shared action object per consumable type. ConsumableAction uses the first entry
    /// whose ActionType matches the card.
    /// </summary>
    private static ConsumableAction[] consumableActions = new ConsumableAction[]
    {
        new MapAction(),
        new NoteAction(),
        new LadderAction(),
        new HealingPotionAction(),
        new BandageAction(),
        new TorchAction(),
        new BerriesAction(),
        new BlessedPotionAction(),
        new SeedsAction(),
        new ActionPotionAction(),
        new AlcoholAction(),
        new EnergyDrinkAction(),
    };



    public StatusInfo GetStatus(string id)
    {
        foreach (StatusInfo s in statusesInfo)
        {
            if (s.id == id) return s;
        }

        return null;
    }
    public StatusInfo GetStatus(StatusType type)
    {
        foreach (StatusInfo s in statusesInfo)
        {
            if (s.type == type) return s;
        }

        return null;
    }

    public CharacterStatus ConstructStatus(StatusData data, Character character)
    {
        // The saved id must exist in statusesInfo. It is resolved to a type, a fresh status is
        // built, and the saved state is then applied on top.
        CharacterStatus status = ConstructStatus(GetStatus(data.id).type, character);
        status.SetState(data);
        return status;
    }
    public CharacterStatus ConstructStatus(StatusType type, Character character)
    {
        // Types without a dedicated class fall back to a plain CharacterStatus. A type missing
        // from statusesInfo passes null info to the constructor.
        switch (type)
        {
            case StatusType.NeedRest:
                return new NeedRestStatus(GetStatus(type), character);
            case StatusType.Bleeding:
                return new BleedingStatus(GetStatus(type), character);
            case StatusType.Stunned:
                return new StunStatus(GetStatus(type), character);
            case StatusType.Starvation:
                return new StarvationStatus(GetStatus(type), character);
            case StatusType.Energized:
                return new EnergizedStatus(GetStatus(type), character);
            default:
                return new CharacterStatus(GetStatus(type), character);
        }
    }
    /// <summary>
    /// Uses the same mapping as the overload above but with an explicit duration, so both switches
    /// need the same cases when a status class is added.
    /// </summary>
    public CharacterStatus ConstructStatus(StatusType type, int duration, Character character)
    {
        switch (type)
        {
            case StatusType.NeedRest:
                return new NeedRestStatus(GetStatus(type), duration, character);
            case StatusType.Bleeding:
                return new BleedingStatus(GetStatus(type), duration, character);
            case StatusType.Stunned:
                return new StunStatus(GetStatus(type), duration, character);
            case StatusType.Starvation:
                return new StarvationStatus(GetStatus(type), duration, character);
            case StatusType.Energized:
                return new EnergizedStatus(GetStatus(type), duration, character);
            default:
                return new CharacterStatus(GetStatus(type), duration, character);
        }
    }

    public SkillInfo GetSkillInfo(SkillType skillType)
    {
        foreach (SkillInfo s in skillsInfo)
        {
            if (s.type == skillType) return s;
        }

        return null;
    }
    /// <summary>
    /// Matches only skills flagged as active, so a passive skill of the requested type yields null
    /// instead of a failed cast.
    /// </summary>
    public ActiveSkillInfo GetActiveSkillInfo(SkillType skillType)
    {
        foreach (SkillInfo s in skillsInfo)
        {
            if (s.type == skillType && s.IsSkillActive) return (ActiveSkillInfo)s;
        }

        return null;
    }
    /// <summary>
    /// Skill types without a case return null, so callers must check the result.
    /// </summary>
    public static ActiveSkill ConstructActiveSkill(ActiveSkillInfo info, int level)
    {
        switch (info.type)
        {
            case SkillType.Attack:
                return new AttackSkill(info, level);
            case SkillType.Roar:
                return new RoarSkill(info, level);
            case SkillType.Retreat:
                return new RetreatSkill(info, level);
            case SkillType.Switch:
                return new SwitchSkill(info, level);
            case SkillType.Punch:
                return new PunchSkill(info, level);
            case SkillType.Bleed:
                return new BleedSkill(info, level);
            default:
                return null;
        }
    }
    /// <summary>
    /// Only the first action with a matching type is tried. On success the item is shown on the
    /// executor and its use sound plays. On failure, or with no matching action, it returns false
    /// with no visual or sound.
    /// </summary>
    public static bool ConsumableAction(ConsumableCardInfo cardInfo, Character executor, bool playAnimation)
    {

        foreach (ConsumableAction action in consumableActions)
        {
            if (action.ActionType == cardInfo.consumableType)
            {
                if (action.Execute(executor))
                {
                    executor.characterVisuals.ShowItem(cardInfo, playAnimation, 1.2f);
                    SoundManager.Play(cardInfo.useSound);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    public CardInfo GetRandomCard()
    {
        // Picks one of three categories with equal chance, then a uniform card within it. With 2
        // room cards and 10 equipment cards, each room card has a 1/6 chance and each equipment
        // card 1/30. An empty chosen list throws.
        int index = UnityEngine.Random.Range(0, 3);
        if (index == 0) return roomCards[UnityEngine.Random.Range(0, roomCards.Count)];
        else if (index == 1) return consumableCards[UnityEngine.Random.Range(0, consumableCards.Count)];
        else return equipmentCards[UnityEngine.Random.Range(0, equipmentCards.Count)];
    }
    public RoomCardInfo GetRoomCardInfo(RoomType roomType)
    {
        foreach (RoomCardInfo c in roomCards)
        {
            if (c.roomType == roomType) return c;
        }

        return null;
    }
    /// <summary>
    /// Searches rooms, then consumables, then equipment, so an id found in several lists resolves
    /// to the earlier category.
    /// </summary>
    public CardInfo GetCardInfo(string id)
    {
        foreach (RoomCardInfo c in roomCards)
        {
            if (c.id == id) return c;
        }
        foreach (ConsumableCardInfo c in consumableCards)
        {
            if (c.id == id) return c;
        }
        foreach (EquipmentCardInfo c in equipmentCards)
        {
            if (c.id == id) return c;
        }

        return null;
    }
    public ConsumableCardInfo GetCardInfo(ConsumableType type)
    {
        foreach (ConsumableCardInfo c in consumableCards)
        {
            if (c.consumableType == type) return c;
        }

        return null;
    }

    public GameObject SpawnCard(Card card)
    {
        // A missing image is replaced on the shared card info itself, so later cards built from
        // that info also carry the placeholder.
        if (card.cardInfo.image == null)
        {
            card.cardInfo.image = noArtImage;
        }

        // The instance is created without a parent; placing it is left to the caller.
        GameObject cardObject = Instantiate(cardPrefab);
        UICard uiCard = cardObject.GetComponent<UICard>();
        uiCard.Init(card);

        return cardObject;
    }

}
