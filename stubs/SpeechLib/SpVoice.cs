// Stands for the Windows SAPI voice (COM "Microsoft Speech Object Library", SpeechLib.SpVoiceClass), a sound
// device this machine lacks. Instead of speaking, it appends each text as a line to the file that the setting
// PELLAREN_SPEECH_FILE (an environment variable) names, so a run can read what was said; unset, it says nothing.
namespace SpeechLib;

[Flags]
public enum SpeechVoiceSpeakFlags { SVSFDefault = 0 }

public class SpVoiceClass
{
    static readonly object FileLock = new();
    int _streamNumber;

    /// <summary>Speaks <paramref name="Text"/> and returns its stream number.</summary>
    public int Speak(string Text, SpeechVoiceSpeakFlags Flags = SpeechVoiceSpeakFlags.SVSFDefault)
    {
        var path = Environment.GetEnvironmentVariable("PELLAREN_SPEECH_FILE");
        if (!string.IsNullOrEmpty(path))
            lock (FileLock) File.AppendAllLines(path, [Text]);
        return Interlocked.Increment(ref _streamNumber);
    }

    /// <summary>Skips items of the text being spoken; a line is written at once, so none is left to skip.</summary>
    public int Skip(string Type, int NumItems) => 0;
}
