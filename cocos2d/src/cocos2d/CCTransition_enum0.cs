/*
 * Internal enum holding one fixed integer constant named kSceneFade.
 */
namespace Cocos2D
{
    enum CCTransition_enum0
    {
        kSceneFade = -86050082,
    };
}
