namespace Cocos2D
{
    public enum CCLabelBMFontMultilineAlignment
    {
        LeftAlignment,
        CenterAlignment,
        RightAlignment,
    }
}
