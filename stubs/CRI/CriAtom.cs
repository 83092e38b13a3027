// Stand-in for CRI ADX2 (CriAtom, CriAtomSource, CriAtomExPlayback), which is not available here: a plain stand-in with no audio device;
// it keeps the registered cue sheets, what each source plays, paused state and category volumes, so callers can read them back.
using System.Collections.Generic;
using UnityEngine;

public class CriAtomCueSheet
{
    public string name;
    public string acbFile;
    public string awbFile;
}

public class CriAtom : MonoBehaviour
{
    static readonly Dictionary<string, CriAtomCueSheet> _cueSheets = new Dictionary<string, CriAtomCueSheet>();
    static readonly Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();

    public static IReadOnlyDictionary<string, CriAtomCueSheet> CueSheets { get { return _cueSheets; } }
    public static IReadOnlyDictionary<string, float> CategoryVolumes { get { return _categoryVolumes; } }

    /// <summary>
    /// The binder is ignored and nothing is loaded here; in CRI ADX2 the sheet's ACB and AWB files
    /// are read, optionally through the binder.
    /// </summary>
    public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, object binder = null)
    {
        var sheet = new CriAtomCueSheet { name = name, acbFile = acbFile, awbFile = awbFile };
        _cueSheets[name] = sheet;
        return sheet;
    }

    public static CriAtomCueSheet GetCueSheet(string name)
    {
        CriAtomCueSheet sheet;
        return name != null && _cueSheets.TryGetValue(name, out sheet) ? sheet : null;
    }

    public static void RemoveCueSheet(string name)
    {
        if (name != null) _cueSheets.Remove(name);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        _categoryVolumes[name] = volume;
    }
}

public struct CriAtomExPlayback
{
    public enum Status
    {
        Prep,
        Playing,
        Removed,
    }

    internal sealed class State
    {
        public string cueSheet;
        public string cueName;
        public bool loop;
        public bool removed;
    }

    readonly State _state;

    internal CriAtomExPlayback(State state)
    {
        _state = state;
    }

    /// <summary>
    /// Never reports Prep, and with no audio nothing ends a playback: it stays Playing until Stop,
    /// even for a non-looping cue, whereas CRI ADX2 marks a playback Removed once its sound
    /// finishes.
    /// </summary>
    public Status status { get { return _state == null || _state.removed ? Status.Removed : Status.Playing; } }
    public string cueSheet { get { return _state == null ? null : _state.cueSheet; } }
    public string cueName { get { return _state == null ? null : _state.cueName; } }
    public bool loop { get { return _state != null && _state.loop; } }

    public void Stop()
    {
        if (_state != null) _state.removed = true;
    }
}

public class CriAtomSource : MonoBehaviour
{
    public enum Status
    {
        Stop,
        Playing,
    }

    public string cueSheet = "";
    public string cueName = "";
    public bool loop;

    bool _paused;
    readonly List<CriAtomExPlayback> _playbacks = new List<CriAtomExPlayback>();

    // Playbacks started by this source and not yet stopped.
    public IReadOnlyList<CriAtomExPlayback> playbacks
    {
        get
        {
            _playbacks.RemoveAll(p => p.status == CriAtomExPlayback.Status.Removed);
            return _playbacks;
        }
    }

    public Status status { get { return playbacks.Count > 0 ? Status.Playing : Status.Stop; } }

    // A cue on a sheet that is not registered does not play: its playback is removed at once.
    public CriAtomExPlayback Play(string cueName)
    {
        this.cueName = cueName;
        var state = new CriAtomExPlayback.State { cueSheet = cueSheet, cueName = cueName, loop = loop, removed = CriAtom.GetCueSheet(cueSheet) == null };
        var playback = new CriAtomExPlayback(state);
        if (!state.removed) _playbacks.Add(playback);
        return playback;
    }

    public void Stop()
    {
        foreach (var p in _playbacks) p.Stop();
        _playbacks.Clear();
    }

    public void Pause(bool sw)
    {
        _paused = sw;
    }

    public bool IsPaused()
    {
        return _paused;
    }

    void OnDestroy()
    {
        Stop();
    }
}
