// cocos2d, Cocos2D and CocosSharp are one library under three names.
global using cocos2d;
global using Cocos2D;
global using CocosSharp;
// The b2* physics types (stubs/Box2D); several game files name them with no using.
global using Box2D;
