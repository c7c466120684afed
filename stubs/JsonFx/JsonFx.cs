// Stand-in for the JsonFx library: only the namespace ReviewManager names; nothing in it is called.
namespace JsonFx.Json
{
	internal static class Placeholder { }
}
