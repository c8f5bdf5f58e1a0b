// SybeNex.Utility.MessageBox and SybeNex.Utility.Comparers: namespaces the sources import
// (ForgotController.cs, SybeNex/Net/WebAPI.cs) without using a type from them. A namespace exists
// in C# only when something is declared in it, hence these empty markers.
namespace SybeNex.Utility.MessageBox
{
	internal static class MessageBoxNamespace
	{
	}
}

namespace SybeNex.Utility.Comparers
{
	internal static class ComparersNamespace
	{
	}
}
