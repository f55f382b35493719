// Stand-in for the Parse SDK's namespace Parse: only imported (HUDUi.cs, EndOfGameController.cs and two
// NGUI bindings), no type used.
namespace Parse
{
}
