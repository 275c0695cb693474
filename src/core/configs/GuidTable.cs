/*
 * Named Guid constants, each parsed once from a fixed string when the class is initialized. The
 * fields are public static but not readonly, so any code may reassign one, and every later
 * comparison sees the new value. Guid compares by value, so a match against these fields succeeds
 * for any Guid with the same 128 bits.
 */
using System;

namespace core.configs
{
    public static class GuidTable
    {
        public static Guid GuidUnknown = new Guid("00000000-0000-0000-0000-000000000000");

        public static Guid GuidSteam = new Guid("2694f4b9-9d84-4f55-9ee8-78fbba744b7d");

// Hardware GUIDs

// Possible Hardware GUIDs Not visible in the Inspector...
        public static Guid GuidPs2 = new Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb");
        /// <summary>
        /// A malformed string here would make its Guid constructor throw, failing initialization of
        /// the whole class.
        /// </summary>
        public static Guid GuidPs3 = new Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed");
        public static Guid GuidPs4 = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");
        public static Guid GuidVita = new Guid("d2aef070-7caa-42ff-b2dc-daac7e4a62b4");
        public static Guid GuidX360 = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");
        public static Guid GuidXOne = new Guid("19002688-7406-4f4a-8340-8d25335406c8");
        public static Guid GuidSwitchPro = new Guid("7bf3154b-9db8-4d52-950f-cd0eed8a5819");
        public static Guid GuidSwitchHandheld = new Guid("1fbdd13b-0795-4173-8a95-a2a75de9d204");
        public static Guid GuidSwitchJoyConDual = new Guid("521b808c-0248-4526-bc10-f1d16ee76bf1");
        public static Guid GuidSwitchJoyConL = new Guid("3eb01142-da0e-4a86-8ae8-a15c2b1f2a04");
        public static Guid GuidSwitchJoyConR = new Guid("605dc720-1b38-473d-a459-67d5857aa6ea");
        public static Guid GuidGameCubeCont = new Guid("e420e480-00bb-4bd4-b871-95f5f9f1a90d");
    }
}
