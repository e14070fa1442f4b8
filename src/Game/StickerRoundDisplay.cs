/// <summary>
/// A step's round whose sticker has been shown.
/// </summary>
public class StickerRoundDisplay
{
    public int stepId;
    public int roundId;
}
