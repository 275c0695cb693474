using System;
using Radar;
using UnityEngine;

namespace core.utilities
{
    /// <summary>
    /// Converts beat times into radar sections, angles and world positions.
    /// </summary>
    public static class RadarUtils
    {
        // -------->
        // Returning the time for one quarter of the radar
        // -------->
        private static decimal RadarLengthInTime()
        {
            // Throws NullReferenceException when the scene has no "RhythmController". It is looked
            // up again on every GetSectionInArc call.
            return Finder.FindRhythmController().GetRadarSpin();
        }
        
        // -------->
        // Method to translate value from time to one radar quadrant/arc
        // -------->
        public static int GetSectionInArc(int maxSection, float enemyTime)
        {
            var radarLength = RadarLengthInTime();
            var remTime = Convert.ToDecimal(enemyTime);
            
            // -------->
            // Reposition time if on the second half of the radar
            // -------->
            // We use 128 to check if it's the first complete radar
            // or the next one.
            if (maxSection != 128 )
            {
                // Wraps only once. A time of 2.5 radar lengths becomes 1.5, not 0.5.
                if (remTime >= radarLength)
                {
                    remTime -= radarLength;
                }
            }
            
            // Example: radar length 4, 64 sections, time 3 gives 3 * 64 / 4 = 48. Decimal
            // Math.Round rounds halves to even, so 0.5 gives 0 and 1.5 gives 2.
            var arcToPlace = (int)Math.Round(remTime * maxSection / radarLength, 0);
            
            return arcToPlace;
        }

        // -------->
        // Method for place the enemies at the time position according
        // to the half of the radar (checking for the first one, so
        // we dont include it inside the iterator).
        // -------->
        public static int GetBeatPositionSector(int sector)
        {
            // Example: 70 becomes 6. A negative sector stays negative, because C# % keeps the
            // sign.
            var sectorToPlace = sector % 64;
            
            return sectorToPlace;
        }

        // -------->
        // Method to get the angle for the position of the beat in the radar
        //
        // firstChange - (bool not really reliable)
        //      Describes if we're checking the FIRST set of beats
        //      received at the start of a song to place the enemy
        //      at the right angle for the half+1 section.
        // sections - (int)
        //      Just get's the max sections this radar can have (c).
        // position - (int)
        //      Position in the radar arc to be used as multiplier.
        // -------->
        public static decimal AngleInRadar(bool firstChange, int sections, int position)
        {
            var multiplier = 0;
            
            // Example: the 180 offset applies only to 128 sections on the first set. Both operands
            // are plain values, so & gives the same result as &&.
            if (sections == 128 & firstChange) multiplier = 180;
            
            // Each section spans 360 / sections degrees. With 64 sections, position 16 gives 90.
            // With 128 sections on the first set, position 64 gives 180 - 180 = 0.
            var customAngle = 0 + ((360d / sections) * (position));
            
            // -------->
            // Finally, return the angle in degrees
            // -------->
            return (decimal)customAngle - multiplier;
        }

        public static Vector3 PlaceOnRadar(Vector3 center, decimal angle, float radius)
        {
            // -------->
            // Angle is currently being passed in degrees and needs to
            // be converted to radians, which is done by multiplying
            // by Mathf.Deg2Rad value (0.01...)
            // -------->
            var angleInRad = angle * Convert.ToDecimal(Mathf.Deg2Rad);
            // -------->
            // Returning the X and Y sets used on the translate method
            // of the enemy.
            // -------->
            return new Vector3(
                center.x + radius * Mathf.Sin((float)angleInRad), 
                center.y + radius * Mathf.Cos((float)angleInRad), 
                center.z);
        }
    }
}
