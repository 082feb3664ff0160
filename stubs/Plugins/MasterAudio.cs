// Stand-in for Master Audio (a bought plug-in), written from what the game's scripts call.
// Nothing sounds: each sound played is kept in `played` (its name and volume: the asked volume
// times MasterVolumeLevel) and printed as "MasterAudio plays <name> at volume <v>".
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
    public struct Played
    {
        public string name;
        public float volume;
    }

    static float playlistVolume = 1f, masterVolume = 1f;

    /// <summary>Every sound played, oldest first.</summary>
    public static readonly List<Played> played = new List<Played>();

    /// <summary>Volume of the music playlists, 0 to 1.</summary>
    public static float PlaylistMasterVolume
    {
        get { return playlistVolume; }
        set { playlistVolume = value; Engine.Print("MasterAudio PlaylistMasterVolume = " + Format(value)); }
    }

    /// <summary>Volume of all sound effects, 0 to 1.</summary>
    public static float MasterVolumeLevel
    {
        get { return masterVolume; }
        set { masterVolume = value; Engine.Print("MasterAudio MasterVolumeLevel = " + Format(value)); }
    }

    public static void PlaySound(string sType, float volumePercentage = 1f)
    {
        float volume = volumePercentage * masterVolume;
        played.Add(new Played { name = sType, volume = volume });
        Engine.Print("MasterAudio plays " + sType + " at volume " + Format(volume));
    }

    static string Format(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }
}
