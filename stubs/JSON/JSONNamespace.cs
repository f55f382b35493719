// Stand-in for a JSON library's namespace JSON: only imported (LANBEVO_Config.cs), no type used.
namespace JSON
{
}
