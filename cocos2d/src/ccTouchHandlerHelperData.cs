/*
 * A plain value type grouping two selectors with a ccTouchSelectorFlag. Its constructor copies the
 * three arguments into the fields.
 */
using SharpDX;
using SharpDX.Direct3D11;

struct ccTouchHandlerHelperData
{
    public SEL touchesSel;
    public SEL touchSel;
    public ccTouchSelectorFlag type;

    public ccTouchHandlerHelperData(SEL touchesSel, SEL touchSel, ccTouchSelectorFlag type)
    {
        this.touchesSel = touchesSel;
        this.touchSel = touchSel;
        this.type = type;
    }
}
