/*
 * Shop data kept in user info: lists of coin and package offers, whose entry types declare no
 * fields, plus a bundle id and count pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopInfo
{
    public List<CoinShopInfo> shopCoinList;

    public List<PackageShopInfo> shopPackageList;
}

[Serializable]
public class CoinShopInfo
{

}

public class BundleType
{
    public int bundle_id;
    public int bundle_cnt;
}

[Serializable]
public class PackageShopInfo
{

}
