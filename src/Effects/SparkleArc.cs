/*
 * Holds an inspector reference to a MetronomeDetector and adds no behavior.
 */
using core;
using UnityEngine;
using UnityEngine.UI;

namespace Effects
{
    public class SparkleArc : MonoBehaviour
    {
        public Radar.MetronomeDetector MetronomeDetector;
    }
}
