/*
 * Holds one compile-time string constant, which the compiler inlines wherever it is referenced.
 */
namespace CALVAREN.Common
{
	internal class Constants
	{
		internal const string OperateUrl = "https://licensing.example/api/Operate";
	}
}
