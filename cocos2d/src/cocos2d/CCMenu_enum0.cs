/*
 * Internal enum holding one constant, kDefaultPadding, equal to 5.
 */
namespace Cocos2D
{
    enum CCMenu_enum0 { 
    
        kDefaultPadding	=	5,
    };
}
