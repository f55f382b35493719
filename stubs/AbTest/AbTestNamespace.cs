// Stand-in for an A/B-testing library's namespace AbTest: only imported (StoreItemRspawnUpsell.cs), no
// type used.
namespace AbTest
{
}
