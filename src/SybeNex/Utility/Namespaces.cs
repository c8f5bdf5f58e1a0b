namespace SybeNex.Utility.MessageBox
{
	/// <summary>
	/// Marks SybeNex.Utility.MessageBox, as the class below marks SybeNex.Utility.Comparers:
	/// namespaces that ForgotController and WebAPI import without using a type from them.
	/// </summary>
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
