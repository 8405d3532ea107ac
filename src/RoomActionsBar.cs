/*
 * Bar of up to four mini cards offering actions for the current room. UpdateData picks the
 * candidate cards from the player's inventory. For an empty room these are room cards. Otherwise
 * they are consumables, checked in two passes: first player-targeted ones (bandage, berries,
 * energy drink), then room-targeted ones (torch, ladder, seeds). Each Try method fills the slot at
 * the running index only when the card currently has a use. The index then counts filled slots.
 * The click handlers use the card on the room. Apart from room cards, they call UpdateData again,
 * so the bar reflects the new inventory and room state.
 */
using System.Collections.Generic;

using UnityEngine;

public class RoomActionsBar : MonoBehaviour
{
    [SerializeField] private List<UIMiniCard> uiCards;

    public void UpdateData(Player player, Room room)
    {
        // Without both a player and a room nothing is filled and the pool is left as it is.
        if (player == null || room == null)
        {
            return;
        }

        int index = 0;
        if (room.Type == RoomType.Empty)
        {
            // Every room card is offered in an empty room, since TryRoomCard applies no condition
            // beyond a free slot.
            List<Card> cards = player.inventory.GetCards(new InventoryFilter(CardType.Room), false);
            foreach (Card card in cards)
            {
                if (TryRoomCard(player, room, card, index))
                {
                    index++;
                }
            }
        }
        else
        {
            List<Card> cards = player.inventory.GetCards(new InventoryFilter(CardType.Consumable), false);
            //consumables
            foreach (Card card in cards)
            {
                if (TryConsumableCard(player, room, card, index))
                {
                    index++;
                }
            }
            // The same consumable list is scanned twice, so player-targeted actions take the
            // earlier slots and room-targeted ones follow.
            foreach (Card card in cards)
            {
                if (TryDeployableCard(player, room, card, index))
                {
                    index++;
                }
            }
        }

        // The filled count is capped at 4 before it is passed to Utility.NormalizeItemsPool.
        // Example: uiCards holds 6 slots and 5 cards qualify. The index reaches 5, and 4 is passed
        // on.
        index = Mathf.Min(index, 4);
        
        Utility.NormalizeItemsPool(ref uiCards, transform, index);
    }

    public void Toggle(bool active)
    {
        gameObject.SetActive(active);
    }

    private bool TryDeployableCard(Player player, Room room, Card card, int index)
    {
        // Once every slot is taken, further cards are rejected, so the index cannot run past
        // uiCards.
        if (index >= uiCards.Count)
        {
            return false;
        }

        ConsumableCardInfo cardInfo = (ConsumableCardInfo)card.cardInfo;
        // A torch is offered only for a dark room that still has a free wall slot.
        if ((cardInfo.consumableType == ConsumableType.Torch) && (!room.IsLighten) && (room.FreeSlots(ItemHolderType.Wall) > 0))
        {
            uiCards[index].InitRoomCard(card, (clickedCard) => {
                clickedCard.Card.Use(room);
                UpdateData(player, room);
            });
            return true;
        }
        if ((cardInfo.consumableType == ConsumableType.Ladder) && (room.HasHoleAbove()))
        {
            uiCards[index].InitRoomCard(card, (clickedCard) => {
                clickedCard.Card.Use(room);
                UpdateData(player, room);
            });
            return true;
        }
        // Seeds need a lit cave with a free floor slot.
        if ((cardInfo.consumableType == ConsumableType.Seeds) && (room.Type == RoomType.Cave) && (room.IsLighten) && (room.FreeSlots(ItemHolderType.Floor) > 0))
        {
            uiCards[index].InitRoomCard(card, (clickedCard) => {
                clickedCard.Card.Use(room);
                UpdateData(player, room);
            });
            return true;
        }

        return false;
    }

    private bool TryRoomCard(Player player, Room room, Card card, int index)
    {
        if (index >= uiCards.Count)
        {
            return false;
        }

        RoomCardInfo cardInfo = (RoomCardInfo)card.cardInfo;

        uiCards[index].InitRoomCard(card, (clickedCard) => {
            clickedCard.Card.Use(room);
        });

        return true;
    }

    private bool TryConsumableCard(Player player, Room room, Card card, int index)
    {
        if (index >= uiCards.Count)
        {
            return false;
        }

        ConsumableCardInfo cardInfo = (ConsumableCardInfo)card.cardInfo;
        if ((cardInfo.consumableType == ConsumableType.Bandage) && (player.HasStatus(StatusType.Bleeding)))
        {
            uiCards[index].InitRoomCard(card, (clickedCard) => {
                clickedCard.Card.Use(room);
                UpdateData(player, room);
            });
            return true;
        }
        // Berries are offered when hunger is below maximum. For a Fatty hero they are also offered
        // when health is below maximum.
        if ((cardInfo.consumableType == ConsumableType.Berries) && ((player.Hunger != player.MaxHunger) || ((player.Type == HeroType.Fatty) && (player.Health != player.MaxHealth))))
        {
            uiCards[index].InitRoomCard(card, (clickedCard) => {
                clickedCard.Card.Use(room);
                UpdateData(player, room);
            });
            return true;
        }
        // An energy drink is offered if the player is Tired or has a Hangover.
        if ((cardInfo.consumableType == ConsumableType.EnergyDrink) && ((player.HasStatus(StatusType.Tired)) || (player.HasStatus(StatusType.Hangover))))
        {
            uiCards[index].InitRoomCard(card, (clickedCard) => {
                clickedCard.Card.Use(room);
                UpdateData(player, room);
            });
            return true;
        }

        return false;
    }
}
