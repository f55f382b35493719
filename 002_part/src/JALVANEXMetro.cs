// The namespace of the Windows Store bridge, still imported by some files (using JALVANEXMetro;);
// JALVANEXMetroBridge itself is global.
namespace JALVANEXMetro
{
}
