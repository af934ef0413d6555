using System;

/// <summary>
/// A hero as the server names it in a box opening: name is the hero's heroID.
/// </summary>
[Serializable]
public class AvatarModel
{
    public string name;
}
