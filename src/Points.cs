/// <summary>
/// Match points given for each skill check outcome.
/// </summary>
public static class Points
{
    public static bool enable_skillcheck_points = true;
    public static int great_skillcheck = 3;
    public static int good_skillcheck = 1;
    public static int miss_skillcheck = -1;
}
