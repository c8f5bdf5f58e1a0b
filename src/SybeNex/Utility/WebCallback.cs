using System.Collections;
using UnityEngine;

namespace SybeNex.Utility
{
	/// <summary>
	/// The coroutine that SybeNex.Net.WebAPI starts with a request's WWW.
	/// </summary>
	public delegate IEnumerator WebCallback(WWW www);
}
