/// <summary>
/// Touch phase bits; AllBits is 15, the OR of began, moved, ended and cancelled.
/// </summary>
[System.FlagsAttribute]
public enum ccTouchSelectorFlag
{
    ccTouchSelectorBeganBit = 1,
    ccTouchSelectorMovedBit = 2,
    ccTouchSelectorEndedBit = 4,
    ccTouchSelectorCancelledBit = 8,
    ccTouchSelectorAllBits = 15,
}
