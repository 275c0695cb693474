/*
 * Holds the per-theme music players, playlists, Koreography assets and audio sources that
 * NextTheme and ThemeManager index by theme number, plus the shared Koreographer.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using SonicBloom.Koreo;
using SonicBloom.Koreo.Players;
using UnityEngine;

namespace Music
{
    public class ThemeReferencer : MonoBehaviour
    {
        public List<SimpleMusicPlayer> MusicPlayers;
        public List<PlaylistController> Playlists;
        public List<Koreography> KoreographyThemes;
        public List<AudioSource> AudioCom;

        public SonicBloom.Koreo.Koreographer MasterAudioKoreo;
    }
}
