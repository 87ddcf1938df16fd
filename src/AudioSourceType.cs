public enum AudioSourceType {
	/// <summary>
	/// Sounds is 0, the default value for an unset AudioSourceType.
	/// </summary>
	Sounds, Sounds2, Sounds3D, Music
}
