/*
 * Exposes one static Threader slot that all code in the process shares.
 */
using UnityEngine;

public static class GlobalThreader {
	/// <summary>
	/// Holds its type's default until assigned; each assignment replaces the reference every reader
	/// sees.
	/// </summary>
	public static Threader Threader;
}
