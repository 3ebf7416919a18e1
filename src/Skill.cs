/// <summary>
/// Lists the skills; None comes first, so it is the enum's default value.
/// </summary>
public enum Skill
{
    None,
    Ninja,
    Clon,
    Faster
}
