/*
 * Groups a track's Koreographer events with two lookups: events mapped to a float value, and float
 * values mapped to a flag.
 */
using System.Collections.Generic;

namespace core.objects
{
    public class TrackInfo
    {
        public List<SonicBloom.Koreo.KoreographyEvent> TrackEvents = new List<SonicBloom.Koreo.KoreographyEvent>();

        /// <summary>
        /// Readonly only fixes the dictionary instance; its entries can still be added and removed.
        /// </summary>
        public readonly Dictionary<SonicBloom.Koreo.KoreographyEvent, float> AllRealBeats =
            new Dictionary<SonicBloom.Koreo.KoreographyEvent, float>();
        public readonly Dictionary<float, bool> AllPossibleBeats = new Dictionary<float, bool>();
    }
}
