// Stand-in for the AliasSxS handshake helper that the control panel calls before running the drawing
// engine: written from this project's callers (src/Services/SampleDataService.cs). It only formats its
// inputs; it is no key, and the engine stand-in (PersonalIsogenEngine.cs) accepts no handshake.
using System.Globalization;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.AliasSxS
{
    public static class Encrypt
    {
        /// <summary>Length of the handshake the caller takes from the buffer.</summary>
        private const int HandshakeLength = 40;

        /// <summary>
        /// Returns a buffer of at least 40 characters made from the step and the handshake time.
        /// </summary>
        public static char[] Create(int step, int year, int month, int day, int hour, int minute)
        {
            string text = string.Format(CultureInfo.InvariantCulture,
                "STEP{0:D2} DATE{1:D4}-{2:D2}-{3:D2} TIME{4:D2}:{5:D2}", step, year, month, day, hour, minute);
            return text.PadRight(HandshakeLength, '.').ToCharArray();
        }
    }
}
