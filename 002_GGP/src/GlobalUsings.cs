// The game's namespaces and its @global statics, for the files that use them unqualified.
global using Framework2D;
global using SolteLix;
global using GGP;
global using static @global;
