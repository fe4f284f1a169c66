// The game's namespaces, for the files that use them unqualified.
global using Framework2D;
global using SolteLix;
global using GGP;
