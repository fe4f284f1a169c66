/// <summary>
/// Flags for the transform parts taken from a parent; ALL is 7, translate, rotate and scale
/// combined.
/// </summary>
[System.FlagsAttribute]
public enum ccHonorParentTransform
{
    CC_HONOR_PARENT_TRANSFORM_TRANSLATE = 1,
    CC_HONOR_PARENT_TRANSFORM_ROTATE = 2,
    CC_HONOR_PARENT_TRANSFORM_SCALE = 4,
    CC_HONOR_PARENT_TRANSFORM_ALL = 7,
}
