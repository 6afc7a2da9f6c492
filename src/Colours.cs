/// <summary>
/// Eight colour values, numbered 0 to 7 in declaration order.
/// </summary>
public enum Colours
{
    RED = 0,
    BLUE = 1,
    YELLOW = 2,
    GREEN = 3,
    ORANGE = 4,
    PURPLE = 5,
    BLACK = 6,
    WHITE = 7
}
