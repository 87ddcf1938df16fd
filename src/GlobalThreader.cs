using UnityEngine;

public static class GlobalThreader {
	/// <summary>
	/// Static field, so it starts null until some caller assigns a Threader.
	/// </summary>
	public static Threader Threader;
}
