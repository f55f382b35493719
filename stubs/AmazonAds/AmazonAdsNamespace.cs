// Stand-in for the Amazon Mobile Ads plug-in's namespace com.amazon.device.ads: only imported
// (LANBEVO_Ads.cs), no type used.
namespace com.amazon.device.ads
{
}
