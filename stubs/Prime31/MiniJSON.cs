// Stand-in for Prime31's P31RestKit.MiniJSON namespace: only imported (JALVANEXLeaderboards.cs), no type used.
namespace P31RestKit.MiniJSON
{
}
