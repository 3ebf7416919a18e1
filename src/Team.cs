/// <summary>
/// Names the two teams; None comes first, so it is the enum's default value.
/// </summary>
public enum Team
{
    None,
    TeamA,
    TeamB
}
