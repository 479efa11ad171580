using System.Media;
using System.Reflection;

namespace Tilitoli
{
	#region SFXPlayer

	/* -------------------
	 * SFXPLAYER CLASS
	 * -------------------
	 */

	public class SFXPlayer
	{
		/* Plays a sound embedded in the exe as Tilitoli.<name>
		 * SoundPlayer.Play returns at once and plays on its own, so the slide
		 * animation's timer is not held up.
		 * @param name file name of the sound, e.g. "slide.wav"
		 */
		public static void PlaySFX(string name)
		{
			new SoundPlayer(Assembly.GetExecutingAssembly().GetManifestResourceStream("Tilitoli." + name)).Play();
		}
	}
	#endregion
}
