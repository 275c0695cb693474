/*
 * Eleven language names in a fixed order, held in a shared mutable list whose reference alone is
 * readonly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace core.configs
{
    public class Languages: MonoBehaviour
    {
        public static readonly List<string> AllLanguages = new List<string>{"English", "Spanish", "French", "German", "Italian", "Russian", "Chinese", "Japanese", "Korean", "Polish", "PortugueseBrazil"};
    }
}
