// The @global statics (IPTL, GET_TEXT...), called unqualified from the game's classes.
global using static @global;
