using System;
using System.Collections.Generic;

/// <summary>
/// A hero of the catalog, with whether this player owns it. bonusList maps a bonus key such as
/// "bonus_hp" to its amount.
/// </summary>
[Serializable]
public class HeroModel
{
    public string heroID;
    public string rank;
    public int skinID;
    public string factionID;
    public Dictionary<string, int> bonusList = new Dictionary<string, int>();
    public bool isPossessed;
    public bool isHidden;
    public bool isNew;
}
