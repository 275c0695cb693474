// Stand-in for Koreographer's SonicBloom.Koreo data types (Koreography, KoreographyTrackBase, KoreographyTrack,
// KoreographyEvent, EventIDAttribute): a headless version for the game's scripts, read from chart files.
//
// Chart file format (JSON, read by Koreography.Load from Application.streamingAssetsPath):
// {
//   "name": "Theme01",              name of the Koreography and of its source clip (optional, default: file name)
//   "sampleRate": 44100,            samples per second
//   "clipLengthSeconds": 180.0,     length of the placeholder source clip (AudioClip.Create, 1 channel)
//   "tempo": 120.0,                 beats per minute, the answer of GetBPM at any sample
//   "tracks": [
//     { "eventID": "Master",
//       "events": [                 one object per event; position by "start" (sample) or "beat" (beat number,
//         { "start": 88200 },       sample = round(beat * 60 / tempo * sampleRate), beat 0 at sample 0)
//         { "start": 88200, "int": -150 },                    optional int payload
//         { "beat": 12.25, "text": "endsong" } ],             or optional text payload (at most one payload)
//       "beats": [ 4, 4.25, 5 ] }   optional compact form: events without payload at these beat numbers
//   ]
// }
// Events of a track are kept sorted by start sample.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SonicBloom.Koreo
{
    /// <summary>Marks a string field as holding a Koreography event ID (editor drawer only).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventIDAttribute : PropertyAttribute
    {
    }

    /// <summary>One chart event: a start sample and an optional int or text payload.</summary>
    public class KoreographyEvent
    {
        private int? _int;
        private string _text;

        public int StartSample { get; set; }

        public bool HasIntPayload() => _int.HasValue;

        public int GetIntValue() => _int ?? 0;

        public bool HasTextPayload() => _text != null;

        public string GetTextValue() => _text ?? string.Empty;

        internal static KoreographyEvent FromJson(JsonElement e, Func<double, int> beatToSample)
        {
            var evt = new KoreographyEvent();
            evt.StartSample = e.TryGetProperty("start", out var s) ? s.GetInt32() : beatToSample(e.GetProperty("beat").GetDouble());
            if (e.TryGetProperty("int", out var i))
            {
                evt._int = i.GetInt32();
            }
            if (e.TryGetProperty("text", out var t))
            {
                evt._text = t.GetString();
            }
            return evt;
        }
    }

    /// <summary>A named list of events of a Koreography.</summary>
    public abstract class KoreographyTrackBase : ScriptableObject
    {
        internal readonly List<KoreographyEvent> Events = new List<KoreographyEvent>();

        public string EventID { get; set; }

        /// <summary>A new list holding every event of the track, in start order.</summary>
        public List<KoreographyEvent> GetAllEvents() => new List<KoreographyEvent>(Events);
    }

    /// <summary>The concrete track type the chart loader makes.</summary>
    public class KoreographyTrack : KoreographyTrackBase
    {
    }

    /// <summary>A song's chart: its source clip, sample rate, tempo and event tracks.</summary>
    public class Koreography : ScriptableObject
    {
        private readonly List<KoreographyTrackBase> _tracks = new List<KoreographyTrackBase>();
        private double _tempo;

        public AudioClip SourceClip { get; set; }

        public int SampleRate { get; set; }

        public double GetBPM(int sampleTime) => _tempo;

        public KoreographyTrackBase GetTrackByID(string eventID) => _tracks.Find(t => t.EventID == eventID);

        /// <summary>
        /// Host API for scene setups: reads a chart file (format in this file's header) from
        /// Application.streamingAssetsPath and builds the Koreography with a placeholder source clip.
        /// </summary>
        public static Koreography Load(string chartFile)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, chartFile)));
            var root = doc.RootElement;
            var koreo = CreateInstance<Koreography>();
            koreo.name = root.TryGetProperty("name", out var n) ? n.GetString() : Path.GetFileNameWithoutExtension(chartFile);
            koreo.SampleRate = root.GetProperty("sampleRate").GetInt32();
            koreo._tempo = root.GetProperty("tempo").GetDouble();
            var samples = (int)Math.Round(root.GetProperty("clipLengthSeconds").GetDouble() * koreo.SampleRate);
            koreo.SourceClip = AudioClip.Create(koreo.name, samples, 1, koreo.SampleRate, false);
            int BeatToSample(double beat) => (int)Math.Round(beat * 60.0 / koreo._tempo * koreo.SampleRate, MidpointRounding.AwayFromZero);
            foreach (var t in root.GetProperty("tracks").EnumerateArray())
            {
                var track = CreateInstance<KoreographyTrack>();
                track.EventID = t.GetProperty("eventID").GetString();
                track.name = track.EventID;
                if (t.TryGetProperty("events", out var events))
                {
                    foreach (var e in events.EnumerateArray())
                    {
                        track.Events.Add(KoreographyEvent.FromJson(e, BeatToSample));
                    }
                }
                if (t.TryGetProperty("beats", out var beats))
                {
                    foreach (var b in beats.EnumerateArray())
                    {
                        track.Events.Add(new KoreographyEvent { StartSample = BeatToSample(b.GetDouble()) });
                    }
                }
                // A stable sort keeps the file order of events that share a start sample.
                var sorted = new List<KoreographyEvent>(track.Events);
                track.Events.Clear();
                track.Events.AddRange(System.Linq.Enumerable.OrderBy(sorted, e => e.StartSample));
                koreo._tracks.Add(track);
            }
            return koreo;
        }
    }
}
