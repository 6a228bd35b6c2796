/// <summary>
/// Enums shared by the runner's movement, input, animation and sound code.
/// </summary>
public static class RunnerEnums
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    public enum BodyPart
    {
        Head,
        Body
    }
}
