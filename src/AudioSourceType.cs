/// <summary>
/// Lists four audio source categories: Sounds, Sounds2, Sounds3D and Music, numbered from zero.
/// </summary>
public enum AudioSourceType {
	Sounds, Sounds2, Sounds3D, Music
}
