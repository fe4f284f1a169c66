// The game's namespaces, for the files that use them unqualified (declared here too, so the
// usings hold while a file of theirs is left out of the build).
global using Framework2D;
global using SolteLix;
global using GGP;

namespace Framework2D { }
namespace SolteLix { }
namespace GGP { }
