/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class AssetsBundleUtils
    {
        public AssetsBundleUtils()
        {
        }
    }
}
