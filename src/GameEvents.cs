using System;
using SybeNex.Models;

/// <summary>
/// Each Action is raised by its paired method, which does nothing when there are no subscribers.
/// Handlers run synchronously, and an exception in one stops the ones after it.
/// </summary>
public static class GameEvents
{
    /// <summary>
    /// The fields are public, so plain assignment would replace every subscriber. Subscribe with +=
    /// and remove with -= on teardown.
    /// </summary>
    public static Action<bool> OnShowSpinner;

    public static void ShowSpinner(bool value)
    {
        // fire event if there are listeners
        if (OnShowSpinner != null) { OnShowSpinner.Invoke(value); }
    }

    public static Action<uint, string, string> OnLOAssigned;

    public static void LOAssigned(uint value, string date, string msg)
    {
        // fire event if there are listeners
        if (OnLOAssigned != null) { OnLOAssigned.Invoke(value, date, msg); }
    }

    public static Action OnLOCreated;

    public static void LOAssigned()
    {
        // fire event if there are listeners
        if (OnLOCreated != null) { OnLOCreated.Invoke(); }
    }

    public static Action OnReadingBenchmarkChanged;

    public static void ReadingBenchmarkChanged()
    {
        // fire event if there are listeners
        if (OnReadingBenchmarkChanged != null) { OnReadingBenchmarkChanged.Invoke(); }
    }

    public static Action OnKidAdded;

    public static void KidAdded()
    {
        // fire event if there are listeners
        if (OnKidAdded != null) { OnKidAdded.Invoke(); }
    }

    public static Action OnKidEdited;

    public static void KidEdited()
    {
        // fire event if there are listeners
        if (OnKidEdited != null) { OnKidEdited.Invoke(); }
    }

    public static Action OnKidCanceled;

    public static void KidCanceled()
    {
        // fire event if there are listeners
        if (OnKidCanceled != null) { OnKidCanceled.Invoke(); }
    }

    public static Action OnKidDeleted;

    public static void KidDeleted()
    {
        // fire event if there are listeners
        if (OnKidDeleted != null) { OnKidDeleted.Invoke(); }
    }

    /// <summary>
    /// The ClassData is passed through unchanged and may be null.
    /// </summary>
    public static Action<ClassData> OnClassSelected;

    public static void ClassSelected( ClassData cd)
    {
        // fire event if there are listeners
        if (OnClassSelected != null) { OnClassSelected.Invoke(cd); }
    }

    public static Action OnScrollpickerClosed;

    public static void ScrollpickerClosed()
    {
        // fire event if there are listeners
        if (OnScrollpickerClosed != null) { OnScrollpickerClosed.Invoke(); }
    }

    /// <summary>
    /// The url arrives unchecked; an empty string reaches subscribers as is.
    /// </summary>
    public static Action<string> OnAvatarUrlUpdated;

    public static void AvatarUrlUpdated(string url)
    {
        // fire event if there are listeners
        if (OnAvatarUrlUpdated != null) { OnAvatarUrlUpdated.Invoke(url); }
    }

    public static Action OnClassAdded;

    public static void ClassAdded()
    {
        // fire event if there are listeners
        if ( OnClassAdded != null ) { OnClassAdded.Invoke(); }
    }

    public static Action<bool> OnSoundChanged;

    public static void SoundChanged(bool soundEnabled)
    {
        // fire event if there are listeners
        if (OnSoundChanged != null) { OnSoundChanged.Invoke(soundEnabled); }
    }

    public static Action<uint> OnReflectionSubmitted;

    public static void ReflectionSubmitted(uint gameId)
    {
        // fire event if there are listeners
        if (OnReflectionSubmitted != null) { OnReflectionSubmitted.Invoke(gameId); }
    }
}
