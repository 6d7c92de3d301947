// Stand-in for Unity's AssetBundle manager sample (not that code): DebugMethodButton only `using`s the namespace.
namespace AssetBundles
{
	public class AssetBundleManager
	{
	}
}
