// cocos2d, Cocos2D and CocosSharp are one library under three names.
global using cocos2d;
global using Cocos2D;
global using CocosSharp;

namespace CocosSharp { }
