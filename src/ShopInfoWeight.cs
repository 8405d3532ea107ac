/*
 * Pairs a ShopInfo with the inherited weight field.
 */
using System;

[Serializable]
public class ShopInfoWeight : ItemWeight {
    public ShopInfo shopInfo;
}
