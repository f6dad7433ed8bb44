/*
 * Plays a 150 ms beep, creating one notification-stream ToneGenerator on first use and reusing it
 * afterwards.
 */
using Android.Media;

namespace com.bralavel.mobile.shared
{
	public class Sounds
	{
		static ToneGenerator _ToneGenerator;

		public static void Beep()
		{
			if (_ToneGenerator == null)
				_ToneGenerator = new ToneGenerator(Stream.Notification, ToneGenerator.MaxVolume);
			_ToneGenerator.StartTone(Tone.PropBeep, 150);
		}
	}
}
