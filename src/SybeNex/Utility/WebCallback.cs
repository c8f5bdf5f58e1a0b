// SybeNex.Utility.WebCallback: the coroutine that SybeNex.Net.WebAPI starts with a request's WWW.
using System.Collections;
using UnityEngine;

namespace SybeNex.Utility
{
	public delegate IEnumerator WebCallback(WWW www);
}
