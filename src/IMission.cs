/*
 * A saveable mission that reports progress and completion through events, and listens to game
 * events between Register and Unregister.
 */
using System;

public interface IMission : ISaveable
{
    MissionData MissionData { get; }

    string ProgressText { get; }
    float Progress { get; }
    bool IsCompleted { get; }

    event Action<IMission> Completed;
    event Action<IMission> ProgressUpdate;

    void Register(IMissionGameEvents events);
    void Unregister(IMissionGameEvents events);
    void Reset();
    void Complete();
}
