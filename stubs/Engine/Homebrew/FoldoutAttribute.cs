// Stand-in for Homebrew's FoldoutAttribute: an inspector grouping marker with no effect at run time.
using UnityEngine;

namespace Homebrew
{
    public class FoldoutAttribute : PropertyAttribute
    {
        public FoldoutAttribute(string name, bool foldEverything = false) { }
    }
}
