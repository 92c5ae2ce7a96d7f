using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameData
{
    public string id;
    public string code;
    public string name;
    public string icon;
    public List<string> slides;
    public string backgroundUrl;
    public bool isLike;
}

public class CyriRenData : ScriptableObject
{
    /// <summary>
    /// AllGameItem.Focus sets this, and UnFocus clears it only while it still points at that item.
    /// </summary>
    public AllGameItem currentGame;
}

[Serializable]
public class UnClaimStorageItemData
{
    public string id;
    public string type;
    public long loyaltyPoint;
}

[Serializable]
public class ItemIcon
{
    public string type;
    public Sprite icon;
}
