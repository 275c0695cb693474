/*
 * Plain data holder for quality, resolution, fullscreen and a language number.
 */
using System;

namespace core.configs
{
    public class UserGameOptions
    {
        public Int32 Quality;

        public Int32 Width;

        public Int32 Height;

        public Boolean Fullscreen;
        
        public Int32 Language;
    }
}
