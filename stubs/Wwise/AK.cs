// Stand-in for Wwise's generated AK id namespace: the project only imports it (its AkSoundEngine wrappers are its own).
namespace AK
{
	public static class EVENTS { }
}
